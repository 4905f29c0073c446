/*
 * Marker whose theme color fills Toggle states and its Checkmark child image.
 */
using UnityEngine;

public class ThemeColorSetterToggle : CVRUIThemeElement
{
    public ColorType colorType;
}
