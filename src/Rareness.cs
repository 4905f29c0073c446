/// <summary>
/// Item rarity tiers, ordered from COMMON up to LEGENDARY.
/// </summary>
public enum Rareness {
    COMMON,
    UNCOMMON,
    RARE,
    SUPERRAE,
    LEGENDARY
}
