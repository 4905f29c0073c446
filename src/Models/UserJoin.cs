using System;

namespace Models
{
    /// <summary>
    /// Body of the registration request.
    /// </summary>
    [Serializable]
    public class UserJoin
    {
        public string email;
        public string password;
        public string firstName;
        public string lastName;
        public string planName;
        public string type;
    }
}
