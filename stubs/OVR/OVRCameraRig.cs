// Stand-in for the Oculus Integration (OVR): plain replacement so the project's code runs outside Unity.
using UnityEngine;

public class OVRCameraRig : MonoBehaviour
{
    private Transform centerEye;

    // The child TrackingSpace/CenterEyeAnchor (with a Camera), made on first use if missing.
    public Transform centerEyeAnchor
    {
        get
        {
            if (centerEye == null)
            {
                centerEye = FindOrCreate(FindOrCreate(transform, "TrackingSpace"), "CenterEyeAnchor");
                if (centerEye.GetComponent<Camera>() == null)
                {
                    centerEye.gameObject.AddComponent<Camera>();
                }
            }
            return centerEye;
        }
    }

    private static Transform FindOrCreate(Transform parent, string name)
    {
        var child = parent.Find(name);
        if (child == null)
        {
            child = new GameObject(name).transform;
            child.SetParent(parent, false);
        }
        return child;
    }
}
