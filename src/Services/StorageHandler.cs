using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Services
{
    /// <summary>
    /// Keeps one object a key, each in its own file under persistentDataPath, written with the
    /// BinaryFormatter (so stored types must be [Serializable]).
    /// </summary>
    public class StorageHandler
    {
        /// <summary>
        /// Null when nothing is stored under key.
        /// </summary>
        public object LoadData(string key)
        {
            string path = PathOf(key);
            if (!File.Exists(path))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        public void SaveData(object data, string key)
        {
            using (FileStream stream = File.Create(PathOf(key)))
            {
                new BinaryFormatter().Serialize(stream, data);
            }
        }

        public void DeleteData(string key)
        {
            string path = PathOf(key);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private static string PathOf(string key)
        {
            return Path.Combine(Application.persistentDataPath, key + ".dat");
        }
    }
}
