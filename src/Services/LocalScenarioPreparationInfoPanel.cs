/*
 * A progress panel with a header, a slider and percentage text, which ResetPanel returns to its
 * starting state.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Services
{
    public class LocalScenarioPreparationInfoPanel : MonoBehaviour
    {
        public TextMeshProUGUI progressMainHeader;
        public Slider progressSlider;
        public TextMeshProUGUI progressValue;
        /// <summary>
        /// Only the header is null-checked, so the slider and the value text must be assigned.
        /// </summary>
        internal void ResetPanel() {
            if (progressMainHeader != null) progressMainHeader.text = "Extracting..";
            progressSlider.value = 0;
            progressValue.text = "0%";
        }
    }
}
