// Stand-in for the Oculus Integration (OVR): plain replacement so the project's code runs outside Unity.
using UnityEngine;
using UnityEngine.UI;

// The headset's UI raycaster; there is no pointer to cast, so it only holds its settings.
public class OVRRaycaster : GraphicRaycaster
{
    public int sortOrder = 0;

    protected Canvas canvas
    {
        get { return GetComponent<Canvas>(); }
    }

    protected virtual void Start()
    {
    }
}
