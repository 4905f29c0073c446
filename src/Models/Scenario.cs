using System;

namespace Models
{
    /// <summary>
    /// One training scenario as the server sends it, plus the fields this device adds once it is
    /// downloaded. Public fields, so JsonUtility (scene parameters) and the BinaryFormatter (local
    /// list) both carry it.
    /// </summary>
    [Serializable]
    public class Scenario
    {
        public int id;
        public string name;
        public string description;
        public string organizationName;
        public string thumbnail;
        public string downloadUrl;
        public string lastPublish;
        public int viewCount;
        public int likedCount;
        public bool liked;
        public bool owner;
        public bool ownerAssigned;

        // Set on this device after a download: the extracted folder, its scenario.json and
        // whether the folder exists.
        public bool hasFile;
        public string localPath;
        public string launchUrl;

        public override string ToString()
        {
            return "Scenario{id=" + id + ", name=" + name + ", lastPublish=" + lastPublish
                + ", hasFile=" + hasFile + ", localPath=" + localPath + "}";
        }
    }
}
