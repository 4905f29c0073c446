// Stand-in for Unity's Input System (UnityEngine.InputSystem): plain replacement so the project's code runs outside Unity.
namespace UnityEngine.InputSystem
{
    /// <summary>An input action; performed is raised only while it is enabled.</summary>
    [System.Serializable]
    public class InputAction
    {
        public struct CallbackContext
        {
        }

        private bool enabled;

        public event System.Action<CallbackContext> performed;

        public void Enable()
        {
            enabled = true;
        }

        /// <summary>Stand-in only: a press of the bound control; raises performed while enabled.</summary>
        public void Trigger()
        {
            if (enabled)
            {
                performed?.Invoke(new CallbackContext());
            }
        }
    }
}
