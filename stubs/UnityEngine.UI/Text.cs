// Stand-in for Unity's UI (UnityEngine.UI): plain replacement so the project's code runs outside Unity.
namespace UnityEngine.UI
{
    /// <summary>
    /// Legacy UI text. There is no text layout: preferredHeight is 0, so text never overflows.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = "";
        private TextGenerator m_Generator;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value ?? "";
                SetVerticesDirty();
            }
        }

        public TextGenerator cachedTextGenerator
        {
            get { return m_Generator ?? (m_Generator = new TextGenerator()); }
        }

        public virtual float preferredHeight
        {
            get { return 0f; }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { generationExtents = extents };
        }
    }
}

namespace UnityEngine
{
    /// <summary>The settings of a text layout; only its extents are kept.</summary>
    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
    }

    /// <summary>Lays out text; here nothing is laid out.</summary>
    public class TextGenerator
    {
        public bool Populate(string str, TextGenerationSettings settings)
        {
            return true;
        }
    }
}
