/*
 * On start, checks storage access. Without it, opens the Android settings screen for all-files
 * access. With it, works in the shared Download folder: creates the folder and a config file if
 * they are absent, copies an existing file into persistent data, then reads the file and logs its
 * contents. The lifecycle callbacks only log, with the same "Ts:" prefix.
 */
using System.IO;
using UnityEngine;

public class FilePermissionTests : MonoBehaviour
{
    public string folderPath = "/storage/emulated/0/Download/CVRLocal/";
    public string configFileName = "AppConfig.json";
    private void Start()
    {
        Debug.Log("Ts: Starting to  trigger permission dialog");
        if (!ExternalStorageChecker.IsStoragePermissionEnabled())
        {
            try
            {
                using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The package URI built from this name points the settings screen at this
                    // app's own entry.
                    string packageName = currentActivity.Call<string>("getPackageName");

                    using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                    using (AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", packageName, null))
                    using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION", uri))
                    {
                        intent.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                        // 268435456 is 0x10000000, FLAG_ACTIVITY_NEW_TASK; setFlags replaces any
                        // flags already on the intent.
                        intent.Call<AndroidJavaObject>("setFlags", 268435456);
                        currentActivity.Call("startActivity", intent);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        else
        {
            string appFilePath = Path.Combine(folderPath, configFileName);
            string tempLocation = Path.Combine(Application.persistentDataPath, "configcopied.json");

            if (!Directory.Exists(folderPath))
            {
                Debug.Log($"Creating the folder at: {folderPath}");
                Directory.CreateDirectory(folderPath);
            }
            else
            {
                Debug.Log($"Director already exists at: {folderPath}");
            }

            if (!File.Exists(appFilePath))
            {
                Debug.Log($"Creating the file at: {appFilePath}");
                File.WriteAllText(appFilePath, "File created from the CVR app");
            }
            else
            {
                Debug.Log($"File already exits at at: {appFilePath}");
                // Only a file that already existed is copied, overwriting any earlier copy; a file
                // just created is not copied.
                File.Copy(appFilePath, tempLocation, true);
            }

            // Runs in both branches, so it reads either the placeholder text just written or the
            // existing content.
            string fileContent = File.ReadAllText(appFilePath);
            Debug.Log($"Reading file from {appFilePath}");
            Debug.Log($"File Content: {fileContent}");
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        Debug.Log($"Ts: Application focus changed : {focus}");
    }
    private void OnApplicationPause(bool pause)
    {
        Debug.Log($"Ts: Application Pause: {pause}");
    }
    private void OnEnable()
    {
        Debug.Log("Ts: Application OnEnable");
    }
    private void OnDisable()
    {
        Debug.Log("Ts: Application OnDisable");
    }
}
