/*
 * Shows a still image as the skybox and runs a timer over the scene's duration, so it works like a
 * timed player. Start launches a coroutine that waits for the ObjectRoot object to finish loading,
 * then reads the scene image asynchronously into a texture. That texture goes on both the mesh
 * material and the render skybox, and the reflection probe is re-rendered two seconds later. Setup
 * then starts playback and marks the scene ready. Update advances time each frame, raises time
 * updates, and stops with a done event once the duration is reached.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalnoFen;

public class ImageSkybox : BaseSkyBox
{
    #region local variable
    private bool isPlaying;
    private bool bLoop;
    private double time;
    private double duration;
    private bool done;
    
    public ReflectionProbe refProbe;
    #endregion

    public override event TimeUpdateEventHandler timeUpdateHandler;
    public override event OnDoneEventHandler onDoneHandler;

    private void Start()
    {
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        while(!GameObject.Find("ObjectRoot").GetComponent<ObjectRoot>().isDoneLoading){
            Debug.Log("Preparing Video");
            yield return null;
        }
        Texture2D tex = null;
        bool hasImage = File.Exists(TalnoFen.Iris.GetCurrentScene().getImageFullPath());
        if(hasImage){
            AsyncUtil.AsyncFileRead(Iris.GetCurrentScene().getImageFullPath(),(fileData)=>{
                // The 2x2 size is only initial; LoadImage resizes the texture to the decoded
                // image's dimensions.
                tex = new Texture2D(2, 2, TextureFormat.RGBA32,false);
                tex.LoadImage(fileData);
                tex.Apply();
                GetComponent<MeshRenderer>().material.SetTexture("_MainTex", tex);
                RenderSettings.skybox.mainTexture = tex;
                AsyncUtil.setTimeout(2000, ()=>{refProbe.RenderProbe();});
            });
        }
        // Waits for the read callback to assign the texture before timing starts; a missing image
        // file is never read, so timing starts without it.
        while(tex==null && hasImage){
            yield return null;
        }
        // The scene duration is in milliseconds and is converted to seconds, so 5000 becomes 5.0.
        duration = Iris.GetCurrentScene().duration/1000.0f;
        Play(true);
        Iris.setSceneReady(this);
    }

    private void Update()
    {
        if(isPlaying){
            time += Time.deltaTime;
        }
        
        // Time is clamped to the duration so handlers receive exactly the end value. Play(false)
        // keeps this block and the update at 70 from firing again on later frames.
        if(isPlaying && time >= duration){
            time = duration;
            done = true;
            Play(false);
            timeUpdateHandler?.Invoke(time);
            onDoneHandler?.Invoke();
        }

        if(timeUpdateHandler!=null && isPlaying){
            timeUpdateHandler(time);
        }

        BaseUpdate();

    }

    public override void Jump(float time)
    {
        this.time = time;
    }

    public override void Play(bool bPlay)
    {
        isPlaying = bPlay;
        if(bPlay){
            done = false;
        }
    }

    public override double GetTime()
    {
        return time;
    }

    public override bool IsPlaying()
    {
        return isPlaying;
    }


}
