/*
 * Keeps a single long-lived object holding the SSO organisation, stored under the key "sso". It
 * uses the same singleton pattern as NetworkService, with Init run from both Awake and Start. Load
 * replaces ssoOrg with the stored value, Save writes the current ssoOrg, and Delete clears both
 * the stored copy and the field.
 */
using UnityEngine;

namespace Services
{
    public class SSOControl : MonoBehaviour
    {
        public static SSOControl control;

        public Models.SSOOrg ssoOrg;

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

        public void Load()
        {
            StorageHandler storageHandler = new StorageHandler();
            // There is no null check here, so ssoOrg takes whatever LoadData returns, cast to
            // SSOOrg.
            ssoOrg = (Models.SSOOrg)storageHandler.LoadData("sso");
        }

        public void Save()
        {
            StorageHandler storageHandler = new StorageHandler();
            storageHandler.SaveData(ssoOrg, "sso");
         }

        public void Delete()
        {
            StorageHandler storageHandler = new StorageHandler();
            storageHandler.DeleteData("sso");
            // Clearing the field keeps the in-memory value consistent with the deleted storage.
            ssoOrg = null;
        }
    }
}
