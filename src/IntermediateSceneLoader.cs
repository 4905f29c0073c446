/*
 * Runs after each scene load while this component is enabled. It picks the user (the offline user
 * from config, or the logged-in one), sets up xAPI reporting, restores or saves bookmarks, may ask
 * for an email, and then, if the loaded scene is TransitionScene, loads ImageScene or VideoScene
 * for the current scene. SceneManager_sceneLoaded starts SceneLoadedCoroutine. That coroutine
 * waits on HandleLocalBookMarking (callback style, local bookmark manager) when the scene id
 * parameter is "-1", or on HandleXAPIBookMarking (a Task against the LRS bookmark handler) when
 * xAPI is on. Both handlers read and then clear Iris.firstScene, so the first scene offers to
 * resume and later scenes save state. Shared state lives in static Iris fields such as
 * tempUserEmail, fromLinkScene and firstScene.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using NaughtyAttributes;
using UnityEngine.XR.Interaction.Toolkit;
using TalnoFen;

public class IntermediateSceneLoader : MonoBehaviour {
    /// <summary>
    /// Activated before the resume dialog or the email dialog is shown; nothing here deactivates it
    /// again.
    /// </summary>
    public GameObject skyboxSetter;

    // Called when the script is enabled
    private void OnEnable()
    {
        // Subscribe to the SceneManager.sceneLoaded event in OnEnable
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    // Called when the script is disabled
    private void OnDisable()
    {
        // Unsubscribe from the SceneManager.sceneLoaded event in OnDisable
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    public void Start() {
    }

    // Handler for the SceneManager.sceneLoaded event
    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode arg1)
    {
        // Start the scene loaded coroutine when a new scene is loaded
        StartCoroutine(SceneLoadedCoroutine(scene, arg1));
    }

    /// <summary>
    /// Proceed to load the scene
    /// </summary>
    /// <param name="scene"></param>
    private IEnumerator SceneLoadedCoroutine(Scene scene, LoadSceneMode arg1)
    {
        AppConfig config = Iris.appConfig;
        ScenarioData scenario_data = Iris.scenarioData;
        //setup the user
        Models.User user = null;
        // In local mode, if the offline user from config has no email, the email remembered from
        // an earlier scene fills it in. Otherwise the logged-in user is used and resetEmail is
        // cleared.
        if(config.localMode) {
            user = config.GetOfflineUser();
            if(string.IsNullOrEmpty(user.email) && !string.IsNullOrEmpty(Iris.tempUserEmail)) {
                user.email = Iris.tempUserEmail;
            }
        } else {
            user = Services.UserControl.control.user;
            Iris.resetEmail = false;
        }

        // A scene id of "-1" marks a local scenario. GetParam must not return null here, because
        // Equals is called on its result.
        string path = Services.Scenes.GetParam("id");
        bool isLocal = path.Equals("-1");


        // ensure the xapi settings are used if it is in local mode.
        if((isLocal) && config.xapiConfig.IsXapiEnabledAndValid()) {
            scenario_data.lrsUser = config.xapiConfig.lrsUser;
            scenario_data.lrsPassword = config.xapiConfig.lrsPassword;
            scenario_data.xapiendpoint = config.xapiConfig.endpoint;
            Debug.Log("Using Xapi settings from config");
        }
        
        // xAPIInit runs only on the first scene and must come before the bookmark handlers,
        // because they clear Iris.firstScene. The actor is the user for local scenarios and null
        // otherwise. An exception turns xAPI off in the scenario data and reporting, and the load
        // continues.
        if(scenario_data.IsXapiValid() && Iris.firstScene) {
            try {
                Iris.xAPIInit(isLocal ? user : null);
            } catch(Exception e) {
                scenario_data.xapi = false;
                Iris.DisableXapiReporting();
                Debug.LogException(e);
            }
        } 
        //Handle bookmarking
        if(isLocal) {
            // onDone sets this flag, either right away or only once the resume dialog is answered.
            // WaitUntil checks it every frame, so the coroutine stays paused until then.
            bool isBookMarkHandled = false;
            HandleLocalBookMarking(() => {
                isBookMarkHandled = true;
            });
            yield return new UnityEngine.WaitUntil(() => {
                return isBookMarkHandled;
            });
        }else if(scenario_data.xapi) {
            Task BookMarkHandling = HandleXAPIBookMarking();
            // WaitForTask checks only IsCompleted, so a faulted bookmark task also lets the
            // coroutine go on, and its exception stays on the task.
            yield return new WaitForTask(BookMarkHandling);
        }
        
        // Coming from a link scene skips the email prompt and XapiInitStart: the remembered email
        // goes to the user and loading starts at once. ProceedToSceneLoading then clears
        // fromLinkScene.
        if(Iris.fromLinkScene) {
            user.email = Iris.tempUserEmail;
            ProceedToSceneLoading(scene);
            yield break;
        }

        if(isLocal && scenario_data.IsXapiValid()) {
            // Local xAPI scenarios ask for an email when the user has none or when resetEmail is
            // set.
            if(string.IsNullOrEmpty(user.email) || (Iris.resetEmail && !Iris.fromLinkScene)) {
                skyboxSetter.SetActive(true);
                // The coroutine ends right after the dialog is shown, so XapiInitStart and
                // ProceedToSceneLoading run only inside this callback. If init fails, xAPI is
                // disabled but the scene still loads.
                ConfirmDialogV2.ShowTextInputDialog((emailInput) => {
                    try {
                        user.email = emailInput;
                        Iris.tempUserEmail = emailInput;
                        Iris.XapiInitStart(user);
                        Debug.Log("User Entered Email: " + emailInput);
                    } catch(Exception e) {
                        scenario_data.xapi = false;
                        Iris.DisableXapiReporting();
                        Debug.LogException(e);
                    }

                    ProceedToSceneLoading(scene);
                });
                yield break;
            }
        }
        
        // A non-empty email is remembered so the next local scene can reuse it for an offline user
        // that has none.
        if(!string.IsNullOrEmpty(user.email))
            Iris.tempUserEmail = user.email;

        // Starts xAPI with the same actor rule as the first-scene init. If the scenario data is
        // not xAPI-valid, reporting is turned off instead.
        if(scenario_data.IsXapiValid()) {
            try {
                Iris.XapiInitStart(isLocal ? user : null);
            } catch(Exception e) {
                scenario_data.xapi = false;
                Iris.DisableXapiReporting();
                Debug.LogException(e);
            }
        } else {
            Iris.DisableXapiReporting();
        }

        ProceedToSceneLoading(scene);
    }

    /// <summary>
    /// Remote counterpart of HandleLocalBookMarking. On the first scene it fetches the actor's
    /// bookmark from the LRS and asks whether to resume. On later scenes it saves the current state
    /// as a sharable bookmark. The returned Task completes only after any dialog has been answered.
    /// </summary>
    async Task HandleXAPIBookMarking() {
        // The fixed URL prefix is stripped from activityId to get the scenario id used in logs and
        // in the native record.
        string scenarioId = Iris.scenarioData.activityId.Replace("https://scenarios.example/", "");
        string publishDate = Iris.scenarioData.publishDate;
        var sManager = Iris.bookMarksManager;
        string currSceneId = Iris.currentScene.id;
        bool startingScene = Iris.firstScene;
        // Cleared before the first await, so any later call takes the saving branch.
        Iris.firstScene = false;
        if(startingScene) {
            //check if bookmarks are available if so, load them
            Debug.Log("BM: First Scene: " + scenarioId + " : " + currSceneId + " ");
            bool useBookMark = Iris.scenarioData.bookmark;
            var  scenarioBookMarkData = await Iris.xAPILrs.bookmarksHandler.GetBookmarkData(Iris.scenarioData.activityId, Iris.xAPIActor);

            bool isBookmarkAvailable = false;
            bool bookmarkHandled = true;
            // Three outcomes. A matching publishDate keeps the bookmark. A bookmark from another
            // publish date is deleted and not offered. No bookmark leaves the LRS untouched.
            if(scenarioBookMarkData != null && scenarioBookMarkData.publishDate.Equals(Iris.scenarioData.publishDate)) {
                isBookmarkAvailable = true;
            } else if(scenarioBookMarkData != null) {
                await Iris.xAPILrs.bookmarksHandler.DeleteBookmark(Iris.scenarioData.activityId, Iris.xAPIActor);
            }
            
            if(isBookmarkAvailable && useBookMark) {
                skyboxSetter.SetActive(true);
                bookmarkHandled = false;
                // Yes restores the saved state and, when lastSceneId is set, makes that scene
                // current before ProceedToSceneLoading reads Iris.currentScene. No deletes the
                // bookmark. Both answers set bookmarkHandled.
                ConfirmDialogV2.ShowConfirmDialog(() => {
                    if(useBookMark) {
                        Debug.Log("BM: Restoring the available  bookmark");
                        Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(scenarioBookMarkData, Newtonsoft.Json.Formatting.Indented));
                        
                        Iris.RestoreBookMarksData(scenarioBookMarkData);
                        //if currScene is not the bookmark scene,
                        //load the act from bookmark, otherwise load from the save scene
                        
                        if(!string.IsNullOrEmpty(scenarioBookMarkData.lastSceneId)) {
                            Debug.Log("BM: Settign the current scene to last scene " + scenarioBookMarkData.lastSceneId);
                            Iris.setCurrSceneById(scenarioBookMarkData.lastSceneId);
                        }
                    }
                    bookmarkHandled = true;
                }, async () => {
                    try {
                        await Iris.xAPILrs.bookmarksHandler.DeleteBookmark(Iris.scenarioData.xAPIActID, Iris.xAPIActor);
                    } finally {
                        bookmarkHandled = true;
                    }
                },"Would you like to resume where you left off?", "Yes","No");

                // Polls every 100 ms until a dialog callback runs. With no answer, the task never
                // completes and the coroutine keeps waiting on it.
                while(!bookmarkHandled) {
                    await Task.Delay(100);
                }
            } else {
                // No usable bookmark, or bookmarking off: returns at once without a prompt.
                return;
            }
            
        } else if(Iris.scenarioData.bookmark) {
            //push sceneBookmarkParams into the sceneBookmarkParamStack that was created upon starting the scene
            //  . this push only happens when the start scene is executed
            Debug.Log("BM: Saving current bookmarkParams for scene " + scenarioId + " : " + currSceneId);

            // Later scenes build both a native record and the sharable state. Only the sharable
            // state is saved to the LRS under xAPIActID; the native record is only logged.
            BookMarkStateDataNative bookmarkNativeState = Iris.GetCurrentBookMarkState();
            BookMarkScenarioDataNative scenarioBookMarkData = new BookMarkScenarioDataNative {
                scenarioId = scenarioId,
                publishDate = publishDate,
                bookMarkStateData = bookmarkNativeState
            };

            BookMarkScenarioDataSharable sharableData = Iris.GetCurrentSharableBookmarkState();
            Iris.ConverToNativeBookmarkData(sharableData);

            string sharableJSON = Newtonsoft.Json.JsonConvert.SerializeObject(sharableData, Newtonsoft.Json.Formatting.Indented);
            Debug.Log(sharableJSON);
            if(Iris.scenarioData.bookmark) {
                await Iris.xAPILrs.bookmarksHandler.SaveBookmark(Iris.scenarioData.xAPIActID, Iris.xAPIActor,sharableData);
                Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(scenarioBookMarkData, Newtonsoft.Json.Formatting.Indented));
            }
        }
    }

    /// <summary>
    /// Clears fromLinkScene, then acts only for TransitionScene. An object tagged FadeTransition
    /// must exist there, or the lookup below fails before any scene loads.
    /// </summary>
    private static void ProceedToSceneLoading(Scene scene) {

        Iris.fromLinkScene = false;
        // Check if the loaded scene is TransitionScene
        if (scene.name.Equals("TransitionScene"))
        {
            GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().ShowLoadingText(true);
            // An image wins over a video. If the current scene has neither, nothing further is
            // loaded.
            var sceneData = Iris.currentScene;
            //load focus scene based on image/video
            if (sceneData.image != null)
            {
                AsyncUtil.LoadSceneAsync("ImageScene", 0, LoadSceneMode.Single, true);
            }
            else if (sceneData.video != null)
            {
                AsyncUtil.LoadSceneAsync("VideoScene", 0, LoadSceneMode.Single, true);
            }
        }
    }


    /// <summary>
    /// Local counterpart using Iris.bookMarksManager. Each path calls onDone once: from a dialog
    /// callback, right away, or at the end. The two early returns keep the final call from firing a
    /// second time.
    /// </summary>
    public void HandleLocalBookMarking(Action onDone) {
        string scenarioId = Iris.scenarioData.activityId.Replace("https://scenarios.example/", "");
        string publishDate = Iris.scenarioData.publishDate;
        var  bookmarksManager = Iris.bookMarksManager;
        string currSceneId = Iris.currentScene.id;
        bool startingScene = Iris.firstScene;
        Iris.firstScene = false;
        if(startingScene) {
            //check if bookmarks are available if so, load them
            Debug.Log("BM: First Scene: " + scenarioId + " : " + currSceneId + " ");
            bool useBookMark = Iris.scenarioData.bookmark;
            // A bookmark is offered only when the manager has one for this id and publishDate and
            // the scenario enables bookmarking.
            if(bookmarksManager.IsBookMarksAvailable(scenarioId, publishDate) && useBookMark) {
                skyboxSetter.SetActive(true);
                ConfirmDialogV2.ShowConfirmDialog(() => {
                    // Bookmark data is read only after Yes is chosen.
                    var scenarioBookMarkData = bookmarksManager.GetBookmarkData(scenarioId);
                    if(useBookMark) {
                        Debug.Log("BM: Restoring the available  bookmark");
                        Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(scenarioBookMarkData, Newtonsoft.Json.Formatting.Indented));
                        
                        Iris.RestoreBookMarksData(scenarioBookMarkData);
                        //if currScene is not the bookmark scene,
                        //load the act from bookmark, otherwise load from the save scene
                        
                        if(!string.IsNullOrEmpty(scenarioBookMarkData.lastSceneId)) {
                            Debug.Log("BM: Settign the current scene to last scene " + scenarioBookMarkData.lastSceneId);
                            Iris.setCurrSceneById(scenarioBookMarkData.lastSceneId);
                        }
                    }
                    onDone?.Invoke();
                }, () => {
                    // No removes the stored bookmark before finishing.
                    bookmarksManager.RemoveBookMark(scenarioId);
                    onDone?.Invoke();
                },
                        "Would you like to resume where you left off?", "Yes","No");
                return;
            } else {
                onDone?.Invoke();
                return;
            }
            
        } else if(Iris.scenarioData.bookmark) {
            //push sceneBookmarkParams into the sceneBookmarkParamStack that was created upon starting the scene
            //  . this push only happens when the start scene is executed
            Debug.Log("BM: Saving current bookmarkParams for scene " + scenarioId + " : " + currSceneId);

            BookMarkStateDataNative bookmarkNativeState = Iris.GetCurrentBookMarkState();
            BookMarkScenarioDataNative scenarioBookMarkData = new BookMarkScenarioDataNative {
                scenarioId = scenarioId,
                publishDate = publishDate,
                bookMarkStateData = bookmarkNativeState
            };

            BookMarkScenarioDataSharable sharableData = Iris.GetCurrentSharableBookmarkState();
            //code to test the conversion of converted to natvice to see if it parses correctly.
            BookMarkScenarioDataNative tempNativeData = Iris.ConverToNativeBookmarkData(sharableData);

            string sharableJSON = Newtonsoft.Json.JsonConvert.SerializeObject(sharableData, Newtonsoft.Json.Formatting.Indented);
            string nativeJSON = Newtonsoft.Json.JsonConvert.SerializeObject(scenarioBookMarkData, Newtonsoft.Json.Formatting.Indented);
            string tempNativeJSON = Newtonsoft.Json.JsonConvert.SerializeObject(tempNativeData, Newtonsoft.Json.Formatting.Indented);
            // Every save writes three JSON files to persistentDataPath, overwriting earlier ones:
            // the sharable state, the native record built above, and the native record converted
            // back from the sharable one.
            string sharableFile = Application.persistentDataPath + "/sharableBookmark.json";
            string nativeFile = Application.persistentDataPath + "/originalNativeBookmark.json";
            string convertFile = Application.persistentDataPath + "/convertedNativeBookmark.json";
            File.WriteAllText(sharableFile, sharableJSON);
            File.WriteAllText(nativeFile, nativeJSON);
            File.WriteAllText(convertFile, tempNativeJSON);
            Debug.Log(sharableJSON);
            if(Iris.scenarioData.bookmark) {
                // The manager stores the sharable form, not the native record.
                bookmarksManager.AddBookMark(sharableData);
                Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(scenarioBookMarkData, Newtonsoft.Json.Formatting.Indented));
            }
        }

        onDone?.Invoke();
    }
}
