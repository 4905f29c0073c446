/*
 * Builds the in-memory model of a scenario from a parsed JSON tree: project settings are read from
 * the "projectdata" object, then each entry of "scenes" becomes a SceneData and each entry of
 * "projectdata" "variables" becomes a VariableData. Each SceneData constructor receives this
 * instance and adds itself to sceneLookupTable, so that table is filled as a side effect of the
 * scene loop and is complete only once this constructor returns.
 */
using SimpleJSON;
using System.Collections.Generic;

namespace TalnoFen
{
    public class ScenarioData
    {
        /// <summary>
        /// Filled with Dictionary.Add by each SceneData constructor, so two scenes sharing an id
        /// make scenario construction throw.
        /// </summary>
        public Dictionary<string, SceneData> sceneLookupTable = new Dictionary<string, SceneData>();
        public Dictionary<string, ObjectData> objectLookupTable = new Dictionary<string, ObjectData>();

        public string name;
        public string description;
        public string publishDate;
        public string xAPIActID;
        public string activityId;
        public int passinggrade;
        public bool trial;
        public bool isscored;
        public bool cmi5;
        public bool scorm;
        public bool xapi;
        public int nextObjId;
        public string[] fontsToLoad;

        public SceneData[] scenes;

        public string xapiendpoint;
        public string lrsUser;
        public string lrsPassword;

        public VariableData[] variables;




        public ScenarioData(JSONNode node)
        {
            UnityEngine.Debug.Log("ScenarioData " + node.ToString());
            this.name = node["projectdata"]["name"];
            this.description = node["projectdata"]["description"];
            this.publishDate = node["projectdata"]["publishDate"];
            this.xAPIActID = node["projectdata"]["xAPIActID"];
            this.activityId = node["projectdata"]["activityId"];
            this.passinggrade = node["projectdata"]["passinggrade"];
            this.trial = node["projectdata"]["trial"];
            this.isscored = node["projectdata"]["isscored"];
            this.cmi5 = node["projectdata"]["cmi5"];
            this.scorm = node["projectdata"]["scorm"];
            this.xapi = node["projectdata"]["xapi"];
            this.nextObjId = node["projectdata"]["nextObjId"];

            // The three connection fields start as null and take a value only when the node for
            // their key compares non-null, so a scenario without them leaves them null.
            xapiendpoint = null;
            if(node["projectdata"]["xapiendpoint"] != null)
            {
                xapiendpoint = node["projectdata"]["xapiendpoint"];
            }
            lrsUser = null;
            if (node["projectdata"]["lrsUser"] != null)
            {
                lrsUser = node["projectdata"]["lrsUser"];
            }
            lrsPassword = null;
            if (node["projectdata"]["lrsPassword"] != null)
            {
                lrsPassword = node["projectdata"]["lrsPassword"];
            }



            // Arrays are sized from the JSON count and filled in source order, so scenes[i]
            // matches the i-th JSON entry.
            JSONArray sceneToLoad = node["scenes"].AsArray;
            scenes = new SceneData[sceneToLoad.Count];
            for (int i = 0; i < sceneToLoad.Count; i++)
            {
                scenes[i] = new SceneData(sceneToLoad[i], this);
            }

            // Variables are read from projectdata, not the top level, and are built only after
            // every scene; each VariableData constructor also calls Iris.resetRuntimeFlag with its
            // id.
            JSONArray varsToLoad = node["projectdata"]["variables"].AsArray;
            variables = new VariableData[varsToLoad.Count];

            for (int i = 0; i < varsToLoad.Count; i++)
            {
                UnityEngine.Debug.Log("Loading Vars "+ varsToLoad[i]);
                variables[i] = new VariableData(varsToLoad[i]);
            }
        }

    }
}
