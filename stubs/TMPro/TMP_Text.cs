// Stand-in for TextMesh Pro (TMPro): plain replacement so the project's code runs outside Unity.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [System.Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Underline = 4
    }

    /// <summary>Text that holds its string, colour and style; nothing is laid out or drawn.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value)
                {
                    return;
                }
                m_text = value ?? "";
                SetVerticesDirty();
            }
        }

        [field: SerializeField]
        public FontStyles fontStyle { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
