/*
 * Marker whose theme color becomes the TMP input field's selection highlight.
 */
using UnityEngine;

public class ThemeColorSetterInputField : CVRUIThemeElement
{
    public ColorType colorType;
}
