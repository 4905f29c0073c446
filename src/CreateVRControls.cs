using UnityEngine;

/// <summary>
/// Creates the VR rig with its controls from vrControlsPrefab, once: the rig is named
/// "VRControls" (ScenarioItem looks for that name) and kept across scene loads. IsInit turns true
/// when the rig exists.
/// </summary>
public class CreateVRControls : MonoBehaviour
{
    public const string RIG_NAME = "VRControls";

    public GameObject vrControlsPrefab;

    public bool IsInit { get; private set; }

    void Start()
    {
        GameObject rig = GameObject.Find(RIG_NAME);
        if (rig == null && vrControlsPrefab != null)
        {
            rig = Instantiate(vrControlsPrefab);
            rig.name = RIG_NAME;
            DontDestroyOnLoad(rig);
            // The controller objects follow the devices that are connected.
            ControllerPresenseHandler presence = rig.GetComponentInChildren<ControllerPresenseHandler>();
            if (presence != null)
            {
                presence.Setup(rig);
            }
        }
        IsInit = rig != null;
    }
}
