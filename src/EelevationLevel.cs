/// <summary>
/// Elevation steps LEVEL0 to LEVEL9, with NONE as the first value.
/// </summary>
public enum EelevationLevel {
    NONE,
    LEVEL0,
    LEVEL1,
    LEVEL2,
    LEVEL3,
    LEVEL4,
    LEVEL5,
    LEVEL6,
    LEVEL7,
    LEVEL8,
    LEVEL9
}
