using System;

namespace Models
{
    /// <summary>
    /// The organisation's settings as the JSON object the login response carries, e.g.
    /// {"public-scenarios":true}. User.getOrgSettingBool reads it.
    /// </summary>
    [Serializable]
    public class OrganizationSettings
    {
        public string json = "{}";
    }
}
