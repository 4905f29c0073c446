/*
 * Project asset holding the seven named theme colors that the theme manager reads when coloring UI
 * elements.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CVRUIThemeData", menuName = "CVRUI/CVRUIThemeData", order = 0)]
public class CVRUIThemeData : ScriptableObject
{
    // main
    public Color primary;
    public Color primaryVariant;
    public Color secondary;
    public Color secondaryVariant;
    public Color backgroundBase;
    public Color error;
    public Color success;
}
