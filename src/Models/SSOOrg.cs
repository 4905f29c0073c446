using System;

namespace Models
{
    /// <summary>
    /// An organisation that signs in by SSO; SSOControl stores the chosen one under "sso".
    /// </summary>
    [Serializable]
    public class SSOOrg
    {
        public long id;
        public string name;
        public bool sso;
    }
}
