/*
 * Cycles through an inspector list of skybox settings and hands each choice to SkyboxManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Services;

public class SkyboxChanger : MonoBehaviour
{
    [SerializeField] public SkyboxData[] skyboxData;

    int index = -1;
    public void Next()
    {
        index = (index + 1) % skyboxData.Length;
        if (index >= skyboxData.Length)
        {
            index = 0;
        }
        SkyboxManager.Instance.SetSkybox(skyboxData[index]);
    }

    public void Previous()
    {
        // Starting from -1, Previous with 3 entries gives -2 % 3 = -2, which wraps to the last
        // entry, 2. An empty array throws on the modulo.
        index = (index - 1) % skyboxData.Length;
        if (index < 0)
        {
            index = skyboxData.Length - 1;
        }
        SkyboxManager.Instance.SetSkybox(skyboxData[index]);
    }
}


[System.Serializable]
public class SkyboxData
{
    public float rotation;
    public bool isStereo;
    public Texture texture;
}
