using System;

namespace Models
{
    /// <summary>
    /// Body of the login request. organizationId is 0 without SSO.
    /// </summary>
    [Serializable]
    public class Auth
    {
        public string email;
        public string password;
        public bool mobile;
        public long organizationId;
    }
}
