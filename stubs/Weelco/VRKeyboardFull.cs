// Stand-in for the Weelco VR Keyboard asset: plain replacement so the project's code runs outside Unity.
using UnityEngine;

namespace Weelco.VRKeyboard
{
    public class VRKeyboardFull : MonoBehaviour
    {
        public delegate void VRKeyboardBtnClick(string value);

        public event VRKeyboardBtnClick OnVRKeyboardBtnClick;

        // The real keyboard builds its keys here; there are no keys to build.
        public void Init()
        {
        }

        // Stand-in only: a key press, e.g. "a" or "ENTER".
        public void Press(string key)
        {
            OnVRKeyboardBtnClick?.Invoke(key);
        }
    }
}
