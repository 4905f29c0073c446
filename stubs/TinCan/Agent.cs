// Stand-in for the TinCan xAPI library (Agent): plain replacement so the project's code runs outside Unity.
using Newtonsoft.Json.Linq;

namespace TinCan
{
    // The learner. Plain public fields, so Newtonsoft serialises it as {"mbox":..,"name":..} (the bookmark URLs).
    public class Agent
    {
        public string mbox;
        public string name;

        internal JObject ToJObject()
        {
            var o = new JObject { ["objectType"] = "Agent" };
            Xapi.Put(o, "mbox", mbox);
            Xapi.Put(o, "name", name);
            return o;
        }
    }
}
