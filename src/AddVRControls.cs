/*
 * Keeps one raycaster on this canvas to suit the platform, then binds the canvas to the main
 * camera. Update checks each frame for an object tagged MainCamera until one exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AddVRControls : MonoBehaviour
{
    bool bSetCamera = false;

    void Start()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Destroy(GetComponent<VRRaycast>());
        }
        else
        {
            Destroy(GetComponent<GraphicRaycaster>());
        }
    }

    void Update()
    {
        if (!bSetCamera)
        {
            if (GameObject.FindGameObjectWithTag("MainCamera") != null)
            {
                // Set before the assignment so the tag search stops after the first success.
                bSetCamera = true;
                GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            }
        }
    }
}
