/*
 * Places targetRoot once, relative to the main camera. This happens on the first Update after the
 * CameraCache singleton exists, and again after TriggerReset, reusing the same ObjectHolder. The
 * target goes to the camera position plus the offsets, is parented to the holder at the camera,
 * and the holder then turns by the camera's yaw only.
 */
using UnityEngine;

public class ObjectPlacement :MonoBehaviour
{
    public Transform targetRoot;
    public float Y_Offset;
    public float Z_Offset;

    GameObject rootHolder = null;
    bool isSet = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!isSet)
        {
            if (Services.Singleton<CameraCache>.Instance == null) return;


            Vector3 pos = Services.Singleton<CameraCache>.Instance.MainCamera.transform.position;

            if (rootHolder != null)
            {
                rootHolder.transform.position = pos;
                rootHolder.transform.rotation = Quaternion.identity;
            }

            var angle = Services.Singleton<CameraCache>.Instance.MainCamera.transform.rotation.eulerAngles;
            angle.x = 0.0f;
            angle.z = 0.0f;

            if (rootHolder == null) rootHolder = new GameObject();
            rootHolder.name = "ObjectHolder";
            isSet = true;

            rootHolder.transform.position = pos;
            pos.y += Y_Offset;
            pos.z += Z_Offset;
            // The offsets are added in world axes while the holder is unrotated. Rotating it after
            // parenting swings the target around the camera: with yaw 90 and Z_Offset 2, the
            // target moves from 2 ahead on +z to 2 along +x.
            targetRoot.position = pos;

            // Parent the object to the new root
            targetRoot.transform.parent = rootHolder.transform;

            rootHolder.transform.rotation = Quaternion.Euler(angle);

            targetRoot.localRotation = Quaternion.identity;
        }
    }

    public void TriggerReset()
    {
        isSet = false;
    }
    
    public void ResetAngle()
    {

    }
}
