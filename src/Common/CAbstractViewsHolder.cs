using UnityEngine;

namespace Common
{
    /// <summary>
    /// Base of a list item's views. The list sets root to the item's instantiated object, then
    /// calls CollectViews so the subclass can look up its child views under root.
    /// </summary>
    public abstract class CAbstractViewsHolder
    {
        public RectTransform root;

        /// <summary>
        /// Position of the item in its list's data.
        /// </summary>
        public int ItemIndex;

        public virtual void CollectViews()
        {
        }
    }
}
