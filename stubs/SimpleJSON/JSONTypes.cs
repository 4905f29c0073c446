// Stand-in for the SimpleJSON library (the concrete node kinds): plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    // Keys keep their insertion order; assigning an existing key replaces its value in place.
    public class JSONObject : JSONNode
    {
        readonly List<string> keys = new List<string>();
        readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode n;
                return values.TryGetValue(key, out n) ? n : new JSONLazyCreator();
            }
            set
            {
                if (!values.ContainsKey(key))
                {
                    keys.Add(key);
                }
                values[key] = value ?? new JSONNull();
            }
        }

        public override int Count
        {
            get { return keys.Count; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteString(sb, keys[i]);
                sb.Append(':');
                values[keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get
            {
                return index >= 0 && index < items.Count ? items[index] : new JSONLazyCreator();
            }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        internal void Add(JSONNode node)
        {
            items.Add(node ?? new JSONNull());
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        readonly string data;

        public JSONString(string data)
        {
            this.data = data;
        }

        public override string Value
        {
            get { return data; }
        }

        internal override void Write(StringBuilder sb)
        {
            WriteString(sb, data);
        }
    }

    public class JSONNumber : JSONNode
    {
        readonly double data;

        public JSONNumber(double data)
        {
            this.data = data;
        }

        // Invariant-culture text: 5 gives "5", 2.5 gives "2.5".
        public override string Value
        {
            get { return data.ToString("R", Inv); }
        }

        public override double AsDouble
        {
            get { return data; }
        }

        public override bool AsBool
        {
            get { return data != 0; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append(double.IsNaN(data) || double.IsInfinity(data) ? "null" : Value);
        }
    }

    public class JSONBool : JSONNode
    {
        readonly bool data;

        public JSONBool(bool data)
        {
            this.data = data;
        }

        // "true" or "false", which Boolean.TryParse reads back.
        public override string Value
        {
            get { return data ? "true" : "false"; }
        }

        public override bool AsBool
        {
            get { return data; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    // The JSON literal null: compares == null and converts to null, 0 or false.
    public class JSONNull : JSONNode
    {
        internal override bool IsNullLike
        {
            get { return true; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append("null");
        }
    }

    // Placeholder for a missing key or index: compares == null, converts to null, 0 or false, reads through it
    // never throw, AsArray/AsObject give new empty containers, and it writes as null. Assignments to it are dropped.
    public class JSONLazyCreator : JSONNode
    {
        internal override bool IsNullLike
        {
            get { return true; }
        }

        public override JSONArray AsArray
        {
            get { return new JSONArray(); }
        }

        public override JSONObject AsObject
        {
            get { return new JSONObject(); }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
