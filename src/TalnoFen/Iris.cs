/*
 * Runs one scenario at a time from static state. It loads the scenario JSON, switches between
 * image and video scenes with fades, and executes authored actions whose conditions are checked
 * against per-object flags, variables, drag-and-drop placement and score. Load clears all state,
 * parses the file and queues the first scene. LoadScene fades out and loads a Unity scene, and
 * setSceneReady then hooks the new IScene's time and done events so that timers, show actions and
 * autoplay media start. fireActions is the entry point for authored logic: conditionsPass gates
 * each action and fireAction applies it, while xAPI statements go out through TinCan when LRS
 * settings are present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using TinCan;
using TMPro;


namespace TalnoFen
{
    /// <summary>
    /// Every member is static, so all callers share a single scenario's state and each Load wipes
    /// the previous one.
    /// </summary>
    public class Iris
    {
        //  (string key, int value) means (object ID, object's runtime state)
        //  The object's runtime state includes Shown, Clicked, Correct, Answered and Played.
        //  For example, if the object with ID "XX" has been shown, the state looks like
        //              (XX, FSHOWN)
        //  Whereas if the object has been SHOWN and ANSWERED, the state looks like
        //              (XX, FSHOWN | FANSWERED)

        //  Object runtime state flags
        //  Usage via: Iris.FSHOWN
        public const int FSHOWN = 1;
        /// <summary>
        /// Each flag is its own bit, so flags combine with | and are tested with &amp;. For
        /// example, an object that is shown and answered holds 1 | 8 = 9, and 9 &amp; FCORRECT is
        /// 0.
        /// </summary>
        public const int FCLICKED = 2;
        public const int FCORRECT = 4;
        public const int FANSWERED = 8;
        public const int FPLAYED = 16;

        //  currentObjects is a dictionary mapping the ID of the scene object with an instantiated GameObject of that object.
        //  The key is the scene object ID, and the value is an instance of a GameObject
        public static OrderedDictionary currentObjects = new OrderedDictionary();
        //  Member vars
        public static string ScenarioID = null;
        public static ScenarioData scenarioData;
        public static string scenarioDir;
        public static SceneData currentScene;
        /// <summary>
        /// Timed events of the current scene that have not fired yet; OnSceneTimeUpdated removes
        /// each one as it comes due, so none fires twice.
        /// </summary>
        private static List<TimedEventData> currentTimers = new List<TimedEventData>();
        /// <summary>
        /// Denominator of calcScore's percentage; while it is zero or less, calcScore returns
        /// manualScore instead.
        /// </summary>
        public static int questionCount = 0;
        private static IScene sceneInterface;
        /// <summary>
        /// True between a pausing call and a resuming call to PauseScenario.
        /// </summary>
        public static bool scenarioIsPaused;
        /// <summary>
        /// Set only when PauseScenario stopped a scene that was playing, so resuming restarts the
        /// scene only if pausing stopped it.
        /// </summary>
        private static bool scenePausedForMenu;
        /// <summary>
        /// Once any score action sets this, calcScore returns manualScore and no longer counts
        /// answered questions.
        /// </summary>
        private static bool bManualScore = false;
        static Dictionary<string, GameObject> modelCache = new Dictionary<string, GameObject>();
        static Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();
        /// <summary>
        /// The media that were playing at the moment of pausing; they are resumed and the list
        /// dropped on unpause.
        /// </summary>
        private static IEnumerable<IMedia> mediaToPause;

        private static int manualScore = -1;
        public static Dictionary<string, bool> questionAnswers = new Dictionary<string, bool>();
        /// <summary>
        /// Bit flags per scene or object id, built from the F constants and read by conditionPass.
        /// </summary>
        public static Dictionary<string, int> mapRuntime = new Dictionary<string, int>();
        /// <summary>
        /// The time each question was last started, used for the answer duration sent to xAPI.
        /// </summary>
        public static Dictionary<string, DateTime> questionStartTimes = new Dictionary<string, DateTime>();


        /// <summary>
        /// True only after xAPIInit found complete LRS settings; send, sendQuest and sendFinish
        /// post nothing while it is false.
        /// </summary>
        public static bool bXAPI = false;
        public static RemoteLRS xAPILrs = null;
        public static Agent xAPIActor = null;
        /// <summary>
        /// sceneStartTime marks entry into the current scene for its experienced duration, while
        /// startTime marks scenario start for the duration in sendFinish.
        /// </summary>
        public static DateTime? sceneStartTime = null;
        public static DateTime? startTime = null;
        public static List<VariableData> runTimeVars = new List<VariableData>();

        /// <summary>
        /// When true, xAPIInit leaves xAPI off, so the run sends no statements.
        /// </summary>
        public static bool runByOwner = false;


        /// <summary>
        /// Makes sendComplete post completion only once per load; later calls just run their
        /// callback.
        /// </summary>
        public static bool bCompleteSent = false;

        public static List<ImagePlane> notDropZones = new List<ImagePlane>();
        public static List<ImagePlane> dropZones = new List<ImagePlane>();
        /// <summary>
        /// Maps each drag item id to the id of the drop zone it sits on; setDDState maintains it.
        /// </summary>
        public static Dictionary<string, string> ddState = new Dictionary<string, string>();



        /// <summary>
        /// Returns true only when the state actually changed; asking to pause while already paused,
        /// or to resume while running, does nothing.
        /// </summary>
        internal static bool PauseScenario(bool pause)
        {
            var change = false;
            if (pause && !scenarioIsPaused)
            {
                //  If scenario wasn't previously paused, turn it off and mark that we did

                scenarioIsPaused = true;
                if (sceneInterface.IsPlaying())
                {
                    scenePausedForMenu = true;
                    sceneInterface.Play(false);
                }

                //  Get list of all media objects that are currently playing, we'll play them on resume
                mediaToPause = GetCurrentSceneObjectFlatList().Where(obj => (currentObjects[obj.id] as IMedia)?.IsPlaying() == true).Select(obj => currentObjects[obj.id] as IMedia).ToList();

                // ToList fixed the list, so exactly the media paused here are the ones resumed
                // later, even if other media change state meanwhile.
                foreach (var media in mediaToPause)
                {
                    media.Pause();
                }
                change = true;
            }
            else if (!pause && scenarioIsPaused)
            {
                //  If scenario was previously paused, turn it on and mark that we did

                scenarioIsPaused = false;

                if (scenePausedForMenu)
                {
                    scenePausedForMenu = false;
                    sceneInterface.Play();
                }

                foreach (var media in mediaToPause)
                {
                    media.Play();
                }
                // Dropping the list after resuming means the next pause collects a fresh set from
                // whatever is playing then.
                mediaToPause = null;

                change = true;
            }
            return change;
        }

        /// <summary>
        /// Raised after score actions, answers, variable changes, RESET ALL and timer updates;
        /// removeAllOnScoreEvents empties it on every scene load, so listeners must subscribe again
        /// for each scene.
        /// </summary>
        public static event System.Action onScoreChangeHandlers;

        /// <summary>
        /// Returns every static field to a starting value, so a new Load does not see the previous
        /// run's objects, flags, answers, timers, score, xAPI session, placements or cached assets.
        /// manualScore becomes 0 here, which is what calcScore returns until questions are counted.
        /// </summary>
        private static void ClearRuntimeState()
        {
            mediaToPause = null;
            scenePausedForMenu = false;
            scenarioIsPaused = false;

            startTime = null;
            sceneStartTime = null;

            currentObjects.Clear();
            currentScene = null;
            mapRuntime.Clear();
            questionCount = 0;
            questionAnswers.Clear();
            questionStartTimes.Clear();
            bManualScore = false;
            manualScore = 0;
            sceneInterface = null;

            currentTimers.Clear();
            bXAPI = false;
            xAPILrs = null;
            xAPIActor = null;
            runTimeVars.Clear();
            removeAllOnScoreEvents();
            bCompleteSent = false;
            notDropZones = new List<ImagePlane>();
            dropZones = new List<ImagePlane>();
            ddState = new Dictionary<string, string>();
            modelCache = new Dictionary<string, GameObject>();
            textureCache = new Dictionary<string, Texture2D>();
        }

        public static void Load(string jsonPath)
        {
            // Keeps the current runByOwner value and passes no scenario id, so exitFunc later goes
            // to the list scene rather than to a specific scenario.
            Load(jsonPath, null, runByOwner);
        }

        public enum Devices
        {
            GEARVR,
            GO,
            QUEST,
            RIFT,
            VIVE,
            DAYDREAM,
            PICO
        }

        /// <summary>
        /// Reads the headset type from OVRPlugin on every call.
        /// </summary>
        public static bool isDevice(Devices device)
        {
            bool bGO = false;
            bool bRIFT = false;
            bool bQUEST = false;

            bQUEST = OVRPlugin.GetSystemHeadsetType() == OVRPlugin.SystemHeadset.Oculus_Quest;
            bGO = OVRPlugin.GetSystemHeadsetType() == OVRPlugin.SystemHeadset.Oculus_Go;
            // Rift is detected by enum order: any headset value at or after Rift_DK1 counts, so
            // the result depends on how SystemHeadset orders its values.
            bRIFT = ((int)OVRPlugin.GetSystemHeadsetType()) >= (int)OVRPlugin.SystemHeadset.Rift_DK1;
            // GEARVR is the fallback for any headset that is neither Go, Rift nor Quest.
            bool bGEARVR = !bGO && !bRIFT && !bQUEST;
            if (device == Devices.GEARVR && bGEARVR)
                return true;
            if (device == Devices.GO && bGO)
                return true;
            if (device == Devices.RIFT && bRIFT)
                return true;
            if (device == Devices.QUEST && bQUEST)
                return true;

            // Reached whenever the requested device does not match, so the warning also appears
            // for ordinary mismatches. DAYDREAM, VIVE and PICO have no check above and always end
            // here with false.
            Debug.LogWarning("~~~~~~~~~~~~~~~~~Unknown Device~~~~~~~~~~~~~~~~~~~~");

            return false;
        }

        //  Load the JSON into a ScenarioData object
        //  Set member vars
        public static void LoadJSON(string jsonPath, string id)
        {
            ScenarioID = id;
            scenarioDir = Path.GetDirectoryName(jsonPath);
            var jsontext = File.ReadAllText(jsonPath);
            // File.ReadAllText throws on a missing file, and nothing here catches it, so the
            // exception leaves Load.
            scenarioData = new ScenarioData(JSON.Parse(jsontext));
        }

        /// <summary>
        /// State is cleared before parsing, so nothing from the last run leaks in. LoadFirstScene
        /// only schedules its work in a fade callback, and LoadRuntimeVariables then fills
        /// runTimeVars from the freshly parsed data. The method always returns true; failures
        /// surface as exceptions instead.
        /// </summary>
        public static bool Load(string jsonPath, string id, bool owner)
        {
            runByOwner = owner;
            //  Clear runtime state for previously instaniated scenario
            ClearRuntimeState();

            LoadJSON(jsonPath, id);
            LoadFirstScene();
            LoadRuntimeVariables();
            return true;
        }

        /// <summary>
        /// Populate runtime variable list including SCORE(id = 0) and timers.
        /// </summary>
        private static void LoadRuntimeVariables()
        {
            //  Set throw ArgumentException if scenarioData is null
            if (scenarioData == null)
            {
                // Load calls this after LoadJSON has set scenarioData; RESET ALL in fireAction
                // calls it as well.
                throw new ArgumentException("Parameter cannot be null when calling LoadRuntimeVariables()", "scenarioData");
            }

            //  Clear runtime variable list
            runTimeVars.Clear();

            //  First add variables specified in the scenario
            foreach (var variableData in scenarioData.variables)
            {
                Debug.Log("LoadRuntimeVariables");
                Debug.Log(variableData);
                // runTimeVars is rebuilt from scenarioData.variables on each call, after the clear
                // above, so no entry is duplicated.
                runTimeVars.Add(new VariableData(variableData));
            }

            //  Add a faux variable for the SCORE
            runTimeVars.Add(new VariableData() { id = "0", name = "SCORE", value = "", substitutionName = "%SCORE%" });

            //  Add any variables for timers
            foreach (var a in
                from scene in scenarioData.scenes
                from obj in scene.getSceneObjectsFlatList()
                where (obj.type == ObjType.TIMER)
                select new { scene, obj })
            {
                // Each TIMER object in any scene gets a variable named after its varid. For
                // example, varid "7" counting down from 60 gives name "Timer7", value "60" and
                // placeholder "%Timer7%", while a timer counting up starts at "0".
                runTimeVars.Add(new VariableData() { id = a.obj.varid, name = "Timer" + a.obj.varid, value = (a.obj.countDown) ? a.obj.time.ToString() : "0", substitutionName = "%Timer" + a.obj.varid + "%" });
            }
            Debug.Log("runTimeVars count = " + runTimeVars.Count);
        }

        /// <summary>
        /// Unsubscribes each delegate of the invocation list in turn, which leaves the event null;
        /// LoadScene calls this on every scene change.
        /// </summary>
        private static void removeAllOnScoreEvents()
        {
            if (onScoreChangeHandlers != null)
            {
                foreach (var @delegate in onScoreChangeHandlers.GetInvocationList())
                {
                    onScoreChangeHandlers -= (System.Action)@delegate;
                }
            }
        }


        public static void Destroy()
        {

        }

        //  Load the initial scene specified in JSON data
        //  Reset all state to initial
        private static void LoadFirstScene()
        {
            var fadeTransition = GameObject.FindGameObjectWithTag("FadeTransition");
            var fadeTransitionComponent = fadeTransition.GetComponent<SceneFadeTransition>();
            fadeTransitionComponent.fadeOut(delegate
            {
                // These steps run only after the fade-out finishes. xAPI is set up before the
                // attempted statement so that send knows whether to post it, and startTime set
                // here is what sendFinish measures the total duration from. The first entry in
                // scenes is then loaded.
                xAPIInit();
                startTime = DateTime.Now;
                send("attempted", scenarioData.activityId);
                LoadScene(scenarioData.scenes[0].id);
            }, 1f);
        }

        //  Set the currSceneData reference to the SceneData object associated with the provided
        //  scene ID
        public static void setCurrSceneById(string id)
        {
            // The lookup table is indexed directly, so an unknown id throws KeyNotFoundException
            // and currentScene keeps its old value.
            currentScene = scenarioData.sceneLookupTable[id];
        }

        //  Load the scene associated with the provided ID
        private static void LoadScene(string id)
        {
            // The loading indicator stays visible until setSceneReady hides it, once the next
            // scene is running.
            AnimateLoadingIndicator.ShowLoading(true);
            //  Fire off experienced event for scene being existed (last scene)
            if (sceneStartTime != null && currentScene != null)
            {
                // The outgoing scene's visit is reported with the time since setSceneReady stamped
                // sceneStartTime; clearing it stops sendComplete from reporting the same visit
                // again.
                send("experienced", currentScene.name, duration: DateTime.Now - sceneStartTime, objectURI: null);
                sceneStartTime = null;
            }

            // Score listeners, drag-and-drop placements and asset caches belong to one scene, so
            // they are dropped before the next scene is built.
            removeAllOnScoreEvents();
            clearDDState();
            clearModelCache();
            clearTextureCache();

            if (sceneInterface != null)
            {
                // The old IScene's events are unhooked before the fade, so its timers and done
                // actions cannot fire into a scene that is being torn down.
                sceneInterface.timeUpdateHandler -= OnSceneTimeUpdated;
                sceneInterface.onDoneHandler -= OnSceneDone;
            }
            // fadeOut hides every current object and runs this callback only after each object has
            // reported that it is hidden.
            fadeOut(delegate
            {
                if (sceneInterface != null)
                {
                    // The previous sphere is kept alive across the Unity scene load; setSceneReady
                    // later fades it out and destroys it.
                    sceneInterface.DontDestroySphere();
                }
                currentObjects.Clear();
                dropZones.Clear();
                notDropZones.Clear();
                //  Set the current scene references
                setCurrSceneById(id);
                
                ZeroOutCamera();

                //  note: if scene has both image and video, current implementation will only load image
                if (currentScene.image != null)
                {
                    // LoadSceneAsync replaces the Unity scene, and setSceneReady completes the
                    // switch once it receives the new scene's IScene. A scene with neither image
                    // nor video loads nothing here.
                    SceneManager.LoadSceneAsync("ImageScene");
                }
                else if (currentScene.video != null)
                {
                    SceneManager.LoadSceneAsync("VideoScene");
                }
            });
        }

        private static void clearModelCache()
        {
            modelCache.Clear();
        }

        private static void clearTextureCache()
        {
            textureCache.Clear();
        }

        private static void clearDDState()
        {
            ddState = new Dictionary<string, string>();
        }

        /// <summary>
        /// Passing null removes the item's placement; passing a zone id records the item there and
        /// overwrites any earlier zone for that item. Zones whose interactive value is
        /// "drop-single" are marked full on placement and open again on removal.
        /// </summary>
        public static void setDDState(string dragItem, string dropZone)
        {
            // unplacing drag item from drop zone
            if (dropZone == null)
            {
                if (ddState.ContainsKey(dragItem)){
                    var dropZoneToOpen = dropZones.Find(ip => ip.getId() == ddState[dragItem]);
                    if (dropZoneToOpen.getObjData().interactive == "drop-single") dropZoneToOpen.setDropZoneFull(false);
                    ddState.Remove(dragItem);
                }
            } else
            {
                var dropZoneToSet = dropZones.Find(ip => ip.getId() == dropZone);
                if (dropZoneToSet.getObjData().interactive != null && dropZoneToSet.getObjData().interactive == "drop-single") dropZoneToSet.setDropZoneFull(true);
                ddState[dragItem] = dropZone;
            }
        }

        /// <summary>
        /// Sorts each current scene object into dropZones when its interactive value starts with
        /// "drop", such as "drop-single", and into notDropZones otherwise. Entries are cast to
        /// ImagePlane, so a non-ImagePlane object becomes a null entry, which the two switch
        /// methods below skip.
        /// </summary>
        private static void initDDItems()
        {
            var objs = currentScene.getSceneObjectsFlatList();
            foreach( var obj in objs)
            {
                if (obj.interactive != null && obj.interactive.StartsWith("drop"))
                {
                    dropZones.Add(currentObjects[obj.id] as ImagePlane);
                } else
                {
                    notDropZones.Add(currentObjects[obj.id] as ImagePlane);
                }
            }
        }

        /// <summary>
        /// Drop zones always get the opposite flag from other objects. With dragging true, the
        /// other objects get draggingDisable(true) and drop zones get draggingDisable(false); with
        /// false the values swap. setSceneReady calls this with false once the scene starts.
        /// </summary>
        public static void onSwitchDraggingState(bool dragging=false)
        {
            foreach (var notDz in notDropZones) { if (notDz != null) notDz.draggingDisable(dragging); }
            foreach (var dz in dropZones) { if (dz != null) dz.draggingDisable(!dragging); }
        }

        /// <summary>
        /// Unlike dragging, spinning sends the same flag to every object, drop zone or not.
        /// </summary>
        public static void onSwitchSpinningState(bool spinning=false)
        {
            foreach (var notDz in notDropZones) { if (notDz != null)  notDz.spinningDisable(spinning); }
            foreach (var dz in dropZones) { if (dz != null) dz.spinningDisable(spinning); }
        }

        /// <summary>
        /// Finds CameraRecenter by name on every call; if no such object exists, Find returns null
        /// and GetComponent throws.
        /// </summary>
        private static void ZeroOutCamera()
        {
            var obj = GameObject.Find("CameraRecenter");
            var objRecenter = obj.GetComponent<CameraRecenter>();
            objRecenter.ZeroOutCamera();
        }

        /// <summary>
        /// startTime is in seconds and event times are in milliseconds; an event is kept when it is
        /// at or after startTime. For example, after a jump to 10 an event at 10000 ms stays while
        /// one at 9500 ms is dropped and never fires.
        /// </summary>
        private static void initSceneTimerEvents(double startTime = 0)
        {
            //  Clear all timed events so we don't have stale ones from previously loaded scenes
            currentTimers.Clear();
            foreach (var scenehronousEvent in currentScene.timers)
            {
                //  Events are in milliseconds, so we divide by 1000 to normalize to seconds
                if ((scenehronousEvent.time / 1000.0f) >= startTime)
                {
                    //  If time for this event is in the future, add to list of events to watch for
                    currentTimers.Add(scenehronousEvent);
                }
            }
        }

        /// <summary>
        /// The setup waits until any previous sphere has faded out and been destroyed; on the first
        /// scene there is no sphere and it runs at once. sceneStartTime and the starting camera yaw
        /// are set before that wait.
        /// </summary>
        internal static void setSceneReady(IScene scene)
        {
            System.Action setReady = delegate
            {
                sceneInterface = scene;
                sceneInterface.timeUpdateHandler += OnSceneTimeUpdated;
                sceneInterface.onDoneHandler += OnSceneDone;
                // Timers are built before the show actions fire, so a JUMP among those actions
                // rebuilds them again from its new time.
                initSceneTimerEvents();
                fireActions(currentScene.actionsShow);
                fadeIn();
                // The scene is flagged as shown only after its show actions ran, so conditions
                // inside actionsShow still see the scene's FSHOWN bit as it was before this visit.
                setRuntimeFlag(currentScene.id, FSHOWN);

                sceneInterface.Play();
                PlayAutoplayMedia();
                AnimateLoadingIndicator.ShowLoading(false);
                InformObjectsSceneReady();
                // Drop zones are collected after objects hear that the scene is ready, and
                // dragging is then switched off, so drop zones receive draggingDisable(true) until
                // a drag starts.
                initDDItems();
                onSwitchDraggingState(false);
            };

            sceneStartTime = DateTime.Now;
            setStartingCameraAngle();

            //  Let the previous scene's sphere fade out before the new scene takes over
            if (sceneInterface != null)
            {
                sceneInterface.FadeOutAndDestroySphere(() => setReady());
                return;
            }
            setReady();
        }

        /// <summary>
        /// Walks currentObjects in insertion order and calls PlayAutoPlayMedia on each entry cast
        /// to ImagePlane.
        /// </summary>
        private static void PlayAutoplayMedia()
        {
            foreach (string key in currentObjects.Keys)
            {
                var img = currentObjects[key] as ImagePlane;
                img.PlayAutoPlayMedia();
            }
        }

        private static void InformObjectsSceneReady()
        {
            foreach (string key in currentObjects.Keys)
            {
                var img = currentObjects[key] as ImagePlane;
                img.SceneReady();
            }
        }

        /// <summary>
        /// When the scene finishes, the timers not yet reached fire first, then the scene's done
        /// actions. The list is copied and cleared before firing, so those timers cannot fire again
        /// from a later time update.
        /// </summary>
        private static void OnSceneDone()
        {
            var timers = new List<TimedEventData>(currentTimers);
            currentTimers.Clear();
            foreach (var timer in timers)
            {
                fireActions(timer.actions);
            }

            fireActions(currentScene.actionsDone);
        }

        /// <summary>
        /// Receives the scene's playback time in seconds. Due events leave currentTimers before any
        /// of them fires. For example, with events at 500 ms and 2000 ms and seconds = 1.2, the
        /// first fires and the second waits until an update reaches 2.0. Afterwards every object's
        /// motion path is moved to the same time.
        /// </summary>
        private static void OnSceneTimeUpdated(double seconds)
        {
            var triggered = new List<TimedEventData>();
            var rest = new List<TimedEventData>();

            //  Get a list of all events that have come due, and a list of those
            //  still waiting to begin
            foreach (var scenehroEvent in new List<TimedEventData>(currentTimers))
            {
                //  Events are in milliseconds, so we divide by 1000
                //  to normalize time to seconds
                if (scenehroEvent.time / 1000.0f <= seconds)
                {
                    triggered.Add(scenehroEvent);
                }
                else
                {
                    rest.Add(scenehroEvent);
                }
            }
            //  Reset the list of remaining events that have yet to be scheduled
            currentTimers = rest;

            //  Fire actions for events that need to be triggered at this time
            foreach (var scenehroEvent in triggered)
            {
                fireActions(scenehroEvent.actions);
            }
            foreach (var key in currentObjects.Keys)
            {
                var img = currentObjects[key] as ImagePlane;
                img.updateMotionPath((float)seconds);
            }
        }

        //  Get a reference to the SceneData object for the current scene
        public static SceneData GetCurrentScene()
        {
            return currentScene;
        }

        //  Get a list of all the objects in the current scene, flatting the objects
        //  to be one-dimensional.  Think of it like recursively "climbing down" the
        //  JSON nested objects and then taking all objects you find and stuffing them
        //  into one single-dimensional list
        public static List<ObjectData> GetCurrentSceneObjectFlatList()
        {
            return GetCurrentScene().getSceneObjectsFlatList();
        }

        //  Given the ID of an object, return the ObjectData object
        public static ObjectData GetObjectById(string id)
        {
            // The table is indexed directly, so an unknown id throws KeyNotFoundException; inside
            // fireAction and conditionPass this is caught and logged.
            return scenarioData.objectLookupTable[id];
        }

        //  Given the ID of a scene, return the SceneData object
        public static SceneData GetSceneById(string id)
        {
            return scenarioData.sceneLookupTable[id];
        }

        //  Given the ID of a variable, return the VariableData object
        public static VariableData GetVariableById(string id)
        {
            // Returns the first runtime variable whose id compares equal, or null when none does;
            // the score variable has id "0".
            return runTimeVars.Where(variable => variable.id.CompareTo(id) == 0).FirstOrDefault();
        }

        //  Main function that begins a chain reaction leading to actions being
        //  fired in {Scene}
        public static void fireActions(ActionData[] actions, string thisObjId = null)
        {
            // Actions run in array order, each gated by its own conditions, so effects of an
            // earlier action, such as a changed variable, are seen by later conditions. thisObjId
            // resolves "this" targets and DROPPED conditions. A null array, or an exception that
            // escapes, is logged and stops the remaining actions.
            try
            {
                //  For each action, determine if the conditions are met
                //  and if they are, call the function fireAction() to fire
                //  the action
                foreach (ActionData action in actions)
                {
                    if (conditionsPass(action, thisObjId))
                    {
                        fireAction(action, thisObjId);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }


        //  This function is *the core* of the logic of the game authoring system
        //  It processes the ConditionData and return true or false allowing
        //  execution of a given action.
        private static bool conditionPass(ConditionData cond, string thisObj)
        {
            try
            {
                // A null target becomes empty, and placeholders are then replaced, so a target
                // like "%SCORE%" is compared as the current score text.
                var target = cond.target == null ? "" : cond.target;
                target = GetVariableValue(target);
                //  Runtime conditions check the object's flags in mapRuntime, e.g.
                //
                //      VISITED
                //          (mapRuntime[objectid] & FSHOWN) != 0
                //      NVISITED
                //          (mapRuntime[objectid] & FSHOWN) == 0
                //
                //  The comparison operators GT, GTE, LT, LTE, EQUAL, NEQUAL compare a
                //  variable (or the score for object id "0") against the target
                if (cond.condition == Condition.VISITED || cond.condition == Condition.SHOWN)
                {
                    //  Get state of object and return false if not VISITED
                    if ((mapRuntime[cond.objectid] & FSHOWN) == 0)
                    {
                        return false;
                    }
                }

                // Like every flag check here, mapRuntime is indexed directly, so an id with no
                // entry throws KeyNotFoundException and the catch below fails the condition, in
                // both the positive and the negated form.
                if (cond.condition == Condition.NVISITED || cond.condition == Condition.NSHOWN)
                {
                    //  Get state of object and return false if VISITED
                    if ((mapRuntime[cond.objectid] & FSHOWN) != 0)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.SELECTED)
                {
                    //  Get state of object and return false if not SELECTED
                    if ((mapRuntime[cond.objectid] & FCLICKED) == 0)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.NSELECTED)
                {
                    //  Get state of object and return false if SELECTED
                    if ((mapRuntime[cond.objectid] & FCLICKED) != 0)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.CORRECT)
                {
                    //  Get state of object and return false if not CORRECT
                    if ((mapRuntime[cond.objectid] & FCORRECT) == 0)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.NCORRECT)
                {
                    //  Get state of object and return false if CORRECT
                    if ((mapRuntime[cond.objectid] & FCORRECT) != 0)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.ANSWERED)
                {
                    //  Get state of object and return false if not ANSWERED
                    if ((mapRuntime[cond.objectid] & FANSWERED) == 0)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.NANSWERED)
                {
                    //  Get state of object and return false if ANSWERED
                    if ((mapRuntime[cond.objectid] & FANSWERED) != 0)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.PLAYED)
                {
                    //  Get state of object and return false if not PLAYED
                    if ((mapRuntime[cond.objectid] & FPLAYED) == 0)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.NPLAYED)
                {
                    //  Get state of object and return false if PLAYED
                    if ((mapRuntime[cond.objectid] & FPLAYED) != 0)
                    {
                        return false;
                    }
                }

                // DROPPED passes when the calling object thisObj sits on drop zone objectid.
                // CONTAINSOBJ instead names the drag item in objectid2, so it works without a
                // calling object.
                if (cond.condition == Condition.DROPPED)
                {
                    // thisObj is situated on objectid, thisObj id is next to objectid id
                    if (!dropZoneContainsDragItem(thisObj, cond.objectid))
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.NOTDROPPED)
                {
                    // thisObj is not on objectid, thisObj id is next to objectid id
                    if (dropZoneContainsDragItem(thisObj, cond.objectid))
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.CONTAINSOBJ)
                {
                    if (!dropZoneContainsDragItem(cond.objectid2, cond.objectid))
                    {
                        return false;
                    }
                }

                // PASS and NPASS ignore objectid and depend only on isPassed.
                if (cond.condition == Condition.PASS)
                {
                    //  Get pass state of object and return false is not passed
                    if (isPassed() == false)
                    {
                        return false;
                    }
                }

                if (cond.condition == Condition.NPASS)
                {
                    //  Get pass state of object and return false is passed
                    if (isPassed() == true)
                    {
                        return false;
                    }
                }

                //special case for score
                if (cond.condition == Condition.GT)
                {
                    // GT
                    if (cond.objectid == "0")
                    {
                        // Score conditions compare calcScore with the target parsed as an int, so
                        // a target like "70.5" throws FormatException and the condition fails. For
                        // example, score 80 against target "75" passes GT.
                        if (calcScore() <= Int32.Parse(target))
                            return false;
                    }
                    else
                    {
                        // Variable comparisons need both sides to be numeric and compare them as
                        // floats; if either side is not numeric the condition fails rather than
                        // comparing text. A missing variable gives null, and the exception that
                        // follows also fails it.
                        var variable = GetVariableById(cond.objectid);
                        if (variable.IsNumericValue() && VariableData.IsNumericValue(target))
                        {
                            if (float.Parse(variable.value) <= float.Parse(target))
                            {
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                }
                // GTE begins its own if/else-if chain apart from GT, so a GT condition passes
                // through this chain untouched and reaches the final return true.
                if (cond.condition == Condition.GTE)
                {
                    if (cond.objectid == "0")
                    {
                        if (calcScore() < Int32.Parse(target))
                            return false;
                    }
                    else
                    {
                        var variable = GetVariableById(cond.objectid);
                        if (variable.IsNumericValue() && VariableData.IsNumericValue(target))
                        {
                            if (float.Parse(variable.value) < float.Parse(target))
                            {
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                }
                else if (cond.condition == Condition.LT)
                {
                    if (cond.objectid == "0")
                    {
                        if (calcScore() >= Int32.Parse(target))
                            return false;
                    }
                    else
                    {
                        var variable = GetVariableById(cond.objectid);
                        if (variable.IsNumericValue() && VariableData.IsNumericValue(target))
                        {
                            if (float.Parse(variable.value) >= float.Parse(target))
                            {
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                }
                else if (cond.condition == Condition.LTE)
                {
                    if (cond.objectid == "0")
                    {
                        if (calcScore() > Int32.Parse(target))
                            return false;
                    }
                    else
                    {
                        var variable = GetVariableById(cond.objectid);
                        if (variable.IsNumericValue() && VariableData.IsNumericValue(target))
                        {
                            if (float.Parse(variable.value) > float.Parse(target))
                            {
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                }
                else if (cond.condition == Condition.EQUAL)
                {
                    // EQUAL and NEQUAL on variables compare the raw strings exactly and
                    // case-sensitively, with null treated as empty. So "5" and "5.0" differ here,
                    // although GT and LT would treat them as the same number.
                    if (cond.objectid == "0")
                    {
                        if (calcScore() != Int32.Parse(target))
                            return false;
                    }
                    else
                    {
                        var variable = GetVariableById(cond.objectid);
                        var val = variable.value == null ? "" : variable.value;
                        if (val != target)
                        {
                            return false;
                        }
                    }
                }
                else if (cond.condition == Condition.NEQUAL)
                {
                    if (cond.objectid == "0")
                    {
                        if (calcScore() == Int32.Parse(target))
                            return false;
                    }
                    else
                    {
                        var variable = GetVariableById(cond.objectid);
                        var val = variable.value == null ? "" : variable.value;
                        if (val == target)
                        {
                            return false;
                        }
                    }
                }
                else if (cond.condition == Condition.CONTAINS)
                {
                    //  https://msdn.microsoft.com/en-us/library/ms228595.aspx
                    if (Regex.Matches(GetVariableById(cond.objectid).value,
                                  Regex.Escape(target), RegexOptions.IgnoreCase).Count == 0)
                    {
                        return false;
                    }
                }
                else if (cond.condition == Condition.NOTCONTAINS)
                {
                    // CONTAINS and NOTCONTAINS escape the target so it matches literally, ignoring
                    // case: a value of "Hello World" contains "world".
                    if (Regex.Matches(GetVariableById(cond.objectid).value,
                                 Regex.Escape(target), RegexOptions.IgnoreCase).Count > 0)
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while evaluating, such as a missing flag entry, an unknown
                // variable or an unparsable number, is logged and counts as a failed condition.
                Debug.LogWarning(e);
                return false;
            }

            //  Very important!
            //      Must have return true statement here, otherwise any
            //      action not directly referenced following the above
            //      conditional logic will be ignored
            return true;
        }

        /// <summary>
        /// Both caches are keyed by file path and emptied on every scene load. Dictionary.Add
        /// throws on a duplicate path, so a path should be checked with the matching hit method
        /// before adding or reading.
        /// </summary>
        internal static void addToModelCache(string filePath, GameObject gameObject)
        {
            modelCache.Add(filePath, gameObject);
        }
        internal static GameObject getModelCacheModel(string filePath
            )
        {
            return modelCache[filePath];
        }

        internal static bool modelCacheHit(string filePath)
        {
            return modelCache.ContainsKey(filePath);
        }


        /// <summary>
        /// Same rules as the model cache: keyed by path, Add throws on duplicates, and reading a
        /// missing path throws.
        /// </summary>
        internal static void addToTextureCache(string filePath, Texture2D tex)
        {
            textureCache.Add(filePath, tex);
        }
        internal static Texture2D getTextureCacheTexture(string filePath
            )
        {
            return textureCache[filePath];
        }

        internal static bool textureCacheHit(string filePath)
        {
            return textureCache.ContainsKey(filePath);
        }

        /// <summary>
        /// True only when ddState places this drag item on exactly this drop zone; an unplaced item
        /// gives false.
        /// </summary>
        public static bool dropZoneContainsDragItem(string dragItem, string dropZone)
        {
            return ddState.ContainsKey(dragItem) && (ddState[dragItem] == dropZone);

        }

        public static bool isDragItemOnAnyDropZone(string dragItemId)
        {

            return ddState.ContainsKey(dragItemId);

        }

        /// <summary>
        /// Returns null for an item that is not placed; otherwise it returns the zone's current
        /// object, and the lookup throws if that zone id is not in currentObjects.
        /// </summary>
        public static ImagePlane getDropZoneForDragItem(string dragItemId)
        {
            if (!ddState.ContainsKey(dragItemId)) return null;
            return currentObjects[ddState[dragItemId]] as ImagePlane;
        }

        /// <summary>
        /// With no conditions the action runs. In AND mode the first failing condition returns
        /// false; in OR mode the first passing one returns true; otherwise the last result decides.
        /// For example, OR over [false, true] returns true at the second, and OR over [false,
        /// false] returns false.
        /// </summary>
        private static bool conditionsPass(ActionData action, string thisObj)
        {
            var fOr = true;

            if (action.conditions != null)
            {
                foreach (var cond in action.conditions)
                {
                    fOr = conditionPass(cond, thisObj);
                    if (action.bOr && fOr) return true;//we are brutally testing for and or so that the && (or) does not override
                    if ((!action.bOr) && (!fOr)) return false;
                }
            }
            return fOr;
        }

        /// <summary>
        /// After a 1f fade it opens the ScenarioScene for the loaded id, or the ScenariosScene list
        /// when no id was given.
        /// </summary>
        public static void exitFunc()
        {
            var fadeTransition = GameObject.FindGameObjectWithTag("FadeTransition");
            var fadeTransitionComponent = fadeTransition.GetComponent<SceneFadeTransition>();
            fadeTransitionComponent.fadeOut(delegate
            {
                if (ScenarioID != null)
                {
                    Services.Scenes.Load("ScenarioScene", "id", ScenarioID);
                }
                else
                {
                    SceneManager.LoadScene("ScenariosScene");
                }
            }, 1f);
        }

        //  This function is where the game logic happens.  The "action" parameter
        //  contains all the action data and then we (poorly named it).  It "doesAction"
        //  which means we mutate the player's world to the state defined by the action.
        //  I.e. Load a new scene, show an object(s), play media, exit the program, etc.
        public static void fireAction(ActionData action, string thisObjId)
        {
            try
            {
                var targId = "";
                // "this" resolves to the object that fired the actions, so one action list can
                // serve several objects.
                if (action.target == "this")
                {
                    targId = thisObjId;
                }
                else
                {
                    targId = action.target;
                }
                Debug.Log("fireAction ~~~~~~~~~~~ " + targId);
                if (action.action == Action.LINK)
                {
                    //  Load the next scene in the scenario
                    if (targId != null) { LoadScene(targId); }
                }
                else if (action.action == Action.SHOW || action.action == Action.HIDE)
                {
                    //  Check action type, if show = true, else show = false
                    showAction(targId, action.action == Action.SHOW);

                    //  If object times out, then reverse the show/hide action
                    if (action.timeout != -1)
                    {
                        // The reversal shows the opposite state after the timeout, which is given
                        // in milliseconds: a SHOW with timeout 3000 hides the same target 3000 ms
                        // later. A value of -1 means no reversal.
                        setTimeout(action.timeout,
                            delegate
                            {
                                showAction(targId, action.action != Action.SHOW);
                            });
                    }
                }
                else if (action.action == Action.PLAYMEDIA)
                {
                    playMediaAction(targId);
                }
                else if (action.action == Action.STOPMEDIA)
                {
                    stopMediaAction(targId);
                }
                else if (action.action == Action.PAUSEMEDIA)
                {
                    pauseMediaAction(targId);
                }
                else if (action.action == Action.SETTIME)
                {
                    int time = 0;
                    // The value may hold placeholders; when the result is not an integer, TryParse
                    // leaves time at 0.
                    int.TryParse(GetVariableValue(action.value), out time);
                    setTimeAction(targId, time);
                }
                else if (action.action == Action.STOPANIMATE)
                {
                    AnimationData stopAnimation = new AnimationData { animType = AnimationData.AnimType.STOP };
                    (currentObjects[targId] as ImagePlane).animateHierarchy(stopAnimation);
                }
                else if (action.action == Action.ANIMATE)
                {
                    (currentObjects[targId] as ImagePlane).animateHierarchy(action.animation);
                }
                else if (action.action == Action.PLAY || action.action == Action.PAUSE)
                {
                    // PLAY and PAUSE act on the whole scene's playback, not on a single object.
                    sceneInterface.Play(action.action == Action.PLAY);
                }
                else if (action.action == Action.JUMP)
                {
                    // For JUMP the target holds the time in seconds; timers are rebuilt from it,
                    // so events before that time are skipped and later ones fire as playback
                    // reaches them.
                    sceneInterface.Jump(float.Parse(targId));
                    initSceneTimerEvents(startTime: double.Parse(targId));//if you recover from a jump you don't get to do the first timer
                }
                else if (action.action == Action.PAN)
                {
                    look(targId);
                }
                else if (action.action == Action.ADDSCORE)
                {
                    // After any score action, calcScore returns manualScore. For example, SETSCORE
                    // "10" followed by ADDSCORE "5" gives 15. The target must be an integer, or
                    // Int32.Parse throws and the action is logged and skipped.
                    bManualScore = true;
                    manualScore += Int32.Parse(targId);
                    if (onScoreChangeHandlers != null)
                    {
                        onScoreChangeHandlers();
                    }
                }
                else if (action.action == Action.SETSCORE)
                {
                    bManualScore = true;
                    manualScore = Int32.Parse(targId);
                    if (onScoreChangeHandlers != null)
                    {
                        onScoreChangeHandlers();
                    }
                }
                else if (action.action == Action.EXIT)
                {
                    // EXIT passes exitFunc, so leaving waits for the LRS reply to the completion
                    // statement, or happens at once when xAPI is off or completion was already
                    // sent.
                    sendComplete(exitFunc);
                }
                else if (action.action == Action.COMPLETE)
                {
                    sendComplete();
                }
                else if (action.action == Action.ENABLE || action.action == Action.DISABLE)
                {
                    userDisable(targId, action.action == Action.DISABLE);
                }
                else if (action.action == Action.RESETOBJ)
                {
                    resetObj(targId);
                }
                else if (action.action == Action.MODIFYVARIABLE)
                {
                    // The operand is substituted first, so one variable can be changed by another
                    // variable's value, for example adding "%Timer7%".
                    var variable = GetVariableById(targId);
                    var newValue = GetVariableValue(action.value);
                    if (variable != null)
                    {
                        if (action.modVariable == ModVariable.ADD)
                        {
                            variable.AddValue(newValue);
                        }
                        else if (action.modVariable == ModVariable.SET)
                        {
                            variable.SetValue(newValue);
                        }
                        else if (action.modVariable == ModVariable.SUBTRACT)
                        {
                            variable.SubtractValue(newValue);
                        }
                        else if (action.modVariable == ModVariable.MULTIPLY)
                        {
                            variable.MultiplyValue(newValue);
                        }
                        else if (action.modVariable == ModVariable.DIVIDE)
                        {
                            variable.DivideValue(newValue);
                        }
                        else if (action.modVariable == ModVariable.ROUND)
                        {
                            variable.RoundValue();
                        }

                        //  Check if timer id and update if necessary
                        foreach (var obj in GetCurrentSceneObjectFlatList())
                        {
                            // Objects in the current scene bound to this variable through varid,
                            // such as timers, have their time set to the new value; a non-integer
                            // value sets 0.
                            if (obj.varid == variable.id)
                            {
                                int value = 0;
                                int.TryParse(variable.value, out value);
                                setTimeAction(obj.id, value);
                            }
                        }
                    }

                    // Listeners are notified even when no variable matched targId.
                    if (onScoreChangeHandlers != null)
                    {
                        onScoreChangeHandlers();
                    }
                }
                else if (action.action == Action.RESET)
                {
                    // SCENE mode zeroes the flags of the target scene, unless it is the one
                    // playing, and of all its objects.
                    if (action.modVariable == ModVariable.SCENE)
                    {
                        if (GetCurrentScene().id != action.target) //  Don't wipe current scene since we still want to play it!
                        {
                            resetRuntimeFlag(action.target);
                        }
                        foreach (var id in GetSceneById(action.target).getSceneObjectsFlatList().Select(obj => obj.id))
                        {
                            resetRuntimeFlag(id);
                        }
                    }
                    else if (action.modVariable == ModVariable.ALL)
                    {
                        // ALL mode zeroes every scene and object flag, then marks the current
                        // scene shown again because it keeps playing. It clears answers and
                        // rebuilds runTimeVars from the scenario data.
                        foreach (var sc in scenarioData.scenes.Select(sc => sc))
                        {
                            resetRuntimeFlag(sc.id);
                            foreach (var id in sc.getSceneObjectsFlatList().Select(obj => obj.id))
                            {
                                resetRuntimeFlag(id);
                            }
                        }
                        SceneData currentScene = GetCurrentScene();
                        setRuntimeFlag(currentScene.id, FSHOWN);
                        questionAnswers.Clear();

                        {
                            var variable = runTimeVars.Where(rtVar => rtVar.id == "0").FirstOrDefault();
                            if (variable != null)
                            {
                                variable.SetValue(null);
                            }
                        }
                        LoadRuntimeVariables();

                        if (onScoreChangeHandlers != null)
                        {
                            onScoreChangeHandlers();
                        }
                    }

                    // For every RESET, whatever its modVariable, each object now in the scene is
                    // reset and returned to its authored visibility.
                    foreach (string id in currentObjects.Keys)
                    {
                        resetObj(id);
                    }
                }
                else
                {
                    Debug.LogWarning("Did you forget to implement an action??");
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// The object's own reset runs first, then the object is shown or hidden according to its
        /// data's visible setting.
        /// </summary>
        private static void resetObj(string targId)
        {
            ImagePlane imagePlane = null;
            if (currentObjects.Contains(targId))
            {
                imagePlane = currentObjects[targId] as ImagePlane;
            }
            imagePlane.reset();
            showAction(targId, imagePlane.getObjData().getVisible());
        }

        /// <summary>
        /// Ids that are not among the current objects are ignored.
        /// </summary>
        private static void userDisable(string targId, bool disable)
        {
            if (currentObjects.Contains(targId))
            {
                var imagePlane = currentObjects[targId] as ImagePlane;
                imagePlane.userDisable(disable);
            }
        }
        /// <summary>
        /// Applies to the target and, through forEachObject, to all its nested objects; each of
        /// them is looked up in currentObjects as an ImagePlane.
        /// </summary>
        private static void showAction(string targId, bool show)
        {
            forEachObject(GetObjectById(targId), o =>
            {
                (currentObjects[o.id] as ImagePlane).Show(show);
            });
        }

        /// <summary>
        /// Media actions also walk the whole subtree but act only on objects that implement IMedia,
        /// skipping the rest.
        /// </summary>
        private static void playMediaAction(string targId)
        {
            forEachObject(GetObjectById(targId), o =>
            {
                var imgPlane = (currentObjects[o.id] as IMedia);
                if (imgPlane != null)
                {
                    imgPlane.Play();
                }
            });
        }

        private static void stopMediaAction(string targId)
        {
            forEachObject(GetObjectById(targId), o =>
            {
                var imgPlane = (currentObjects[o.id] as IMedia);
                if (imgPlane != null)
                {
                    imgPlane.Stop();
                }
            });
        }

        private static void pauseMediaAction(string targId)
        {
            forEachObject(GetObjectById(targId), o =>
            {
                var imgPlane = (currentObjects[o.id] as IMedia);
                if (imgPlane != null)
                {
                    imgPlane.Pause();
                }
            });
        }

        /// <summary>
        /// Used both by SETTIME and by MODIFYVARIABLE for objects bound to a changed variable; only
        /// IMedia objects in the subtree are affected.
        /// </summary>
        private static void setTimeAction(string targId, int value)
        {
            forEachObject(GetObjectById(targId), o =>
            {
                var imgPlane = (currentObjects[o.id] as IMedia);
                if (imgPlane != null)
                {
                    imgPlane.SetTime(value);
                }
            });
        }

        /// <summary>
        /// Visits depth-first with the parent before its children: for A containing B, which
        /// contains C, p sees A, then B, then C.
        /// </summary>
        private static void forEachObject(ObjectData root, Action<ObjectData> p)
        {
            p(root);
            if (root.objects != null)
            {
                foreach (var subObj in root.objects)
                {
                    forEachObject(subObj, p);
                }
            }
        }

        /// <summary>
        /// Only the first call sends anything; later calls only run cbFunc. The current scene's
        /// visit is reported before the finish statement.
        /// </summary>
        public static void sendComplete(System.Action cbFunc = null)
        {
            if (bCompleteSent)
            {
                if (cbFunc != null)
                {
                    cbFunc();
                }
                return;
            }

            //Send xAPI exits statement
            if (sceneStartTime != null && currentScene != null)
            {
                send("experienced", currentScene.name, duration: DateTime.Now - sceneStartTime, objectURI: null);
            }
            // sendFinish runs while bXAPI is still true, so the completion statement goes out
            // before xAPI is switched off below.
            sendFinish(cbFunc);

            if (bXAPI)
            {
                // With bXAPI false, send, sendQuest and sendFinish post nothing more for the rest
                // of this load.
                bXAPI = false;
                sceneStartTime = null;
            }
            bCompleteSent = true;
        }

        #region Fade In-Out movement

        /// <summary>
        /// Checks once per frame until the condition holds, then runs cb in that same frame.
        /// </summary>
        static IEnumerator WaitForObjectsHidden(Func<bool> allObjectsHidden, System.Action cb)
        {
            while (!allObjectsHidden())
            {
                yield return null;
            }
            cb();
        }

        /// <summary>
        /// Counts the objects up front and increments a shared counter from each hide callback; cb
        /// runs once both counts match. With no objects the check is 0 == 0, so no frame is waited.
        /// If an object never calls back, cb never runs.
        /// </summary>
        public static void fadeOut(System.Action cb)
        {
            int objectsInScene = currentObjects.Count;
            int objectsHidden = 0;
            foreach (string key in currentObjects.Keys)
            {
                var img = currentObjects[key] as ImagePlane;
                img.Show(false, () => objectsHidden++);
            }

            AsyncUtil.StartMyCoroutine(WaitForObjectsHidden(() => (objectsInScene == objectsHidden), cb));
        }
        /// <summary>
        /// Does nothing when no object tagged FadeTransition exists.
        /// </summary>
        public static void fadeIn()
        {
            if (GameObject.FindGameObjectWithTag("FadeTransition"))
                GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeIn();
        }
        #endregion
        #region Animations

        //  Normalize angle value to be greater than -180 to less than or equal to 180
        //  Given JS angle is within that range, this implements same algorithm and can
        //  try to handle any angular value given
        private static float normalizeAngle(float angle)
        {
            // For example, 540 becomes 180, -180 becomes 180 and 190 becomes -170.
            float angleNormalized = angle;
            while (angleNormalized <= -180)
            {
                angleNormalized += 360;
            }
            while (angleNormalized > 180)
            {
                angleNormalized -= 360;
            }
            return angleNormalized;
        }

        //  Rotate JS reference point to the selected point
        public static void look(String id)
        {
            // Turns toward the yaw of the object's parent transform, not of the object itself.
            var obj = currentObjects[id] as ImagePlane;
            look(obj.gameObject.transform.parent.eulerAngles.y);
        }

        //  Recenter the camera on the current scene's default yaw
        public static void setStartingCameraAngle()
        {
            // The new scene's default_yaw is set before Center is called, so centering uses that
            // value.
            var cameraRecenter = GameObject.Find("CameraRecenter").GetComponent<CameraRecenter>();
            cameraRecenter.default_yaw = currentScene.default_yaw;
            cameraRecenter.Center();
        }

        //  Rotate JS reference point to the selected angle
        public static void look(float yaw)
        {
            yaw = normalizeAngle(yaw);
            float cameraYaw = normalizeAngle(GameObject.FindGameObjectWithTag("MainCamera").transform.localEulerAngles.y);
            float cameraBaseYaw = normalizeAngle(GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles.y);
            // The view's yaw is the camera base's yaw plus the camera's local yaw, normalized
            // again because the sum can leave the range.
            float currentYaw = normalizeAngle(cameraBaseYaw + cameraYaw);
            float delta = yaw - currentYaw;

            //  If delta has a magnitude greater than 180 it means that passing 0 is the shortest way to
            //  rotate to the angle.  We calc the delta has the remaining difference so we take the shortest
            //  path
            if (Math.Abs(delta) > 180)
            {
                // For example, target 170 with current -170 gives a delta of 340, which becomes
                // 20; the current yaw is negative, so the delta is -20, and -170 - 20 wraps to
                // 170. A target of -170 from 170 gives +20.
                delta = (360 - Math.Abs(delta));
                if (currentYaw < 0)
                {
                    delta = -Math.Abs(delta);
                }
                else
                {
                    delta = Math.Abs(delta);
                }
            }
            Vector3 euler = GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles;
            // Only the base's yaw changes: pan receives the base's current rotation with delta
            // added to y and x and z kept.
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraPanner>().pan(new Vector3(euler.x, euler.y + delta, euler.z));
        }
        #endregion

        public static void setTimeout(int ms, System.Action callback)
        {
            AsyncUtil.setTimeout(ms, callback);
        }
 
        public static void AsyncSaveStatement(RemoteLRS lrs, Statement stmt, Action<TinCan.LRSResponses.StatementLRSResponse> callback)
        {
            AsyncUtil.AsyncSaveStatement(lrs, stmt, callback);
        }

        /// <summary>
        /// Records the answer, notifies score listeners, then sets ANSWERED and sets or clears
        /// CORRECT, so a wrong answer after a correct one removes the CORRECT bit.
        /// questionStartTimes must hold the id, or the duration lookup throws out of this method
        /// after the flags are set.
        /// </summary>
        internal static void setQuestionAnswered(string id, int choice, bool correct)
        {
            //  Record singleton runtime state for time, score
            try
            {
                // Assigning through the indexer adds or overwrites, so each question counts once
                // in calcScore however often it is answered.
                questionAnswers[id] = correct;
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogWarning(e);
            }

            if (onScoreChangeHandlers != null)
            {
                onScoreChangeHandlers();
            }

            //  Record runtime state ANSWERED, CORRECT
            setRuntimeFlag(id, FANSWERED);
            if (correct)
            {
                setRuntimeFlag(id, FCORRECT);
            }
            else
            {
                removeRuntimeFlag(id, FCORRECT);
            }

            //  Fire off interactive video XAPI events
            var duration = DateTime.Now - questionStartTimes[id];
            var quest = GetObjectById(id);
            // choice is the index into the question's choices that sendQuest reports as the
            // response.
            sendQuest(quest, quest.name, currentScene.name, choice, duration: duration);
        }

        /// <summary>
        /// Replaces each runtime variable's placeholder, matched literally and ignoring case, with
        /// its value; SCORE gets calcScore at the moment of the call. For example, with Timer7 at
        /// "45", "Left: %timer7%s" becomes "Left: 45s". Null input returns null, and unknown
        /// placeholders stay as they are.
        /// </summary>
        public static string GetVariableValue(string txt)
        {
            Debug.Log("GetVariableValue(" + txt + ")");
            string variableValue = txt;
            if (variableValue != null)
            {
                foreach (var variable in runTimeVars)
                {
                    Debug.Log(variable.substitutionName);
                    //  If score, we're doing some voodoo because this is
                    //  a runtime variable
                    if (variable.id.Equals("0"))
                    {
                        variableValue = Regex.Replace(variableValue, Regex.Escape(variable.substitutionName),
                            calcScore().ToString(), RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        variableValue = Regex.Replace(variableValue, Regex.Escape(variable.substitutionName),
                            (variable.value == null ? "" : variable.value), RegexOptions.IgnoreCase);
                    }
                }
            }

            return variableValue;
        }

        /// <summary>
        /// True when any variable's placeholder appears in the text, ignoring case; null text gives
        /// false.
        /// </summary>
        public static bool TextContainsVariable(string txt)
        {
            if (txt != null)
            {
                foreach (var variable in runTimeVars)
                {
                    Debug.Log(variable.substitutionName);
                    if (Regex.Matches(txt, Regex.Escape(variable.substitutionName), RegexOptions.IgnoreCase).Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        //  Return a (int) in the percent score range (e.g. 0 - 100)
        //  based on question id's (keys in questionAnswers) and
        //  whether or not the question was answered correctly (values in questionAnswers)
        public static int calcScore()
        {
            // The manual score wins once any score action has run, and also while no questions are
            // counted (0 after Load). Otherwise the result is the percentage of correct answers
            // over questionCount, rounded down: 2 correct of 3 gives 200 / 3 = 66.
            if (bManualScore || questionCount <= 0)
                return manualScore;

            var iScore = 0;
            foreach (var item in questionAnswers)
            {
                if (item.Value == true)
                    ++iScore;
            }

            return (iScore * 100) / (questionCount);
        }

        //  Check score against passingGrade and return true if passing
        //  A scenario that is not scored, or has no answered questions, is never passed.
        public static bool isPassed()
        {
            // For example, a scored scenario with passinggrade 70 and one answer, scoring 75,
            // passes; the same score with isscored false does not.
            var bScored = scenarioData.isscored;
            var passingGrade = scenarioData.passinggrade;
            var score = calcScore();

            if (bScored && (questionAnswers.Count > 0) && (score >= passingGrade))
                return true;

            return false;
        }

        //  Record singleton runtime state
        public static void setRuntimeFlag(string id, int flag)
        {
            // |= reads the entry first, so for an id missing from mapRuntime only a warning is
            // logged; flags build up only on ids that already have an entry.
            try
            {
                mapRuntime[id] |= flag;
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogWarning(e);
            }
        }

        public static void removeRuntimeFlag(string id, int flag)
        {
            try
            {
                // &= ~flag clears just that bit: 9 with FANSWERED removed leaves 1. An id with no
                // entry only logs a warning.
                mapRuntime[id] &= ~flag;
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogWarning(e);
            }
        }

        //  Reset singleton runtime state
        public static void resetRuntimeFlag(string id)
        {
            // Plain assignment adds the id when it is absent, so unlike setRuntimeFlag this always
            // leaves an entry set to 0.
            try
            {
                mapRuntime[id] = 0;
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogWarning(e);
            }
        }

        public static void setQuestionStartTime(string id)
        {
            try
            {

                // Overwrites any earlier start, so the duration reported on answering runs from
                // the latest call.
                questionStartTimes[id] = DateTime.Now;
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogWarning(e);
            }
        }


        //  Init xAPI
        public static void xAPIInit()
        {
            // bXAPI stays false unless endpoint, user and password are all present and the
            // scenario is not run by its owner. In that case an LRS client and an actor identified
            // by the signed-in user's email are created.
            bXAPI = false;

            if ((scenarioData.xapiendpoint != null) &&
                (scenarioData.lrsUser != null) &&
                (scenarioData.lrsPassword != null) &&
                !runByOwner) 
            {
                xAPILrs = new RemoteLRS(scenarioData.xapiendpoint,
                                                       scenarioData.lrsUser,
                                                       scenarioData.lrsPassword);

                var userEmail = Services.UserControl.control.user.email.Trim();
                var agentName = $"{userEmail}";

                //  Main actor of all xAPI statements
                xAPIActor = new Agent { mbox = $"mailto:{agentName}", name = $"{agentName}" };
            }
            else
            {
                return;
            }

            bXAPI = true;
        }       

        /// <summary>
        /// Posts nothing when xAPI is off. The verb name becomes the display text and, unless
        /// verbURI is given, the last segment of the standard verb URI. Failures while building or
        /// sending are logged and not rethrown.
        /// </summary>
        public static void send(string verb, string theobject, TimeSpan? duration = null, string verbURI = null, string objectURI = null)
        {
            try
            {
                if (bXAPI)
                {
                    if (verbURI == null) verbURI = "http://adlnet.gov/expapi/verbs/" + verb;
                    if ((objectURI == null) && (theobject != scenarioData.xAPIActID))
                    {
                        objectURI = scenarioData.xAPIActID;
                        // A slash is added only when missing, and the name is escaped, so base "B"
                        // and object "Scene 1" give "B/Scene%201".
                        if (objectURI.Last() != '/') objectURI = objectURI + "/";
                        objectURI = objectURI + System.Uri.EscapeDataString(theobject);
                    }

                    var statement = new TinCan.Statement();
                    statement.actor = xAPIActor;

                    statement.verb = new TinCan.Verb();
                    statement.verb.id = new Uri(verbURI);
                    statement.verb.display = new TinCan.LanguageMap();
                    statement.verb.display.Add("en-US", verb);

                    if (duration != null)
                    {
                        statement.result = new Result();
                        statement.result.duration = duration;
                    }

                    var theTarget = new TinCan.Activity();
                    var theTargetDef = new TinCan.ActivityDefinition();
                    theTarget.definition = theTargetDef;


                    statement.target = theTarget;

                    //  Scenario
                    if (theobject == scenarioData.xAPIActID)
                    {
                        // When theobject is the scenario's own id, the statement targets the
                        // scenario with its name, description, an assessment or simulation type
                        // chosen by isscored, and the device name and publish date in its context.
                        theTarget.id = scenarioData.xAPIActID;
                        theTarget.definition = theTargetDef;
                        theTargetDef.name = new TinCan.LanguageMap();
                        theTargetDef.name.Add("en-US", scenarioData.name);

                        theTargetDef.description = new TinCan.LanguageMap();
                        theTargetDef.description.Add("en-US", scenarioData.description);

                        var type = (scenarioData.isscored ? "assessment" : "simulation");
                        theTargetDef.type = new Uri($"https://w3id.org/xapi/scorm/ActivityType/{type}");


                        statement.context = new TinCan.Context();
                        statement.context.platform = GetDeviceName();
                        statement.context.revision = scenarioData.publishDate;
                    }
                    //  Scene
                    else
                    {
                        // Any other object becomes a child activity: the scenario is its parent,
                        // and the current scene is added as grouping unless theobject is that
                        // scene.
                        theTarget.id = objectURI;
                        theTargetDef.name = new TinCan.LanguageMap();
                        theTargetDef.name.Add("en-US", theobject);


                        var sceneURI = scenarioData.xAPIActID;
                        if (sceneURI.Last() != '/') sceneURI = sceneURI + "/";
                        sceneURI = sceneURI + System.Uri.EscapeDataString(currentScene.name);

                        statement.context = new Context();
                        statement.context.contextActivities = new ContextActivities();
                        if(theobject != currentScene.name)
                        {
                            statement.context.contextActivities.grouping = new List<TinCan.Activity>();
                            statement.context.contextActivities.grouping.Add(new TinCan.Activity());
                            statement.context.contextActivities.grouping[0].id = sceneURI;
                            statement.context.contextActivities.grouping[0].definition = new TinCan.ActivityDefinition();
                            statement.context.contextActivities.grouping[0].definition.name = new TinCan.LanguageMap();
                            statement.context.contextActivities.grouping[0].definition.name.Add("en-US", currentScene.name);
                        }

                        statement.context.contextActivities.parent = new List<TinCan.Activity>();
                        statement.context.contextActivities.parent.Add(new TinCan.Activity());
                        statement.context.contextActivities.parent[0].id = scenarioData.xAPIActID;
                        statement.context.contextActivities.parent[0].definition = new TinCan.ActivityDefinition();
                        statement.context.contextActivities.parent[0].definition.name = new TinCan.LanguageMap();
                        statement.context.contextActivities.parent[0].definition.name.Add("en-US", scenarioData.name);

                        statement.context.contextActivities.parent[0].definition.description = new TinCan.LanguageMap();
                        statement.context.contextActivities.parent[0].definition.description.Add("en-US", scenarioData.description);
                    }


                    //  Send statement to xAPI endpoint
                    AsyncSaveStatement(xAPILrs, statement, (lrsResponse) =>
                    {
                        // The LRS reply is only logged, with NO_GUID when no statement content
                        // came back.
                        Debug.Log("[" + (lrsResponse.content != null ? lrsResponse.content.id.ToString() : "NO_GUID") + "]: " + lrsResponse.success.ToString() + " - " + lrsResponse.errMsg);
                    });

                }

            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// Returns the first match in this order; because GEARVR means none of Go, Rift or Quest,
        /// it is tested second, before Quest and Rift.
        /// </summary>
        private static string GetDeviceName()
        {
            if (isDevice(Devices.GO)) return "Oculus Go";
            if (isDevice(Devices.GEARVR)) return "Samsung Gear VR";
            if (isDevice(Devices.QUEST)) return "Oculus Quest";
            if (isDevice(Devices.RIFT)) return "Oculus Rift";
            if (isDevice(Devices.DAYDREAM)) return "Daydream";
            if (isDevice(Devices.VIVE)) return "Wave Platform";
            if (isDevice(Devices.PICO)) return "Pico";
            return "Unknown Device";
        }
        
        public static void enableAllDropZones()
        {

        }
       
        /// <summary>
        /// Reports one answer. numChoice and correctchoice index quest.choices, and the choice
        /// texts serve as choice ids, as the response and as the correct pattern.
        /// </summary>
        public static void sendQuest(ObjectData quest, string questName, string sceneName, int numChoice, TimeSpan? duration = default(TimeSpan?))
        {
            // Choice cards, or a question with empty text, use questName as the displayed text.
            var questTxt = quest.appearance == QuestionAppearance.CHOICECARDS || quest.txt == null || quest.txt.Length == 0 ? questName : quest.txt;
            try
            {
                if (bXAPI)
                {
                    var statement = new TinCan.Statement();

                    statement.actor = xAPIActor;

                    statement.verb = new TinCan.Verb();
                    statement.verb.id = new Uri("http://adlnet.gov/expapi/verbs/" + "answered");
                    statement.verb.display = new TinCan.LanguageMap();
                    statement.verb.display.Add("en-US", "answered");


                    statement.result = new Result();
                    statement.result.success = (quest.correctchoice == numChoice);

                    statement.result.response = quest.choices[numChoice].txt;
                    if (duration != null)
                    {
                        statement.result.duration = duration;
                    }

                    //  Scene URI in grouping will be directly under the scenario
                    var sceneURI = scenarioData.xAPIActID;
                    if (sceneURI.Last() != '/') sceneURI = sceneURI + "/";
                    sceneURI = sceneURI + System.Uri.EscapeDataString(sceneName);

                    statement.context = new Context();
                    statement.context.contextActivities = new ContextActivities();
                    statement.context.contextActivities.grouping = new List<TinCan.Activity>();
                    statement.context.contextActivities.grouping.Add(new TinCan.Activity());
                    statement.context.contextActivities.grouping[0].id = sceneURI;
                    statement.context.contextActivities.grouping[0].definition = new TinCan.ActivityDefinition();
                    statement.context.contextActivities.grouping[0].definition.name = new TinCan.LanguageMap();
                    statement.context.contextActivities.grouping[0].definition.name.Add("en-US", sceneName);
                    statement.context.contextActivities.parent = new List<TinCan.Activity>();
                    statement.context.contextActivities.parent.Add(new TinCan.Activity());
                    statement.context.contextActivities.parent[0].id = scenarioData.xAPIActID;
                    statement.context.contextActivities.parent[0].definition = new TinCan.ActivityDefinition();
                    statement.context.contextActivities.parent[0].definition.name = new TinCan.LanguageMap();
                    statement.context.contextActivities.parent[0].definition.name.Add("en-US", scenarioData.name);
                    statement.context.contextActivities.parent[0].definition.description = new TinCan.LanguageMap();
                    statement.context.contextActivities.parent[0].definition.description.Add("en-US", scenarioData.description);

                    var theTarget = new TinCan.Activity();
                    var theTargetDef = new TinCan.ActivityDefinition();
                    theTarget.definition = theTargetDef;

                    var obj1 = scenarioData.xAPIActID;
                    if (obj1.Last() != '/') obj1 = obj1 + "/";
                    // The activity id joins the scene and question names: scene "Intro" with
                    // question "Q1" gives the base followed by "/Intro-Q1".
                    obj1 = obj1 + System.Uri.EscapeDataString(sceneName + "-" + questName);
                    theTarget.id = obj1;
                    theTargetDef.name = new TinCan.LanguageMap();
                    theTargetDef.name.Add("en-US", questTxt);
                    theTargetDef.description = new TinCan.LanguageMap();
                    theTargetDef.description.Add("en-US", questTxt);
                    theTargetDef.type = new Uri("http://adlnet.gov/expapi/activities/cmi.interaction");
                    theTargetDef.correctResponsesPattern = new List<string>();
                    theTargetDef.correctResponsesPattern.Add(quest.choices[quest.correctchoice].txt);
                    theTargetDef.interactionType = InteractionType.Choice;

                    theTarget.definition.choices = new List<InteractionComponent>();
                    for (int i = 0; i < quest.choices.Count(); ++i)
                    {
                        theTarget.definition.choices.Add(new InteractionComponent());
                        theTarget.definition.choices[i].id = quest.choices[i].txt;
                        theTarget.definition.choices[i].description = new TinCan.LanguageMap();
                        theTarget.definition.choices[i].description.Add("en-US", quest.choices[i].txt);
                    }

                    statement.target = theTarget;

                    //  Send statement to xAPI endpoint
                    AsyncSaveStatement(xAPILrs, statement, (lrsResponse) =>
                    {
                        Debug.Log("[" + (lrsResponse.content != null ? lrsResponse.content.id.ToString() : "NO_GUID") + "]: " + lrsResponse.success.ToString() + " - " + lrsResponse.errMsg);
                    });

                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        internal static void OnTimerUpdate(ObjectData timerData, int time)
        {
            var variable = GetVariableById(timerData.varid);
            // A countdown stores time minus elapsed, otherwise the elapsed value itself; for
            // example, time 60 with 15 elapsed stores "45".
            variable.SetValue(((timerData.countDown) ? timerData.time - time : time).ToString());

            if (onScoreChangeHandlers != null)
            {
                onScoreChangeHandlers();
            }
        }

        public static void sendFinish(System.Action cbFunc = null)
        {
            try
            {
                //  Required for experienced in
                var stopTime = System.DateTime.Now;
                // If startTime was never set, Value throws, the catch logs it, and cbFunc is not
                // called.
                var duration = stopTime - startTime.Value;

                //  Required for completed and passed/failed statements
                var score = calcScore();
                var verb = "completed";
                // Unscored scenarios use completed; scored ones use passed or failed by comparing
                // calcScore with passinggrade.
                if (scenarioData.isscored)
                {
                    if (score >= scenarioData.passinggrade)
                        verb = "passed";
                    else
                        verb = "failed";
                }

                if (bXAPI)
                {
                    var statement = new TinCan.Statement();
                    statement.actor = xAPIActor;
                    statement.verb = new TinCan.Verb();
                    statement.verb.id = new Uri("http://adlnet.gov/expapi/verbs/" + verb);
                    statement.verb.display = new TinCan.LanguageMap();
                    statement.verb.display.Add("en-US", verb);

                    // Completed always reports full marks, whatever calcScore is. Passed or failed
                    // report the real score: 75 with passinggrade 80 gives failed, raw 75, scaled
                    // 0.75.
                    if (verb == "completed")
                    {
                        statement.result = new Result();
                        statement.result.completion = true;
                        statement.result.duration = duration;
                        statement.result.score = new Score();
                        statement.result.score.scaled = 1;
                        statement.result.score.raw = 100;
                        statement.result.score.min = 0;
                        statement.result.score.max = 100;
                        statement.result.success = true;
                    }
                    else
                    {
                        statement.result = new Result();
                        statement.result.duration = duration;
                        statement.result.score = new Score();
                        statement.result.score.scaled = score / 100.0;
                        statement.result.score.raw = score;
                        statement.result.score.min = 0;
                        statement.result.score.max = 100;
                        statement.result.success = (verb == "passed");
                        statement.result.completion = true;
                    }

                    var theTarget = new TinCan.Activity();
                    var theTargetDef = new TinCan.ActivityDefinition();
                    theTarget.definition = theTargetDef;

                    statement.target = theTarget;
                    theTarget.id = scenarioData.xAPIActID;
                    theTargetDef.name = new TinCan.LanguageMap();
                    theTargetDef.name.Add("en-US", scenarioData.name);

                    theTargetDef.description = new TinCan.LanguageMap();
                    theTargetDef.description.Add("en-US", scenarioData.description);

                    AsyncSaveStatement(xAPILrs, statement, (lrsResponse) =>
                    {
                        Debug.Log("[" + (lrsResponse.content != null ? lrsResponse.content.id.ToString() : "NO_GUID") + "]: " + lrsResponse.success.ToString() + " - " + lrsResponse.errMsg);
                        // With xAPI on, the callback waits for the LRS reply; otherwise it runs at
                        // once in the branch below.
                        if (cbFunc != null)
                        {
                            cbFunc();
                        }
                    });

                }
                else if (cbFunc != null)
                {
                    cbFunc();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }
    }
}
