using System.IO;
using System.IO.Compression;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading.Tasks;
using TalnoFen;

/// <summary>
/// On start, unpacks the scenario zip bundled in StreamingAssets into persistent storage and loads
/// it.
/// </summary>
public class GoToScenarios : MonoBehaviour 
{

    IEnumerator Start() 
    {
        // Waits for extraction to finish before loading, but still loads if the download failed,
        // because yield break just ends the coroutine.
        yield return StartCoroutine(DownloadZipFile("localScenarioZip.zip", "LocalScenarioDataExtracted"));
        string localScenarioFile = Path.Combine(Application.persistentDataPath, @"LocalScenarioDataExtracted/scenario.json");
        // The path must match the extract folder name passed above.
        Iris.Load(localScenarioFile, "1", false);
    }

    /// <summary>
    /// Goes through UnityWebRequest because on Android the streamingAssets path lies inside the APK
    /// and File APIs cannot read it.
    /// </summary>
    private IEnumerator DownloadZipFile(string zipFileName, string extractToFolder) 
    {
        // Define the location of the zip file in the streaming assets
        string downloadUrl = Path.Combine(Application.streamingAssetsPath, "CVRLocalData/scenario.zip");
        string persistentDataPath = Application.persistentDataPath;
        // Create a UnityWebRequest to download the zip file
        UnityWebRequest request = UnityWebRequest.Get(downloadUrl);
        yield return request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success) 
        {
            Debug.LogError($"Failed to download zip file from {downloadUrl}: {request.error}");
            request.Dispose();
            yield break;
        }
        // Save the downloaded file to the persistent data directory
        string zipFilePath = Path.Combine(persistentDataPath, zipFileName);
        // Overwrites any previous zip at this path.
        File.WriteAllBytes(zipFilePath, request.downloadHandler.data);
        request.Dispose();
        // Define the target directory for extraction
        string targetDir = Path.Combine(Application.persistentDataPath, extractToFolder);
        // Ensure the target directory exists
        if (!Directory.Exists(targetDir))
        {
            Directory.CreateDirectory(targetDir);
        }
        // Clears old contents off the main thread; ExtractToDirectory throws if a file already
        // exists.
        Task r1 = Task.Factory.StartNew(() =>
        {
            if (!Directory.Exists(targetDir))
                Directory.CreateDirectory(targetDir);
            else
                ClearDirectory(targetDir);
        });
        // Clearing must finish before extraction starts, or old files could collide with the new
        // ones.
        yield return new WaitForTask(r1 );
        // Extract the zip file to the target directory
        Task r = Task.Factory.StartNew(() => { ZipFile.ExtractToDirectory(zipFilePath, targetDir); });
        yield return new WaitForTask(r);
        Debug.Log($"Zip file downloaded and extracted to {Path.Combine(persistentDataPath, extractToFolder)}");
    }

    public void ClearDirectory(string directoryPath)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);

        if (!directoryInfo.Exists)
        {
            return;
        }

        // Delete all files
        foreach (FileInfo file in directoryInfo.GetFiles())
        {
            file.Delete();
        }

        // Delete all subdirectories
        foreach (DirectoryInfo subDirectory in directoryInfo.GetDirectories())
        {
            // Recursive delete is needed, because a non-recursive delete fails on a non-empty
            // directory.
            subDirectory.Delete(true); // true to delete recursively
        }
    }
}
