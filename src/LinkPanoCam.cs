using UnityEngine;

public class LinkPanoCam : MonoBehaviour
{
    public GameObject panoCam;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        panoCam = GameObject.Find("360cam");
        if (panoCam)
        {
            // Yaw is mirrored from this object, and pitch and roll are forced to zero.
            panoCam.transform.localEulerAngles = new Vector3(0, -gameObject.transform.localEulerAngles.y, 0);
        }
    }


}
