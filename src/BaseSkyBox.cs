/*
 * Base for sky spheres that act as scenes: subclasses supply time, seeking and playback, while
 * this class handles retiring a sphere. DontDestroySphere keeps it alive across scene loads and
 * draws it on top; FadeOutAndDestroySphere then starts a fade that only advances while a subclass
 * calls BaseUpdate each frame.
 */
using System;
using UnityEngine;
using TinyTween;

public abstract class BaseSkyBox : MonoBehaviour, TalnoFen.IScene
{
    public abstract event TalnoFen.TimeUpdateEventHandler timeUpdateHandler;
    public abstract event TalnoFen.OnDoneEventHandler onDoneHandler;

    public abstract double GetTime();
    public abstract void Jump(float time);
    public abstract void Play(bool bPlay);
    public abstract bool IsPlaying();

    protected FloatTween fadeOut = null;
    protected System.Action fadeOutComplete = null;

    protected void BaseUpdate()
    {
        // If in a fade out, update the fade out
        if (fadeOut != null)
        {
            fadeOut.Update(Time.deltaTime);

            var meshRenderer = GetComponent<MeshRenderer>();
            var tintColor = meshRenderer.material.GetColor("_Tint");
            // Only alpha changes and the tint's RGB is kept, so alpha runs from 1 to 0 over 0.1
            // seconds of deltaTime.
            meshRenderer.material.SetColor("_Tint", new Color(tintColor.r, tintColor.g, tintColor.b, fadeOut.CurrentValue));

            if (fadeOut.State == TweenState.Stopped)
            {
                // Cleared before the callback so later frames skip the fade.
                fadeOut = null;
                fadeOutComplete();
                Destroy(gameObject);                        
            }                
        }
    }

    public void DontDestroySphere()
    {
        tag = "OldSceneSphere";

        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.sortingOrder = 9999;

        DontDestroyOnLoad(this);
    }

    public virtual void FadeOutAndDestroySphere(System.Action done)
    {
        fadeOutComplete = done;
        fadeOut = new FloatTween();
        fadeOut.Start(1.0f, 0.0f, 0.1f, ScaleFuncs.Linear);
    }
}
