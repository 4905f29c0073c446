/*
 * Shows one scenario's details page and manages its local copy. Start takes the scenario from
 * local storage or a JSON scene parameter, or fetches it from the server when online.
 * DownloadButton either launches an already extracted scenario or starts DownloadFile, which saves
 * the archive to the temporary cache while Progress drives the bar. UnzipScenario then runs a
 * native unzip on a worker thread into a folder named after the id, and SetLocalData registers the
 * result with LocalScenariosManager. CancelDownload tears down the request, the coroutines and the
 * thread, and UpdateUI rebuilds the view from whether that folder exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Models;
using Proyecto26;
using Services;
using TalnoFen;


public class ScenarioPage : MonoBehaviour
{
    /// <summary>
    /// DisableButtons toggles every button in this array together while a download runs, so no
    /// other action can start mid-transfer.
    /// </summary>
    public Button[] allButtons;
    /// <summary>
    /// UnzipScenario sets this and never clears it, and CancelDownload joins it whenever it is
    /// non-null.
    /// </summary>
    private Thread unzipThread;
    /// <summary>
    /// Bundles the arguments for UnzipThread because ParameterizedThreadStart takes a single
    /// object. Being a struct, it is boxed by Thread.Start, so the thread and the using block hold
    /// separate copies that refer to the same AndroidJavaClass.
    /// </summary>
    private struct UnzipThreadParams : System.IDisposable
    {
        public string localPath;
        public string filename;
        public AndroidJavaClass zipper;
        public UnzipThreadParams(string localPath, string filename)
        {
            this.localPath = localPath;
            this.filename = filename;
            // The Java class is created on the calling thread, which in UnzipScenario is the main
            // thread.
            zipper = new AndroidJavaClass("com.solravik.zipper");
        }
        public void Dispose()
        {
            zipper.Dispose();
        }
    }
    public Text titleText;
    public Image thumbnail;
    public Text descriptionText;
    public Slider progress;
    public TextMeshProUGUI progressText;

    // buttons
    public Button actionButton;
    public Button cancelButton;
    public Button likeButton;
    public Button deleteButton;

    public TextMeshProUGUI viewCountText;
    public Text companyText;

    /// <summary>
    /// Set only from the "id" scene parameter, and both LoadScenario and GetPublishDate query the
    /// server with it.
    /// </summary>
    string scenarioId;
    ResourceService resourceService;
    Scenario scenario;
    /// <summary>
    /// Holds the server copy fetched by GetPublishDate, which WasScenarioUpdated compares against
    /// the shown scenario.
    /// </summary>
    Scenario latestScenario;
    bool isDowloading;
    Coroutine dowloadCoroutine;
    DateTime publishDate;
    /// <summary>
    /// Kept as a field so CancelDownload can abort a request in flight, and DownloadFile sets it to
    /// null once the request completes.
    /// </summary>
    UnityWebRequest uwr;
    Coroutine unzipCoroutine;
    /// <summary>
    /// Full path of the downloaded archive in the temporary cache, where null means there is
    /// nothing to delete.
    /// </summary>
    String zipPath;
    // Start is called before the first frame update
    void Start()
    {
        zipPath = null;
        scenario = null;
        isDowloading = false;
        this.resourceService = new ResourceService(UserControl.control.user.token);
        progress.value = 0f;
        this.progress.gameObject.SetActive(false);
        actionButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        deleteButton.gameObject.SetActive(false);

        // Parameters are handled in order, so if both "id" and "scenario" are present the later
        // one decides scenario. Int32.Parse throws if the id is not numeric.
        foreach (KeyValuePair<string, string> entry in Scenes.GetSceneParameters())
        {
            if (entry.Key == "id")
            {
                scenarioId = entry.Value;
                scenario = LocalScenariosManager.FindById(Int32.Parse(scenarioId));
            }
            else if (entry.Key == "scenario")
            {
                scenario = JsonUtility.FromJson<Scenario>(entry.Value);
            }

            Debug.Log("Key: " + entry.Key + " Value: " + entry.Value);
        }

        // With no local or passed scenario, nothing is shown until LoadScenario returns, and
        // offline the page stays empty.
        if (scenario == null)
        {
            if (NetworkService.control.IsOnline())
                StartCoroutine(LoadScenario());
        }
        else
        {
            UpdateUI();

            if (NetworkService.control.IsOnline())
            {
                // A known scenario is shown at once and then checked against the server for a
                // newer publish.
                StartCoroutine(GetPublishDate());
            }

        }

    }

    void Update()
    {
        if (OVRInput.GetDown(OVRInput.Button.Back, OVRInput.Controller.Active))
        {
            BackButton();
        }
    }

    public void CancelDownload()
    {
        if (dowloadCoroutine != null)
        {
            StopCoroutine(dowloadCoroutine);
            isDowloading = false;
            this.progress.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            DisableButtons(false);
            // uwr is non-null only while the request is still running, because DownloadFile clears
            // it after completion.
            if (uwr != null)
            {
                uwr.Abort();
                uwr.Dispose();
            }
            if (unzipCoroutine != null)
            {
                StopCoroutine(unzipCoroutine);
                unzipCoroutine = null;
            }
            if (unzipThread != null)
            {
                // The native unzip cannot be interrupted, so it is waited for; then its folder is
                // deleted. The delete only runs when the folder already exists.
                unzipThread.Join();
                DeleteLocalScenario();
            }
            // Removes the partly or fully downloaded archive from the temporary cache.
            DeleteLocalZip();

            // UpdateUI checks the folder again, so the action button falls back to "Download" once
            // the extracted folder is gone.
            UpdateUI();
        }

    }
    public void BackButton()
    {
        Debug.Log("BackButton() ");
        Scenes.Load("ScenariosScene", "loadLocal", "true");
    }
    public void DownloadButton()
    {
        Debug.Log("DownloadButton");
        // hasFile is set through SetLocalData, so an already extracted scenario is launched
        // instead of downloaded again. Iris.Load receives the same owner check that decides
        // whether AddView runs.
        if (scenario != null && scenario.hasFile)
        {
            if (NetworkService.control.IsOnline() && scenario.owner && !scenario.ownerAssigned)
            {
                StartCoroutine(AddView());
            }
            Iris.Load(scenario.launchUrl, scenario.id.ToString(), scenario.owner && !scenario.ownerAssigned);
            return;
        }

        if (NetworkService.control.IsOnline())
        {
            dowloadCoroutine = StartCoroutine(DownloadFile());
        }
    }

    public void DeleteLocalScenario()
    {
        // GetLocalPath returns null when the folder is absent, which makes this a no-op for a
        // scenario never extracted.
        string path = GetLocalPath(scenario);
        if (path != null)
        {
            Directory.Delete(path, true);
            UpdateUI();
            LocalScenariosManager.DeleteLocalScenario(scenario);
        }

    }

    private string GetZipFileName()
    {
        // Takes the last segment of the URL path, so a downloadUrl ending in /files/abc.zip?x=1
        // gives "abc.zip" with the query dropped.
        String filename = Path.GetFileName(new Uri(scenario.downloadUrl).LocalPath);
        Debug.Log("filename: " + filename);
        return filename;
    }

    private string GetLocalPath(Scenario scenario)
    {
        // Extracted scenarios live in a folder named after the numeric id, so id 42 maps to
        // persistentDataPath/42.
        String filename = Path.Combine(Application.persistentDataPath, scenario.id.ToString());
        if (Directory.Exists(filename))
        {
            return filename;
        }
        return null;
    }

    /// <summary>
    /// Points the scenario at the extracted folder, expecting scenario.json and thumbnail.jpg at
    /// its top level, and registers it as local. Deleting the zip first means a finished extraction
    /// leaves no archive behind.
    /// </summary>
    private void SetLocalData(String filename)
    {
        if (scenario != null)
        {
            DeleteLocalZip();
            scenario.localPath = filename;
            scenario.launchUrl = Path.Combine(filename, "scenario.json");
            scenario.hasFile = true;
            scenario.thumbnail = Path.Combine(filename, "thumbnail.jpg");

            LocalScenariosManager.Add(scenario);
        }

    }

    private void ChangeDownloadButtonAndHideProgress()
    {
        this.progress.gameObject.SetActive(false);
        this.cancelButton.gameObject.SetActive(false);
        this.actionButton.GetComponentInChildren<TextMeshProUGUI>().text = "Launch";
        deleteButton.gameObject.SetActive(true);
        DisableButtons(false);
    }

    private static void UnzipThread(object zp)
    {
        UnzipThreadParams up = (UnzipThreadParams)zp;
        // The unzip runs on a plain managed thread. That thread must be attached to the Java VM
        // before any call through AndroidJavaClass from it. The thread releases the Java class
        // itself, as a coroutine stopped by CancelDownload never leaves its using block.
        AndroidJNI.AttachCurrentThread();
        up.zipper.CallStatic("unzip", up.localPath, up.filename);
        up.Dispose();
        AndroidJNI.DetachCurrentThread();
    }

    /// <summary>
    /// Extracts from scenario.localPath, which DownloadFile pointed at the cached zip, into the id
    /// folder.
    /// </summary>
    IEnumerator UnzipScenario()
    {
        Debug.Log("UnzipScenario:Scenario: " + scenario.ToString());

        String filename = Path.Combine(Application.persistentDataPath, scenario.id.ToString());

        unzipThread = new Thread(new ParameterizedThreadStart(ScenarioPage.UnzipThread));

        using (UnzipThreadParams zp = new UnzipThreadParams(scenario.localPath, filename))
        {
            unzipThread.Start(zp);
            progress.value = 0f;
            // The bar is estimated, not measured. Each 0.1 s tick adds 0.005/divBy, and each time
            // the value passes nextHalver the step is divided by 3 and the threshold moves a third
            // of the way closer to 1. For example, 0.333 is passed after about 67 ticks, then the
            // step becomes about 0.00167 until roughly 0.556, then about 0.00056 until roughly
            // 0.704, so the bar keeps slowing and approaches 1 without passing it.
            float divBy = 1f;
            float nextHalver = 0.333f;
            progressText.text = "Extracting...";
            // This polls the thread from the coroutine so the main thread never blocks. When the
            // thread ends, the loop ends and the using block disposes the Java
            // class.
            while (unzipThread.IsAlive)
            {
                yield return new WaitForSeconds(0.1f);
                if (progress.value>nextHalver)
                {
                    nextHalver = nextHalver + (1f - nextHalver) / 3f;
                    divBy = divBy * 3f;
                }
                progress.value += 0.005f / divBy;
            }
        }

        // Runs once the thread has ended and the using block has released its copy of the
        // parameters.
        SetLocalData(filename);
        Debug.Log("Scenario: " + scenario.ToString());
        progress.value = 1f;
        progressText.text = "100%";
        ChangeDownloadButtonAndHideProgress();
        yield return null;
    }

    private void DeleteLocalZip()
    {
        // Setting zipPath to null afterwards makes repeated calls a no-op.
        if (zipPath != null && File.Exists(zipPath))
        {
            Debug.Log("filePath: " + zipPath);
            File.Delete(zipPath);
            zipPath = null;
        }
    }

    private void DisableButtons(bool disable)
    {
        foreach (Button b in allButtons) {
            b.interactable = !disable;
        }
    }

    IEnumerator DownloadFile()
    {
        DisableButtons(true);
        Debug.Log("filename: " + scenario.downloadUrl);
        uwr = new UnityWebRequest(scenario.downloadUrl, "GET");
        string path = Path.Combine(Application.temporaryCachePath, GetZipFileName());

        zipPath = Path.GetFullPath(path);
        // localPath points at the zip for now so UnzipScenario knows its source, and SetLocalData
        // later replaces it with the folder.
        scenario.localPath = path;
        scenario.hasFile = true;

        uwr.downloadHandler = new DownloadHandlerFile(path);
        isDowloading = true;
        this.progress.gameObject.SetActive(true);
        this.cancelButton.gameObject.SetActive(true);
        // Progress runs alongside this request and stops when isDowloading is set to false below.
        StartCoroutine(Progress(uwr));
        yield return uwr.SendWebRequest();
        isDowloading = false;
        // True when the request failed at the network or HTTP level. Such failures go through
        // CancelDownload for the same cleanup a user cancel gets. A user cancel never reaches this
        // line, because stopping the coroutine ends it at the yield above.
        bool notCanceled = ((uwr.isNetworkError || uwr.isHttpError));
        string error = uwr.error;
        uwr.Dispose();
        uwr = null;
        if (notCanceled)
        {
            Debug.LogError(error);
            CancelDownload();
        }
        else
        {
            Debug.Log("File successfully downloaded and saved to " + path);
            unzipCoroutine = StartCoroutine(UnzipScenario());
            yield return null;
        }
    }

    /// <summary>
    /// Polls every 0.1 s and shows downloadProgress, which ranges from 0 to 1, as a truncated
    /// percentage, so 0.457 appears as "45%".
    /// </summary>
    IEnumerator Progress(UnityWebRequest req)
    {
        while (isDowloading)
        {
            Debug.Log("Downloading : " + 100 * req.downloadProgress + "%");
            this.progress.value = req.downloadProgress;
            this.progressText.text = ((int)(100 * req.downloadProgress)).ToString() + "%";
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Replaces the shown scenario only when the server's lastPublish is strictly later. The local
    /// folder is removed first, so UpdateUI then offers Download again. DateTime.Parse throws if
    /// either lastPublish cannot be parsed.
    /// </summary>
    private bool WasScenarioUpdated()
    {
        if (scenario != null)
        {
            DateTime olderPublish = DateTime.Parse(scenario.lastPublish);
            // if previous is older return 1 
            if (DateTime.Compare(DateTime.Parse(latestScenario.lastPublish), olderPublish) > 0)
            {
                DeleteLocalScenario();
                scenario = null;
                scenario = latestScenario;
                UpdateUI();
            }
        }
        return false;
    }

    /// <summary>
    /// Each call starts a new thumbnail coroutine and reads the folder state again.
    /// </summary>
    private void UpdateUI()
    {
        Debug.Log("Scenario: " + scenario);
        StartCoroutine(ThumbnailService.SetThumbnail(scenario.thumbnail, this.thumbnail));
        this.titleText.text = scenario.name;
        this.descriptionText.text = scenario.description;

        viewCountText.text = UtilService.AddrNumber((double)scenario.viewCount, 2) + " views";
        this.likeButton.GetComponentInChildren<Text>().text = UtilService.AddrNumber((double)scenario.likedCount, 2);
        actionButton.gameObject.SetActive(true);
        // check if local is downloaded, remove download option and change actionbutton
        String localPath = GetLocalPath(scenario);
        // hasFile is reset here and set again only through SetLocalData when the folder exists, so
        // after this call it matches the disk.
        scenario.hasFile = false;
        if (localPath == null)
        {
            deleteButton.gameObject.SetActive(false);
            this.actionButton.GetComponentInChildren<TextMeshProUGUI>().text = "Download";
            // A scenario that is neither stored locally nor downloadable gets no action button.
            if (string.IsNullOrEmpty(scenario.downloadUrl))
            {
                actionButton.gameObject.SetActive(false);
            }
        }
        else
        {
            deleteButton.gameObject.SetActive(true);
            this.actionButton.GetComponentInChildren<TextMeshProUGUI>().text = "Launch";
            // Calling SetLocalData here also registers the scenario with LocalScenariosManager
            // again on every refresh.
            SetLocalData(localPath);

        }

        Debug.Log("scenario LIKED " + scenario.liked.ToString());
        UpdateLikeButtons();

        if (!string.IsNullOrEmpty(scenario.organizationName))
        {
            companyText.text = "by " + scenario.organizationName;
        }
    }

    private void UpdateLikeButtons()
    {
        Debug.Log("UpdateLikeButtons " + scenario.liked.ToString());
        this.likeButton.enabled = true;
        this.likeButton.GetComponent<Image>().color = Color.white;
        this.likeButton.GetComponentInChildren<Text>().color = Color.white;
        // The button is greyed and disabled only when the scenario is liked and its count is
        // positive, so a liked scenario with a zero count stays clickable.
        if (scenario.liked)
        {
            if (scenario.likedCount > 0)
            {
                this.likeButton.enabled = false;
                this.likeButton.GetComponent<Image>().color = Color.gray;
                this.likeButton.GetComponentInChildren<Text>().color = Color.gray;
            }
        }
        else
        {
            this.likeButton.enabled = true;
            this.likeButton.GetComponent<Image>().color = Color.white;
            this.likeButton.GetComponentInChildren<Text>().color = Color.white;
        }


    }

    public void OnLikeButton()
    {
        if (NetworkService.control.IsOnline())
            StartCoroutine(SetLike(true));
    }

    public void OnUnlikeButton()
    {
        if (NetworkService.control.IsOnline())
            StartCoroutine(SetLike(false));
    }


    IEnumerator AddView()
    {

        // The server response replaces scenario, but the view is not refreshed here.
        yield return this.resourceService.AddView(new Like { scenarioId = scenario.id })
        .Then(response =>
        {
            this.scenario = this.resourceService.LoadScenarioFromResponse(response);

        });

    }

    IEnumerator SetLike(bool liked)
    {
        Debug.Log("SetLike " + liked.ToString());

        yield return this.resourceService.SetLikes(new Like { like = liked, scenarioId = this.scenario.id })
       .Then(response =>
       {
           // The old download URL is kept and restored if the response lacks one, so the Download
           // button stays available after liking.
           String downloadUrl = this.scenario.downloadUrl;
           this.scenario = this.resourceService.LoadScenarioFromResponse(response);
           if (string.IsNullOrEmpty(this.scenario.downloadUrl))
           {
               this.scenario.downloadUrl = downloadUrl;
           }
           Debug.Log("SetLike");
           UpdateUI();
       });
    }

    IEnumerator LoadScenario()
    {
        // Server errors are passed to ParseError after casting them to RequestException.
        yield return this.resourceService.GetScenario(scenarioId)
        .Then(response =>
        {
            this.scenario = this.resourceService.LoadScenarioFromResponse(response);
            UpdateUI();

        },
        error => this.resourceService.ParseError((RequestException)error));
    }


    IEnumerator GetPublishDate()
    {
        // Sends the same request as LoadScenario, but the result goes into latestScenario for
        // comparison instead of replacing scenario directly.
        yield return this.resourceService.GetScenario(scenarioId)
        .Then(response =>
        {
            this.latestScenario = this.resourceService.LoadScenarioFromResponse(response);
            WasScenarioUpdated();

        },
        error => this.resourceService.ParseError((RequestException)error));
    }
}
