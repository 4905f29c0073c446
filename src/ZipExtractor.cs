using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class ZipExtractor : MonoBehaviour
{
    private string zipFileName = "localScenarioZip.zip";
    public string extractToFolder = "localScenarioExtract";
    private string streamingAssetsPath;

    void Start()
    {
        streamingAssetsPath = Application.streamingAssetsPath;
    }

    /// <summary>
    /// Reads the bundled zip through UnityWebRequest because StreamingAssets may sit inside a
    /// compressed package, such as on Android.
    /// </summary>
    private IEnumerator DownloadZipFile(string zipFileName, string extractToFolder)
    {
        string downloadUrl = Path.Combine(Application.streamingAssetsPath, "CVRLocalData/scenario.zip"); 
        string persistentDataPath = Application.persistentDataPath;
        UnityWebRequest request = UnityWebRequest.Get(downloadUrl);

        yield return request.SendWebRequest();

        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Failed to download zip file from " + downloadUrl + ": " + request.error);
            request.Dispose();
            yield break;
        }

        // Save downloaded data to disk
        string zipFilePath = Path.Combine(persistentDataPath, zipFileName);
        // ZipFile extracts from a file path, so the bytes are written to persistent storage first.
        File.WriteAllBytes(zipFilePath, request.downloadHandler.data);
        request.Dispose();

        // Use a background task to extract the zip file
        Task extractTask = Task.Factory.StartNew(() =>
        {
            // Extraction runs off the main thread. ExtractToDirectory throws if a target file
            // already exists, and that error stays on the task, which is checked below.
            ZipFile.ExtractToDirectory(zipFilePath, Path.Combine(persistentDataPath, extractToFolder));
        });

        // Wait for the extraction task to complete
        yield return new WaitForTask(extractTask);
        if (extractTask.IsFaulted)
        {
            Debug.LogError("Failed to extract zip file " + zipFilePath + ": " + extractTask.Exception.InnerException.Message);
            yield break;
        }

        Debug.Log("Zip file downloaded and extracted to " + Path.Combine(persistentDataPath, extractToFolder));
    }
}
