using System;
using SimpleJSON;

namespace Models
{
    /// <summary>
    /// The signed-in user, built from the JWT claims by TokenHandler and kept by UserControl.
    /// </summary>
    [Serializable]
    public class User
    {
        public string token;
        public string email;
        public string fullName;
        public string role;
        public bool publicOrg;
        /// <summary>Expiry of the token, in Unix seconds.</summary>
        public long exp;
        /// <summary>True when the user signed in against the test backend.</summary>
        public bool testMode;
        public OrganizationSettings orgSettings = new OrganizationSettings();

        public bool IsFromPublicOrg()
        {
            return publicOrg;
        }

        public bool IsAuthor()
        {
            return role == "author";
        }

        public void enableTestMode()
        {
            testMode = true;
        }

        /// <summary>
        /// Keeps the organisationSettings JSON object of the login response.
        /// </summary>
        public void addOrgSettings(string json)
        {
            orgSettings = new OrganizationSettings { json = json };
        }

        /// <summary>
        /// False when the setting is missing or the settings are empty.
        /// </summary>
        public bool getOrgSettingBool(string key)
        {
            if (orgSettings == null || string.IsNullOrEmpty(orgSettings.json))
            {
                return false;
            }
            JSONNode settings = JSON.Parse(orgSettings.json);
            if (settings == null)
            {
                return false;
            }
            bool value = settings[key];
            return value;
        }

        public override string ToString()
        {
            return "User{email=" + email + ", fullName=" + fullName + ", role=" + role
                + ", publicOrg=" + publicOrg + ", testMode=" + testMode + "}";
        }
    }
}
