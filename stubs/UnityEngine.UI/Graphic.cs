// Stand-in for Unity's UI (UnityEngine.UI): plain replacement so the project's code runs outside Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI element with a colour. Nothing is drawn, so no mesh is ever built.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                m_Color = value;
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// Stand-in only: the tint that CrossFadeColor puts over color (Unity keeps it on the CanvasRenderer).
        /// </summary>
        public Color crossFadeColor { get; private set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>Sets the tint at once: there is no fade. Without useAlpha the old alpha stays.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (!useAlpha)
            {
                targetColor.a = crossFadeColor.a;
            }
            crossFadeColor = targetColor;
        }

        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Mesh data a graphic fills; it holds nothing here.</summary>
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public class Image : MaskableGraphic
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
    }
}
