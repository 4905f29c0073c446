/*
 * Builds the current scene's child objects on start and handles exit and pausing each frame. A
 * coroutine instantiates the Image prefab once per child, in list order, and waits for each one's
 * ready callback before it creates the next; isDoneLoading is set only at the end. Free objects
 * hang under this root, while fixed ones go on a shared plane under a HUD object attached to the
 * main camera. Update offers a confirm dialog on back or Escape, and on Rift or Quest it pauses
 * the scenario while input focus or the user is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TalnoFen;

public class ObjectRoot : MonoBehaviour {
    private GameObject fixedPlane;
    internal bool isDoneLoading = false;
    public static ObjectRoot instance = null;
    /// <summary>
    /// Tells whether this component made the current pause, so a pause started elsewhere is not
    /// lifted when focus returns.
    /// </summary>
    private bool pausedForDash = false;

    // Use this for initialization
    void Start () {
        instance = this;

        ShowControllerTooltip.Show();

        // Read # child objects
        var totalObjects = TalnoFen.Iris.GetCurrentScene().getSceneChildObjects().Length;

        // The count is read once, while the coroutine re-reads the list by index, so the list must
        // keep at least this many entries until loading ends.
        StartCoroutine(CreateObjectsOneAtATime(totalObjects));

    }
	
	// Update is called once per frame
	void Update () {
		if(OVRInput.Get(OVRInput.Button.Back) || OVRInput.Get(OVRInput.RawButton.B) || Input.GetKeyUp(KeyCode.Escape))
        {
            var onConfirm = new System.Action(() => {
                if (TalnoFen.Iris.ScenarioID != null)
                    Services.Scenes.Load("ScenarioScene", "id", TalnoFen.Iris.ScenarioID);
                else
                {
                    GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(() => {
                        SceneManager.LoadScene("ScenariosScene");
                    }, 1.0f);
                }
            });

            ConfirmDialog.ShowConfirmDialog(onConfirm);
        }

        if (TalnoFen.Iris.isDevice(TalnoFen.Iris.Devices.RIFT) || TalnoFen.Iris.isDevice(TalnoFen.Iris.Devices.QUEST)) // Device specific, but mentally simpler
        {
            // Pauses when the app has lost input focus or the headset reports no user present.
            var shouldPause = !OVRManager.hasInputFocus || !OVRManager.instance.isUserPresent;
            if (shouldPause && !TalnoFen.Iris.scenarioIsPaused)
            {
                // Stores PauseScenario's result so that only a pause this component caused is
                // undone below.
                pausedForDash = TalnoFen.Iris.PauseScenario(true);
            }
            else if (!shouldPause && TalnoFen.Iris.scenarioIsPaused)
            {
                if (pausedForDash)
                {
                    pausedForDash = false; 
                    TalnoFen.Iris.PauseScenario(false);
                }
            }
        }
    }

    IEnumerator CreateObjectsOneAtATime(int totalObjects)
    {
        yield return null;

        int objectsReady = 0;

        // With zero objects the loop never runs, and isDoneLoading turns true one frame after
        // Start.
        while (objectsReady != totalObjects)
        {
            var objData = TalnoFen.Iris.GetCurrentScene().getSceneChildObjects()[objectsReady];

            GameObject baseObj = (GameObject)Resources.Load("TalnoFen/Prefabs/Image");
            // Free objects are parented to this root; fixed ones go under the HUD object that
            // rides on the main camera.
            if (!objData.isFixed) // For heads up fixed display
            {
                baseObj = Instantiate(baseObj, transform);
            }
            else
            {
                var hudGO = GameObject.FindGameObjectWithTag("HUD");
                // A HUD is created under the main camera only if none is tagged; SetParent with
                // false keeps its local pose at the camera's origin.
                if(hudGO == null)
                {
                    var mainCam = GameObject.FindGameObjectWithTag("MainCamera");

                    hudGO = new GameObject();
                    hudGO.transform.SetParent(mainCam.transform, false);
                    hudGO.tag = "HUD";
                }
                
                // The 500 scale is reapplied for every fixed object, including on a HUD that
                // already existed.
                hudGO.transform.localScale = new Vector3(500, 500, 500);
                if(fixedPlane == null)
                {
                    //Make a fixed "plane", i.e. an xy object
                    fixedPlane = new GameObject();
                    fixedPlane.transform.SetParent(hudGO.transform, false);
                    // With the HUD scaled by 500, one local unit along z places the plane 500
                    // camera-space units ahead.
                    fixedPlane.transform.localPosition = new Vector3(0, 0, 1);     
                }
                baseObj = Instantiate(baseObj, fixedPlane.transform);
            }

            ImagePrefab imgPrefab = baseObj.GetComponent<ImagePrefab>();

            // The callback flips this captured local, and the inner loop polls it every frame, so
            // the next object starts only after this one is ready.
            var objLoaded = false;
            imgPrefab.Init(objData.id, () => {
                objLoaded = true;
            });

            while (!objLoaded)
            {
                yield return null;
            }

            objectsReady++; // move on to the next object
        }
        isDoneLoading = true;
    }

    void OnDestroy()
    {
        // fixedPlane lives under the camera's HUD rather than under this object, so it would
        // outlive the root unless destroyed here.
        if (fixedPlane != null) Destroy(fixedPlane);
    }
}
