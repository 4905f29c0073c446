/*
 * An OVRRaycaster that binds its canvas's event camera to the OVRCameraRig's center eye. Until a
 * rig is found, it retries once a second through AsyncUtil.
 */
using UnityEngine;

public class VRRaycast : OVRRaycaster
{
    protected override void Start()
    {
        TestCanStart();
    }

    public void TestCanStart()
    {
        Debug.Log("Canvas does not have an event camera attached......");
        OVRCameraRig ovrCameraRig = FindObjectOfType<OVRCameraRig>();
        if( ovrCameraRig != null)
        {
            Debug.Log("Canvas Found......");
            base.canvas.worldCamera = ovrCameraRig.centerEyeAnchor.gameObject.GetComponent<Camera>();
        } else
        {
            AsyncUtil.setTimeout(1000, TestCanStart);
        }
    }
}
