// Stand-in for TextMesh Pro (TMPro): plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A list of options with a selected index. A click or Show() clones the template as the open list
    /// (so components in the template get Start), and Hide() destroys that clone.
    /// </summary>
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        [System.Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private int m_Value;
        [System.NonSerialized]
        private GameObject m_List;

        [field: SerializeField]
        public RectTransform template { get; set; }

        [field: SerializeField]
        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return m_Value; }
            set { SetValue(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            SetValue(input, false);
        }

        /// <summary>Clamps to the options; an unchanged value or an empty list changes nothing.</summary>
        private void SetValue(int input, bool notify)
        {
            if (input == m_Value || options.Count == 0)
            {
                return;
            }
            m_Value = System.Math.Max(0, System.Math.Min(input, options.Count - 1));
            if (notify)
            {
                onValueChanged.Invoke(m_Value);
            }
        }

        public void Show()
        {
            if (m_List != null || template == null || !IsActive() || !IsInteractable())
            {
                return;
            }
            m_List = Instantiate(template.gameObject, transform);
            m_List.name = "Dropdown List";
            m_List.SetActive(true);
        }

        public void Hide()
        {
            if (m_List != null)
            {
                Destroy(m_List);
                m_List = null;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }
    }
}
