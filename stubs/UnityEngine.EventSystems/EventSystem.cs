// Stand-in for Unity's UI event system (UnityEngine.EventSystems): plain replacement so the project's code runs outside Unity.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Holds the selected UI object. The last enabled event system is the current one.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>Deselects the old object's handlers, then selects the new object's.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
            {
                return;
            }
            var data = new BaseEventData(this);
            GameObject old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            foreach (var handler in Handlers<IDeselectHandler>(old))
            {
                handler.OnDeselect(data);
            }
            foreach (var handler in Handlers<ISelectHandler>(selected))
            {
                handler.OnSelect(data);
            }
        }

        private static System.Collections.Generic.List<T> Handlers<T>(GameObject target) where T : class
        {
            var found = new System.Collections.Generic.List<T>();
            if (target != null)
            {
                foreach (var component in target.GetComponents<Component>())
                {
                    if (component is T handler)
                    {
                        found.Add(handler);
                    }
                }
            }
            return found;
        }
    }
}
