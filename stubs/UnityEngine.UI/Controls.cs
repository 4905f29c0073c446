// Stand-in for Unity's UI (UnityEngine.UI): plain replacement so the project's code runs outside Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A click fires onClick only while the button is active, enabled and interactable. The event types
    /// are serializable, so a clone gets its own event with no listeners.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    /// <summary>A click flips isOn; a change fires onValueChanged.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>A value in the default range 0..1; a change fires onValueChanged.</summary>
    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                float clamped = System.Math.Max(0f, System.Math.Min(1f, value));
                if (m_Value == clamped)
                {
                    return;
                }
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }
}
