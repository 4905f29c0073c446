using UnityEngine;

public class PlaceInfrontOfCamera : MonoBehaviour
{
    public Vector3 offset = Vector3.zero;
    // Start is called before the first frame update
    void Start()
    {
        // A temporary root at the camera, turned to its yaw only, turns offset into a world pose.
        // Re-parenting keeps that world pose.
        GameObject gameObject = new GameObject("dummyRoot");
        gameObject.transform.position = Services.Singleton<CameraCache>.Instance.MainCamera.transform.position;
        var angle = Services.Singleton<CameraCache>.Instance.MainCamera.transform.eulerAngles;
        angle.x = 0;
        angle.z = 0;
        gameObject.transform.eulerAngles = angle;
        Transform parent = transform.parent;
        transform.parent = gameObject.transform;
        transform.localPosition = offset;
        transform.parent = parent;

        // Delete the dummy GameObject
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
