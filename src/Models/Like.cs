using System;

namespace Models
{
    /// <summary>
    /// Body of the like and view requests.
    /// </summary>
    [Serializable]
    public class Like
    {
        public int scenarioId;
        public bool like;
    }
}
