/*
 * Sets the VR camera's heading by turning the CameraBase. When an OldSceneSphere exists, it is
 * turned by the same amount so that it keeps its place relative to the view. Center runs when the
 * OVR controller reports a recenter, or after a short delay through PicoRecenter; ZeroOutCamera
 * instead clears the base's own yaw. Each call finds these objects again by tag.
 */
using UnityEngine;
using System;

public class CameraRecenter : MonoBehaviour
{
    public float default_yaw;

    int picoLongPress;

    void Start()
    {
    }

    public void PicoRecenter()
    {
        // Center runs 100 ms later through the AsyncUtil singleton, which must already exist.
        AsyncUtil.setTimeout(100, Center);
    }

    void OnDestroy()
    {
    }

    void Update()
    {
        try
        {
            if (OVRInput.GetControllerWasRecentered( OVRInput.Controller.Active ))
            {
                Center();
            }
        }
        catch (Exception e)
        {
            // Exceptions from the OVR query are logged as warnings, so Update keeps running each
            // frame.
            Debug.LogWarning(e);
        }
    }

    internal void ZeroOutCamera()
    {
        var camEulerAngles = GameObject.FindGameObjectWithTag("MainCamera").transform.localEulerAngles;
        // Removes the base's yaw. A base at 30 goes to 0, and the sphere turns by -30.
        var adjust = GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles.y;
        GameObject skyboxOld = GameObject.FindGameObjectWithTag("OldSceneSphere");

        if (skyboxOld)
        {
            var rotation2 = skyboxOld.transform.localEulerAngles;
            skyboxOld.transform.localEulerAngles = new Vector3(
                rotation2.x,
                rotation2.y - adjust,
                rotation2.z
            );
        }
        var cameraBase = GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles;
        GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles = new Vector3(
            cameraBase.x,
            cameraBase.y - adjust,
            cameraBase.z
        );

    }

    internal void Center()
    {
        var camRotY = GameObject.FindGameObjectWithTag("MainCamera").transform.localEulerAngles.y;
        var cameraBase = GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles;
        // With the camera's local yaw at 40 and default_yaw at 10, adjust is -50. If the base was
        // at 20, adjustDelta is -70, and the sphere turns by -70 along with it.
        float adjust = -camRotY - default_yaw;
        float adjustDelta = adjust - cameraBase.y;
        GameObject skyboxOld = GameObject.FindGameObjectWithTag("OldSceneSphere");

        if (skyboxOld)
        {
            var rotation2 = skyboxOld.transform.localEulerAngles;
            skyboxOld.transform.localEulerAngles = new Vector3(
                rotation2.x,
                rotation2.y + adjustDelta,
                rotation2.z
            );
        }
        GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles = new Vector3(
            cameraBase.x,
            adjust,
            cameraBase.z
        );
    }
}
