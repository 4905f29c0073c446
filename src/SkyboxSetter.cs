using UnityEngine;
using UnityEngine.UI;
using Services;

public class SkyboxSetter : MonoBehaviour
{
   public SkyboxData skyboxData;

    // Start is called before the first frame update
    void Start()
    {
        // Applied once at start; any later SetSkybox call replaces it.
        SkyboxManager.Instance.SetSkybox(skyboxData);
    }
}
