/*
 * Eases the object tagged CameraBase from its current local rotation to a target over one second
 * with quadratic ease-in-out; pan starts the ease and Update writes each frame while it runs.
 */
using UnityEngine;
using TinyTween;

public class CameraPanner : MonoBehaviour
{
    private Vector3Tween panTween = new Vector3Tween();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        panTween.Update(Time.deltaTime);

        if (panTween.State == TweenState.Running)
        {
            GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles = panTween.CurrentValue;
        }
    }

    public void pan(Vector3 vec)
    {
        panTween.Start(GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles, vec, 1, ScaleFuncs.QuadraticEaseInOut);
    }
}
