// Stand-in for Unity's UI (UnityEngine.UI, and Canvas from UnityEngine): plain replacement so the project's code runs outside Unity.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>The root of a UI; it holds the values set on it and draws nothing.</summary>
    public class Canvas : Behaviour
    {
        [field: SerializeField]
        public Camera worldCamera { get; set; }

        [field: SerializeField]
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Finds the UI under a pointer in Unity; here it only exists to be found and destroyed.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
