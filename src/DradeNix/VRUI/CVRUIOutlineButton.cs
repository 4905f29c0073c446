/*
 * A uGUI Button whose color-tint transition fades both its image and its child TextMeshPro text to
 * the state's color, so the graphic and its label change together.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Dradenix.VRUI {
    public class CVRUIOutlineButton : Button {
        private TextMeshProUGUI text;
        /// <summary>
        /// Picks the ColorBlock color for the new state, and any unlisted state falls back to
        /// black.
        /// </summary>
        protected override void DoStateTransition(SelectionState state, bool instant) {
            Color color;
            switch (state) {
                case SelectionState.Normal:
                    color = this.colors.normalColor;
                    break;
                case SelectionState.Highlighted:
                    color = this.colors.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    color = this.colors.pressedColor;
                    break;
                case SelectionState.Selected:
                    color = this.colors.selectedColor;
                    break;
                case SelectionState.Disabled:
                    color = this.colors.disabledColor;
                    break;
                default:
                    color = Color.black;
                    break;
            }
            // Tints only when the object is active and the mode is ColorTint. Because base is not
            // called, other transition modes do nothing here.
            if (gameObject.activeInHierarchy && transition == Transition.ColorTint) {
                // All four channels are multiplied, alpha included: a multiplier of 2 turns
                // (0.4,0.4,0.4,1) into (0.8,0.8,0.8,2).
                ColorTween(color * this.colors.colorMultiplier, instant);
            }
        }
        /// <summary>
        /// Sets targetGraphic and caches the text on first use. The fade always goes to image and
        /// needs a TextMeshProUGUI among the children.
        /// </summary>
        private void ColorTween(Color targetColor, bool instant) {
            if(targetGraphic == null) {
                targetGraphic = image;
            }
            if(text == null) {
                text = GetComponentInChildren<TextMeshProUGUI>();
            }
            // An instant transition uses zero duration, and otherwise fadeDuration applies,
            // unaffected by timescale.
            image.CrossFadeColor(targetColor, instant ? 0f : this.colors.fadeDuration, ignoreTimeScale: true, useAlpha: true);
            text.CrossFadeColor(targetColor, instant ? 0f : this.colors.fadeDuration, ignoreTimeScale: true, useAlpha: true);
        }
    }
}
