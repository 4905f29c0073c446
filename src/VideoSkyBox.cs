/*
 * Plays the current scene's video as a skybox texture on this object, through BaseSkyBox's
 * overrides. Start reads the scene's loop flag and starts a coroutine that waits for the object
 * root to finish loading, then prepares the player and binds its texture. It also hooks the error,
 * end and start callbacks. On the first start the video is paused and stepped one frame before the
 * scene is reported ready. Update passes the playback time to listeners, except while a seek is
 * pending, and applies the fade-out tween's value to audio track 0.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;

public class VideoSkyBox : BaseSkyBox {
    public VideoClip videoToPlay;
    private VideoPlayer videoPlayer;
    private VideoSource videoSource;
    private RenderTexture renderTexture;
    private bool loop;

    /// <summary>
    /// Set by Jump and cleared when the seek completes, so Update does not report times from the
    /// middle of a seek.
    /// </summary>
    private bool isSeeking = false;

    public override event TalnoFen.TimeUpdateEventHandler timeUpdateHandler;
    public override event TalnoFen.OnDoneEventHandler onDoneHandler;

    // Start is called before the first frame update
    private void Start() {
        loop = TalnoFen.Iris.GetCurrentScene().loop;
        StartCoroutine(CreateVideoPlayer(TalnoFen.Iris.GetCurrentScene().getVideoFullPath()));
    }

    // Update is called once per frame
    void Update() {
        if (timeUpdateHandler != null && videoPlayer != null && videoPlayer.isPlaying && !isSeeking) {
            timeUpdateHandler(videoPlayer.time);
        }

        if (fadeOut != null && fadeOut.State != TinyTween.TweenState.Stopped) {
            // Only track 0 follows the fade, and only while the tween is not stopped.
            videoPlayer.SetDirectAudioVolume(0, fadeOut.CurrentValue);
        }

        BaseUpdate();
    }

    IEnumerator CreateVideoPlayer(string src) {
        // Polls once per frame, looking up ObjectRoot again on each pass, until its loading flag
        // turns true.
        while (GameObject.Find("ObjectRoot").GetComponent<ObjectRoot>().isDoneLoading == false) {
            Debug.Log("Waiting for objects before we create video");
            yield return null;
        }

        videoPlayer = this.gameObject.GetComponent<VideoPlayer>();
        videoPlayer.url = src;

        videoPlayer.Prepare();
        while (!videoPlayer.isPrepared) {
            Debug.Log("Preparing Video");
            yield return null;
        }
        // The texture is bound only after preparation, since the player's output texture is
        // available only once the player is prepared.
        GetComponent<Renderer>().material.SetTexture("_MainTex", videoPlayer.texture);

        videoPlayer.errorReceived += delegate (VideoPlayer source, string message) {
            Debug.Log(message);
        };

        //Add a callback for when the video is done
        videoPlayer.loopPointReached += new VideoPlayer.EventHandler(this.OnDoneVideo);

        // Captured by the started handler below, so the pause, step and scene-ready call happen on
        // the first start only. Later starts, such as the loop restart in OnDoneVideo, play
        // normally.
        bool bPlayedFirstTime = false;
        videoPlayer.started += delegate (VideoPlayer source) {
            if (!bPlayedFirstTime) {
                source.Pause();
                Debug.Log("Is Video Prepared after a pause? - " + source.isPrepared);
                bPlayedFirstTime = true;
                source.StepForward();
                Debug.Log("Is Video Prepared after a StepForward? - " + source.isPrepared);
                TalnoFen.Iris.setSceneReady(this);
            }
        };

        videoPlayer.Play();
    }

    public override void Play(bool bPlay) {
        Debug.Log("Play `");

        // If the player is already in the requested state, it returns at once, so repeated calls
        // change nothing.
        if(videoPlayer.isPlaying == bPlay) {
            return;
        }

        if(bPlay) {
            videoPlayer.Play();
        } else {
            videoPlayer.Pause();
        }
    }

    public override void Jump(float time) {
        Debug.Log("Jump");
        isSeeking = true;
        // Declared as null first so that the delegate can refer to itself and unsubscribe after it
        // fires once.
        VideoPlayer.EventHandler onSeekCompleted = null;
        onSeekCompleted = delegate (VideoPlayer source) {
            isSeeking = false;
            source.seekCompleted -= onSeekCompleted;
        };
        videoPlayer.seekCompleted += onSeekCompleted;
        videoPlayer.time = time;
    }

    protected void OnDoneVideo(VideoPlayer vp) {
        Debug.Log("OnDoneVideo");
        //We check to see if the video is looped and we just reset the position and play the video, otherwise, trigger OnDone
        if (loop) {
            Debug.Log("restarting the video");
            // Loops by rewinding to frame 0 and playing again, so onDoneHandler is never raised
            // for a looping scene.
            vp.frame = 0;
            vp.Play();
        } else {
            if (onDoneHandler != null) {
                onDoneHandler();
            }
        }
    }

    public override double GetTime() {
        Debug.Log("GetTime");
        return videoPlayer.time;
    }

    public override bool IsPlaying() {
        Debug.Log("IsPlaying");
        return videoPlayer.isPlaying;
    }

    public override void FadeOutAndDestroySphere(Action done) {
        Debug.Log("FadeOutAndDestroySphere");
        base.FadeOutAndDestroySphere(done);
    }
}
