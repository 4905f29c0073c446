// Stand-in for the Proyecto26 RestClient library (RequestHelper): plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;

namespace Proyecto26
{
    // One request's options. Body is serialised with JsonUtility unless BodyString is set; either is sent as
    // application/json unless Headers holds a Content-Type.
    public class RequestHelper
    {
        public string Uri { get; set; }

        // "GET" or "POST"; the RestClient.Get/Post helpers set it.
        public string Method { get; set; }

        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

        public object Body { get; set; }

        public string BodyString { get; set; }
    }
}
