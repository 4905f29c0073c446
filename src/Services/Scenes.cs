using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Services
{
    /// <summary>
    /// Loads a scene with parameters that the next scene reads. They stay until the next load
    /// through this class.
    /// </summary>
    public static class Scenes
    {
        private static Dictionary<string, string> parameters = new Dictionary<string, string>();

        public static void Load(string sceneName, Dictionary<string, string> sceneParameters)
        {
            parameters = sceneParameters ?? new Dictionary<string, string>();
            SceneManager.LoadScene(sceneName);
        }

        public static void Load(string sceneName, string key, string value)
        {
            Load(sceneName, new Dictionary<string, string> { { key, value } });
        }

        public static Dictionary<string, string> GetSceneParameters()
        {
            return parameters;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the scene got no such parameter.
        /// </summary>
        public static string GetParam(string key)
        {
            return parameters[key];
        }
    }
}
