using UnityEngine;

namespace Services
{
    /// <summary>
    /// Holds the signed-in user as one instance kept across scene loads; stored under "user".
    /// </summary>
    public class UserControl : MonoBehaviour
    {
        public static UserControl control;

        public Models.User user;

        void Awake()
        {
            Init();
        }

        void Start()
        {
            Init();
        }

        void Init()
        {
            if (control == null)
            {
                DontDestroyOnLoad(gameObject);
                control = this;
            }
            else if (control != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Overwrites user with whatever is stored under "user" (null when nothing is).
        /// </summary>
        public void Load()
        {
            StorageHandler storageHandler = new StorageHandler();
            user = (Models.User)storageHandler.LoadData("user");
        }

        public void Save()
        {
            StorageHandler storageHandler = new StorageHandler();
            storageHandler.SaveData(user, "user");
        }
    }
}
