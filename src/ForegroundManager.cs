/*
 * Static helpers that act on the running Android activity. Two of them, bringing it to the front
 * and restarting it, go through a Java helper plugin. The third restarts it directly through
 * Android APIs by relaunching the app and killing the process.
 */
using UnityEngine;

public class ForegroundManager : MonoBehaviour
{
    public static void BringToFront()
    {
        using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (var currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        using (var fgHelperClass = new AndroidJavaClass("com.galravio.androidplugins.fghelper.ForegroundHelper"))
        {
            fgHelperClass.CallStatic("bringToFront", currentActivity);
        }
    }

    public static void RestartApp()
    {
        // Only RestartApp checks the platform; BringToFront calls into Java without any check.
        if (Application.platform == RuntimePlatform.Android)
        {
            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var fgHelperClass = new AndroidJavaClass("com.galravio.androidplugins.fghelper.ForegroundHelper"))
            {
                if (fgHelperClass != null)
                {
                    fgHelperClass.CallStatic("restartApp", currentActivity);
                }
            }
        }
    }


    public static void RestartAndroid()
    {
        // Only the editor is skipped here; other platforms go on to the Java calls.
        if (Application.isEditor)
            return;

        using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))

        {
            AndroidJavaObject activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

            //get the Intent for launching your app
            AndroidJavaObject intent = activity.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getLaunchIntentForPackage", Application.identifier);
            intent.Call<AndroidJavaObject>("setFlags", 0x10008000);//this sets the flags to Intent.FLAG_ACTIVITY_CLEAR_TASK(0x00008000) and Intent.FLAG_ACTIVITY_NEW_TASK(0x10000000)
            activity.Call("startActivity", intent);

            // The launch intent is started first, then the activity finishes and this process is
            // killed by its own pid, so the app comes back as a fresh process.
            activity.Call("finish");

            AndroidJavaObject levularApp = new AndroidJavaClass("android.os.Process");
            int myPid = levularApp.CallStatic<int>("myPid");
            levularApp.CallStatic("killProcess", myPid);
        }

    }

}
