/*
 * Text setter: themes Text or TextMeshProUGUI with alpha from its elevation level.
 */
using UnityEngine;

public class ThemeColorSetterText : CVRUIThemeElement
{
    public ColorType colorType;
    public EelevationLevel elevationLevel;    
}
