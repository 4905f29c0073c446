/// <summary>
/// Named color roles: white, black, primary, secondary, background, error, success.
/// </summary>
public enum ColorType {
    WHITE,
    BLACK,
    PRIMARY,
    PRIMARY_VARIENT,
    SECONDARY,
    SECONDARY_VARIENT,
    BACKGROUND_BASE,
    ERROR,
    SUCCESS
}
