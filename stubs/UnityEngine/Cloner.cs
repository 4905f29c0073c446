// Stand-in for the Unity engine (Object.Instantiate and the serialization rules behind it): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>Deep-clones a hierarchy: fresh components, serialized fields copied, inner references pointed at the clones.</summary>
    internal static class Cloner
    {
        static readonly Assembly stubs = typeof(Cloner).Assembly;
        static readonly Dictionary<(Type, bool), List<FieldInfo>> fieldCache = new Dictionary<(Type, bool), List<FieldInfo>>();

        sealed class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(new ByReference());
            GameObject clone;
            Engine.deferring++;
            try
            {
                clone = Make(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, (Component)pair.Value, map);
                    }
                }
                clone.transform.SetParent(parent, false);
                if (parent == null)
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
            }
            finally
            {
                Engine.deferring--;
            }
            Engine.Activate(clone);
            return (Object)map[original];
        }

        static GameObject Make(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.active = source.active;
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component made = c is Transform ? (c is RectTransform ? go.AddComponent<RectTransform>() : go.transform)
                    : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    made.AttachTo(go);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)made).enabled = b.enabled;
                    }
                }
                map[c] = made;
            }
            source.transform.CopyPose(go.transform);
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = Make(child.gameObject, map);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType(), true))
            {
                f.SetValue(to, Copy(f.GetValue(from), map, 0));
            }
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                // A null value stays null in the clone here, whereas Unity's serializer gives null
                // strings, arrays, lists and plain serializable class fields an empty or default
                // value.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object clone) ? clone : o;
                case string _:
                    return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    }
                    return array;
            }
            Type t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(Copy(item, map, depth + 1));
                }
                return list;
            }
            if (t.IsValueType || depth > 7 || IsSystem(t) || !(t.IsSerializable || t.Assembly == stubs))
            {
                return value;   // plain values, and objects that are not serialized by value, are shared
            }
            // The copy has the value's runtime type, so a derived instance keeps its class;
            // Unity's serializer without SerializeReference rebuilds it as the field's declared
            // type.
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
            foreach (FieldInfo f in SerializedFields(t, t.Assembly == stubs))
            {
                f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
            }
            return copy;
        }

        static bool IsSystem(Type t)
        {
            string n = t.Assembly.GetName().Name;
            return t.Assembly == typeof(object).Assembly || n == "System" || n.StartsWith("System.");
        }

        /// <summary>
        /// The fields Unity would serialize: in project types the public and [SerializeField] ones of serializable types;
        /// in the stand-in types (when <paramref name="allStubFields"/>) every instance field. Never the engine's own links,
        /// delegates or [NonSerialized] fields.
        /// </summary>
        internal static List<FieldInfo> SerializedFields(Type type, bool allStubFields)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue((type, allStubFields), out List<FieldInfo> cached))
                {
                    return cached;
                }
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            continue;
                        }
                        bool all = allStubFields && t.Assembly == stubs;
                        if (all || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && Serializable(f.FieldType, 0)))
                        {
                            list.Add(f);
                        }
                    }
                }
                fieldCache[(type, allStubFields)] = list;
                return list;
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject);
        }

        static bool Serializable(Type t, int nesting)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            Type element = t.IsArray ? t.GetElementType()
                : (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null);
            if (element != null)
            {
                return nesting == 0 && Serializable(element, 1);
            }
            return t.IsSerializable && !t.IsGenericType && !t.IsAbstract && !t.IsInterface && !IsSystem(t);
        }
    }
}
