/*
 * Marker whose theme color fills a dropdown heading Toggle, invisible until hovered.
 */
using UnityEngine;

public class ThemeColorSetterToggleDropDown : CVRUIThemeElement
{
    public ColorType colorType;
}
