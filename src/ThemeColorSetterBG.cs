/*
 * Background setter: themes Image or RawImage with alpha from its elevation level.
 */
using UnityEngine;
using TMPro;


public class ThemeColorSetterBG : CVRUIColorElement
{    
    public EelevationLevel elevationLevel;
}
