/*
 * Holds two permission flags that both start true. Each permission callback sets IsInit and
 * records whether the permission was granted, and RefreshPermission sets both back to true. A
 * denial with "don't ask again" is recorded the same way as a plain denial.
 */
using UnityEngine;

public class StoragePermissionManager : MonoBehaviour
{
    [HideInInspector]
    public bool IsInit = true;
    [HideInInspector]
    public bool isPermissionGranted = true;

    public void RefreshPermission()
    {
        isPermissionGranted = true;
        IsInit = true;
    }

    internal void PermissionCallbacks_PermissionDeniedAndDontAskAgain(string permissionName)
    {
        Debug.Log($"{permissionName} PermissionDeniedAndDontAskAgain");
        IsInit = true;
        isPermissionGranted = false;
    }

    internal void PermissionCallbacks_PermissionGranted(string permissionName)
    {
        IsInit = true;
        isPermissionGranted = true;
        Debug.Log($"{permissionName} PermissionCallbacks_PermissionGranted");
    }

    internal void PermissionCallbacks_PermissionDenied(string permissionName)
    {
        IsInit = true;
        isPermissionGranted = false;
        Debug.Log($"{permissionName} PermissionCallbacks_PermissionDenied");
    }
}
