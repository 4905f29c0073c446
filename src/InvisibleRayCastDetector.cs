using Unity.XR.CoreUtils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using TalnoFen;

/// <summary>
/// Holds a pointer ring reference; its lifecycle methods do nothing.
/// </summary>
public class InvisibleRayCastDetector : MonoBehaviour
{
    public GameObject pointerRing;
    void Awake()
    {
    }

    // Start is called before the first frame update
    public void Start()
    {

    }
}
