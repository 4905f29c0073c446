// Stand-in for Unity's UI event system (UnityEngine.EventSystems): plain replacement so the project's code runs outside Unity.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The data passed with a UI event. Without an event system the selected object is simply held here.
    /// </summary>
    public class BaseEventData
    {
        private readonly EventSystem eventSystem;
        private GameObject selected;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return eventSystem != null ? eventSystem.currentSelectedGameObject : selected; }
            set
            {
                if (eventSystem != null)
                {
                    eventSystem.SetSelectedGameObject(value);
                }
                else
                {
                    selected = value;
                }
            }
        }
    }

    /// <summary>A pointer event; nothing in it is read, and the event system may be null.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
