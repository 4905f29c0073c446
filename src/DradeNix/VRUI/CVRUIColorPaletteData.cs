/*
 * A ScriptableObject asset, made from Unity's Create menu under CVRUI, that holds one palette of
 * colors for backgrounds, text and button states.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DradeNix.VRUI {
    [CreateAssetMenu(fileName = "CVRUIColorPaletteData", menuName = "CVRUI/ColorPalleteData")]
    public class CVRUIColorPaletteData : ScriptableObject {
        public Color backgroundMainColor;
        public Color backgroundSecondaryColor;

        public Color textHeader;
        public Color textMain;
        public Color textSub;

        /// <summary>
        /// Each button group pairs an accent color with hover and pressed colors. Only the dark
        /// group and the default group also carry a disabled color.
        /// </summary>
        public Color darkButtonAccentColor;
        public Color darkButtonHoverColor;
        public Color darkButtonPressedColor;
        public Color darkButtonDisabledColor;

        public Color accentColor;
        public Color hoverColor;
        public Color pressedColor;
        public Color disabledColor;

        public Color errorAccentColor;
        public Color errorHoverColor;
        public Color errorPressedColor;

        public Color successAccentColor;
        public Color successHoverColor;
        public Color successPressedColor;
    }
}
