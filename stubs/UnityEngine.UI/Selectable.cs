// Stand-in for Unity's UI (UnityEngine.UI): plain replacement so the project's code runs outside Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The tints of a selectable's states; a value type, so a copy must be assigned back.</summary>
    [System.Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.961f, 0.961f, 0.961f, 1f),
                    pressedColor = new Color(0.784f, 0.784f, 0.784f, 1f),
                    selectedColor = new Color(0.961f, 0.961f, 0.961f, 1f),
                    disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.502f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    /// <summary>
    /// A UI control with states. Pointer enter, exit, down and up, selection and interactable changes
    /// call DoStateTransition with the new state.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
        IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            /// <summary>
            /// Unity's Transition also has SpriteSwap and Animation, which this stub lacks.
            /// </summary>
            ColorTint
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private Graphic m_TargetGraphic;
        [System.NonSerialized]
        private bool isPointerInside;
        [System.NonSerialized]
        private bool isPointerDown;
        [System.NonSerialized]
        private bool hasSelection;

        [field: SerializeField]
        public Transition transition { get; set; } = Transition.ColorTint;

        [field: SerializeField]
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return m_TargetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                // Unlike Unity, turning interactable off here does not clear this object's
                // selection in the event system.
                m_Interactable = value;
                DoStateTransition(currentSelectionState, false);
            }
        }

        public virtual bool IsInteractable()
        {
            // Only the flag counts in this stub; Unity also returns false when a parent
            // CanvasGroup blocks interaction.
            return m_Interactable;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (isPointerDown)
                {
                    return SelectionState.Pressed;
                }
                if (hasSelection)
                {
                    return SelectionState.Selected;
                }
                return isPointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        /// <summary>Tints the target graphic with the state's colour while active, for the ColorTint transition.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy || transition != Transition.ColorTint || m_TargetGraphic == null)
            {
                return;
            }
            ColorBlock block = colors;
            Color tint;
            switch (state)
            {
                case SelectionState.Highlighted:
                    tint = block.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    tint = block.pressedColor;
                    break;
                case SelectionState.Selected:
                    tint = block.selectedColor;
                    break;
                case SelectionState.Disabled:
                    tint = block.disabledColor;
                    break;
                default:
                    tint = block.normalColor;
                    break;
            }
            m_TargetGraphic.CrossFadeColor(tint * block.colorMultiplier, instant ? 0f : block.fadeDuration, true, true);
        }

        /// <summary>Selects this object through the current event system, or directly when there is none.</summary>
        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            else
            {
                // Unity's Select does nothing without an event system; this stub selects directly.
                OnSelect(new BaseEventData(null));
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateState();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Any button presses here and nothing is selected; Unity reacts only to the left
            // button and selects the object on press.
            isPointerDown = true;
            EvaluateState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            // Any button releases here; Unity reacts only to the left button.
            isPointerDown = false;
            EvaluateState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateState();
        }

        private void EvaluateState()
        {
            if (IsActive() && IsInteractable())
            {
                DoStateTransition(currentSelectionState, false);
            }
        }
    }
}
