/*
 * Each frame moves targetRoot to the main camera's position raised by Y_Offset. It also turns
 * targetRoot's yaw toward the camera's yaw whenever the two differ by more than angleThreshold
 * degrees. The first such turn snaps straight to the camera's yaw. When stopAfterInit is set,
 * updating stops after that snap.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{
    public Transform targetRoot;

    public float Y_Offset;

    public float angleThreshold; //以角度为单位单位表示夹角

    //开始显示信息
    private bool firstTimeDisplay;

    public bool stopAfterInit;

    // Start is called before the first frame update
    private void Start()
    {
        firstTimeDisplay = true;
    }

    // Update is called once per frame
    private void Update()
    {
        if (stopAfterInit && !firstTimeDisplay) { return; }


        var cameraPos = Services.Singleton<CameraCache>.Instance.MainCamera.transform.position;
        cameraPos.y += Y_Offset;
        targetRoot.position = cameraPos;

        var srcAngle = targetRoot.rotation.eulerAngles.y;
        float targetAngle = Services.Singleton<CameraCache>.Instance.MainCamera.transform.rotation.eulerAngles.y;


        // Wrapped difference: 350 versus 10 counts as 20 degrees.
        if (Mathf.Abs(Mathf.DeltaAngle(srcAngle, targetAngle)) > angleThreshold)
        {
            var tmpEulerAngle = targetRoot.rotation.eulerAngles;
            // Eases by a deltaTime fraction of the gap: at 60 fps, about 1/60 of the remaining
            // angle per frame.
            float newAngle = Mathf.LerpAngle(srcAngle, targetAngle, Time.deltaTime);
            tmpEulerAngle.y = newAngle;
            targetRoot.transform.eulerAngles = tmpEulerAngle;
            if (firstTimeDisplay)
            {
                firstTimeDisplay = false;

                // On the first turn this overrides the eased value, so targetRoot lines up
                // immediately.
                tmpEulerAngle.y = targetAngle;
                targetRoot.transform.eulerAngles = tmpEulerAngle;
            }
        }
    }

    public void ResetAngle()
    {
    }
}
