/*
 * Fades the alpha of the Image on the same object. fadeOut eases alpha from 0 to endingAlpha over
 * 0.5 s and then calls its callback once, fadeIn eases from the current alpha to 0, and
 * RemoveFadeCanvas clears alpha at once. Update advances both tweens every frame and keeps the
 * image's colour channels.
 */
using UnityEngine;

public class SceneFadeTransition : MonoBehaviour
{
    private TinyTween.FloatTween fadeOutTween;
    private TinyTween.FloatTween fadeInTween;

    public void Start() { }
    public delegate void fadeOutCompleted();
    /// <summary>
    /// Holds at most one callback; a second fadeOut replaces it, so the earlier callback never
    /// runs.
    /// </summary>
    fadeOutCompleted fadeOutCB = null;
    
    void Update() {
        if (fadeOutTween != null)
        {
            // Read before the Update, so the frame that ends the tween writes its final alpha.
            bool running = fadeOutTween.State == TinyTween.TweenState.Running;
            fadeOutTween.Update(Time.deltaTime);
            if (running)
            {
                var curr = GetComponent<UnityEngine.UI.Image>().color;
                var ne = new Color(curr.r, curr.g, curr.b, fadeOutTween.CurrentValue);
                GetComponent<UnityEngine.UI.Image>().color = ne;
            }
        }

        if (fadeInTween != null)
        {
            bool running = fadeInTween.State == TinyTween.TweenState.Running;
            fadeInTween.Update(Time.deltaTime);
            if (running)
            {
                var curr = GetComponent<UnityEngine.UI.Image>().color;
                var ne = new Color(curr.r, curr.g, curr.b, fadeInTween.CurrentValue);
                GetComponent<UnityEngine.UI.Image>().color = ne;
            }
        }

        // The callback runs on the first frame the tween reports Stopped.
        if(fadeOutCB != null && fadeOutTween != null && fadeOutTween.State == TinyTween.TweenState.Stopped)
        {
            // The field is cleared before the call, so the callback runs once and can start a new
            // fade with a callback of its own.
            var done = fadeOutCB;
            fadeOutCB = null;
            done();
        }
    }

    internal void RemoveFadeCanvas()
    {
        var curr = GetComponent<UnityEngine.UI.Image>().color;
        var ne = new Color(curr.r, curr.g, curr.b, 0f);
        GetComponent<UnityEngine.UI.Image>().color = ne;
    }

    public void fadeOut(fadeOutCompleted cb, float endingAlpha = 1.0f){
        fadeOutTween = new TinyTween.FloatTween();
        // Always starts from 0, whatever the current alpha is.
        fadeOutTween.Start(0f, endingAlpha, 0.5f, TinyTween.ScaleFuncs.QuadraticEaseInOut);
        fadeOutCB = cb;
    }

    public void fadeIn()
    {
        fadeInTween = new TinyTween.FloatTween();
        // Starts from the current alpha, so after fadeOut with endingAlpha 1 this eases from 1
        // down to 0.
        fadeInTween.Start(GetComponent<UnityEngine.UI.Image>().color.a, 0f, 0.5f, TinyTween.ScaleFuncs.QuadraticEaseInOut);
    }
}
