/*
 * Holds an isOverlay flag, false by default, and looks up an object named PointerRing on start.
 */
using UnityEngine;

public class OVROverlayStateManager : MonoBehaviour
{
    public bool isOverlay = false;

    public void Start() 
    {
        GameObject pointerRing = GameObject.Find("PointerRing");
    }
}
