// Stand-in for the TinCan xAPI library (Activity and its definition): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace TinCan
{
    // A statement's object or a context activity; written with "objectType":"Activity".
    public class Activity
    {
        public string id;
        public ActivityDefinition definition;

        internal JObject ToJObject()
        {
            var o = new JObject { ["objectType"] = "Activity" };
            Xapi.Put(o, "id", id);
            Xapi.Put(o, "definition", definition?.ToJObject());
            return o;
        }
    }

    public class ActivityDefinition
    {
        public LanguageMap name;
        public LanguageMap description;
        public Uri type;
        public InteractionType interactionType;
        public List<string> correctResponsesPattern;
        public List<InteractionComponent> choices;

        internal JObject ToJObject()
        {
            var o = new JObject();
            Xapi.Put(o, "name", name?.ToJObject());
            Xapi.Put(o, "description", description?.ToJObject());
            Xapi.Put(o, "type", type?.OriginalString);
            Xapi.Put(o, "interactionType", interactionType?.ToString());
            Xapi.Put(o, "correctResponsesPattern", Xapi.Array(correctResponsesPattern, s => s));
            Xapi.Put(o, "choices", Xapi.Array(choices, c => c.ToJObject()));
            return o;
        }
    }

    // An xAPI interaction type, written by its xAPI name (only the one the project uses).
    public sealed class InteractionType
    {
        public static readonly InteractionType Choice = new InteractionType("choice");

        readonly string value;

        InteractionType(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    // One choice of a choice interaction.
    public class InteractionComponent
    {
        public string id;
        public LanguageMap description;

        internal JObject ToJObject()
        {
            var o = new JObject();
            Xapi.Put(o, "id", id);
            Xapi.Put(o, "description", description?.ToJObject());
            return o;
        }
    }

    // Language tag to text, e.g. {"en-US":"answered"}; null texts are left out of the JSON.
    public class LanguageMap
    {
        readonly Dictionary<string, string> map = new Dictionary<string, string>();

        public void Add(string lang, string text)
        {
            map[lang] = text;
        }

        internal JObject ToJObject()
        {
            var o = new JObject();
            foreach (KeyValuePair<string, string> entry in map)
            {
                Xapi.Put(o, entry.Key, entry.Value);
            }
            return o;
        }
    }
}
