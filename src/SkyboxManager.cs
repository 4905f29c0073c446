/*
 * Singleton that applies skybox settings by writing the texture and rotation into the stereo or
 * the mono material and making that material RenderSettings.skybox. It remembers the last data so
 * ApplyLastSettings can apply it again.
 */
using UnityEngine;

public class SkyboxManager : Services.Singleton<SkyboxManager>
{
    public Material skyboxStereoMat;
    public Material skyboxMonoMat;

    SkyboxData lastSettings = null;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetSkybox(Texture tex, bool isStereo)
    {
        // Rotation keeps its default of 0.
        SkyboxData data = new SkyboxData();
        data.isStereo = isStereo;
        data.texture = tex;
        SetSkybox(data);
    }

    public void SetSkybox(SkyboxData data)
    {
        Material skyboxMat = data.isStereo ? skyboxStereoMat : skyboxMonoMat;
        
        skyboxMat.SetTexture("_MainTex", data.texture);
        skyboxMat.SetFloat("_Rotation", data.rotation);
        RenderSettings.skybox = skyboxMat;

        // Keeps the same object, not a copy, so later changes to it show up when reapplied.
        lastSettings = data;
    }

    public void ApplyLastSettings()
    {
        if(lastSettings!=null)
            SetSkybox(lastSettings);
    }
}
