/*
 * Reports whether the app may manage shared storage on Android by asking a Java plugin class, and
 * reads the device's API level from android.os.Build.VERSION. Below API 30 no check is made.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityGLTF.Extensions;

public class ExternalStorageChecker
{
    public static bool IsStoragePermissionEnabled()
    {
        try
        {
            int sdkVersion = GetSDKVersion();
            if (sdkVersion >= 30)
            {
                string FG_CLASS_NAME = "com.galravio.androidplugins.storagechecker.StorageManagerChecker";
                AndroidJavaClass overrideClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject activity = overrideClass.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject foregroundHelperObject = new AndroidJavaObject(FG_CLASS_NAME, new object[] { });
                bool isManager = foregroundHelperObject.CallStatic<bool>("isExternalStorageManager");
                foregroundHelperObject.Dispose();
                activity.Dispose();
                overrideClass.Dispose();

                Debug.Log("Is External Storage Manager: " + isManager);
                return isManager;
            }
            else
            {
                Debug.Log("SDK Check : SDK Version less than 30 : " + sdkVersion);
            }

        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        // Reached below API 30 and whenever any step throws, so both of those cases count as
        // permission granted.
        return true;
    }


    // To determine the android version that the game is running on.
    public static int GetSDKVersion()
    {
        using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            return version.GetStatic<int>("SDK_INT");
        }
    }
}
