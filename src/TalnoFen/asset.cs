/*
 * Holds a media file reference read from JSON and resolves its path against the scenario
 * directory.
 */
using SimpleJSON;
using System.IO;
using UnityEngine;

namespace TalnoFen
{
    public class Asset
    {
        public string assetId;
        public string assetName;
        public string src;
        public Asset(JSONNode node)
        {
            src = (string)node["src"];
            assetId = (string)node["assetId"];
            assetName = (string)node["assetName"];
        }

        public string getSrc()
        {
            // A null src gives null; otherwise src is joined to Iris.scenarioDir and the result is
            // logged.
            string path = src == null ? null : Path.Combine(Iris.scenarioDir, src);
            Debug.Log($"getSrc -----> {assetName} - {path}");
            return path;
        }
    }
}
