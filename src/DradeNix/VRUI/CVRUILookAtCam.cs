/*
 * Turns this object to face a camera every frame, taking the main camera from CameraCache when
 * none is assigned.
 */
using UnityEngine;

using System.Collections.Generic;

using System.Collections;


namespace DradeNix.VRUI {
    public class CVRUILookAtCam : MonoBehaviour {
        [SerializeField] private Transform cam;
        private IEnumerator Start() {
            if(cam == null) {
                // Waits frame by frame until CameraCache has an instance, so Update does nothing
                // until cam is set.
                yield return new WaitUntil(() => {
                    return CameraCache.Instance != null;
                });
                cam = CameraCache.Instance.MainCamera.transform;
                
            }
        }
        private void Update() {
            if(cam){
                transform.LookAt(cam);
                // LookAt points the forward axis at the camera, so this turn makes the back face
                // it instead.
                transform.Rotate(new Vector3(0,180,0));
            }
        }
    }
}
