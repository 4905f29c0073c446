// Stand-in for the Unity engine (UnityEngine.Object): plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object. A destroyed object compares equal to null.</summary>
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return NameOf(); }
            set { Rename(value); }
        }

        internal virtual string NameOf() { return objectName; }
        internal virtual void Rename(string value) { objectName = value; }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        /// <summary>Keeps the object's whole root GameObject across Single-mode scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            // A child object or its component marks its root here, unlike Unity, which only
            // accepts a root GameObject or a component on one and logs a warning otherwise.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.Root().gameObject.kept = true;
            }
        }

        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }

        /// <summary>The first component of type T on an active object of the loaded scenes.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (go is T g)
                {
                    found.Add(g);
                }
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.destroyed)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
    }
}
