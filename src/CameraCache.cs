/*
 * Caches the scene camera tagged MainCamera and can blank or restore what it renders. The getter
 * looks the camera up again whenever the cache is null, and Start keeps retrying each frame until
 * one is found. Each successful lookup saves the camera's current culling mask, which ResetRender
 * later writes back.
 */
using System.Collections;
using UnityEngine;

public class CameraCache : Services.Singleton<CameraCache>
{
    private Camera mainCamera;
    private LayerMask cullingMask;

    public Camera MainCamera
    {
        get
        {
            // Unity's null check is also true for a destroyed camera, so this triggers a fresh
            // lookup.
            if (mainCamera == null)
            {
                RefreshMainCamera();
            }

            return mainCamera;
        }
        private set => mainCamera = value;
    }

    private IEnumerator Start()
    {
        // Polls once per frame until an object tagged MainCamera with a Camera is found.
        while (mainCamera == null)
        {
            RefreshMainCamera();
            yield return null;
        }
    }

    public void RefreshMainCamera()
    {
        var mainCameraObject = GameObject.FindGameObjectWithTag("MainCamera");

        if (mainCameraObject != null)
        {
            mainCamera = mainCameraObject.GetComponent<Camera>();
            if (mainCamera != null) cullingMask = mainCamera.cullingMask;
        }
    }

    internal void RenderNothing()
    {
        // Before any camera has been found, both render calls do nothing.
        if (mainCamera != null)
        {
            MainCamera.cullingMask = 0;
        }
    }

    internal void ResetRender()
    {
        if (mainCamera != null)
        {
            MainCamera.cullingMask = cullingMask;
        }
    }
}
