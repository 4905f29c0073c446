using UnityEngine;

namespace Services
{
    /// <summary>
    /// Base of a component that one instance serves: Instance is the last instance that ran
    /// Awake, and null before any did (or once it is destroyed).
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = this as T;
        }
    }
}
