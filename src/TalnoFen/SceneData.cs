/*
 * Turns one scene entry of the scenario JSON into a SceneData by building its top-level objects,
 * its done and show action lists and its timed events, then registering itself in the owning
 * ScenarioData's scene table as the last step. TimedEventData pairs a time with the actions parsed
 * for it. Media paths are resolved against Iris.scenarioDir only when requested.
 */
using SimpleJSON;
using System.Collections.Generic;

namespace TalnoFen
{
    public class SceneData
    {

        public string assetId;
        public bool loop;
        public string name;
        public string id;
        public string video;
        public string image;
        public float default_yaw;
        public ActionData[] actionsDone;
        public ActionData[] actionsShow;
        public TimedEventData[] timers;
        ObjectData[] objects;

        private List<ObjectData> objectFlatList = new List<ObjectData>();

        public float duration;

        public SceneData(JSONNode node, ScenarioData scenarioData)
        {
            this.id = node["id"];
            // Called as soon as the id is read, before any child data of the scene is parsed.
            Iris.resetRuntimeFlag(this.id);
            this.assetId = node["assetId"];
            this.loop = node["loop"];
            this.name = node["name"];
            this.video = node["video"];
            this.image = node["image"];
            this.duration = node["duration"];

            // A zero or negative duration is replaced by 60000, so later code can rely on a
            // positive length.
            if (duration <= 0)
                duration = 60000f;

            default_yaw = 0;
            if (node["default_yaw"] != null)
            {
                default_yaw = node["default_yaw"];
            }

            JSONArray objectsToLoad = node["objects"].AsArray;
            objects = new ObjectData[objectsToLoad.Count];
            for (int i = 0; i < objectsToLoad.Count; i++)
            {
                // Objects receive both this scene and the scenario, and each is also appended to
                // objectFlatList in the same order.
                objects[i] = new ObjectData(objectsToLoad[i], this, scenarioData, null);
                objectFlatList.Add(objects[i]);
            }

            JSONArray actionsToLoad = node["actions"].AsArray;
            actionsDone = new ActionData[actionsToLoad.Count];
            for (int i = 0; i < actionsToLoad.Count; i++)
            {
                actionsDone[i] = new ActionData(actionsToLoad[i]);
            }

            JSONArray actionsShowToLoad = node["actionsShow"].AsArray;
            actionsShow = new ActionData[actionsShowToLoad.Count];
            for (int i = 0; i < actionsShowToLoad.Count; i++)
            {
                actionsShow[i] = new ActionData(actionsShowToLoad[i]);
            }

            JSONArray timersToLoad = node["timers"].AsArray;
            timers = new TimedEventData[timersToLoad.Count];
            for (int i = 0; i < timersToLoad.Count; i++)
            {
                timers[i] = new TimedEventData(timersToLoad[i]);
            }
            // Registration comes last so the scene enters the table only once fully parsed;
            // Dictionary.Add throws if another scene already used this id.
            scenarioData.sceneLookupTable.Add(this.id, this);
        }

        /// <summary>
        /// Path.Combine returns the second part alone when it is a rooted path, so an absolute
        /// video path ignores scenarioDir.
        /// </summary>
        public string getVideoFullPath()
        {
            return System.IO.Path.Combine(Iris.scenarioDir, this.video);
        }

        public string getImageFullPath()
        {
            return System.IO.Path.Combine(Iris.scenarioDir, this.image);
        }

        public ObjectData[] getSceneChildObjects()
        {
            return objects;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made by callers affect this scene.
        /// </summary>
        internal List<ObjectData> getSceneObjectsFlatList()
        {
            return objectFlatList;
        }
    }

    public class TimedEventData
    {



        public float time;
        public ActionData[] actions;

        /// <summary>
        /// Actions keep their JSON order; time is stored as read, without the positive fallback
        /// that SceneData applies to duration.
        /// </summary>
        public TimedEventData(JSONNode node)
        {
            time = node["time"];
            JSONArray actionsToLoad = node["actions"].AsArray;
            actions = new ActionData[actionsToLoad.Count];
            for (int i = 0; i < actionsToLoad.Count; i++)
            {
                actions[i] = new ActionData(actionsToLoad[i]);
            }
        }

    }
}
