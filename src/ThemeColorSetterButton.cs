/*
 * Marker whose theme color fills the Button's normal, highlighted and pressed states.
 */
using UnityEngine;

public class ThemeColorSetterButton : CVRUIThemeElement
{
    public ColorType colorType;
}
