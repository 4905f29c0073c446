using System;

namespace Models
{
    /// <summary>
    /// A sort of a pagination, sent as sort=property,direction.
    /// </summary>
    [Serializable]
    public class Sort
    {
        public string property;
        /// <summary>"asc" or "desc".</summary>
        public string direction;
    }
}
