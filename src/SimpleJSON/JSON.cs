namespace SimpleJSON
{
    // a static class to parse json strings
    public static class JSON
    {
        /// <summary>
        /// Forwards to JSONNode.Parse.
        /// </summary>
        public static JSONNode Parse (string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
