// Stand-in for the Unity engine (UnityEngine.GameObject): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;   // built for a prefab: no messages, not in any scene
        internal bool kept;    // DontDestroyOnLoad (read on roots)
        Transform t;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            asset = Engine.assetMode > 0;
            t = new Transform();
            t.AttachTo(this);
            if (!asset)
            {
                Engine.roots.Add(this);
            }
            foreach (Type c in components)
            {
                AddComponent(c);
            }
        }

        public Transform transform { get { return t; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (t.parent == null || t.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return t;
            }
            if (type == typeof(RectTransform))
            {
                return t as RectTransform ?? ReplaceTransform();
            }
            // Only the first type of each RequireComponent is added here, while Unity also adds
            // m_Type1 and m_Type2 when they are set.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.AttachTo(this);
            Engine.ComponentAdded(c);
            return c;
        }

        /// <summary>Turns the plain Transform into a RectTransform, keeping pose, parent and children.</summary>
        RectTransform ReplaceTransform()
        {
            var rt = new RectTransform();
            rt.TakeOver(t);
            components[components.IndexOf(t)] = rt;
            rt.gameObject = this;
            t.destroyed = true;
            t = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Inactive objects are searched too: the code reads the labels of buttons it has just hidden
        /// (ScenariosPage.Start and UpdateScenarioButtons).
        /// </summary>
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(true); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        /// <summary>This object and its descendants, depth first; active ones only unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (Transform child in go.t.children.ToArray())
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        /// <summary>
        /// This stub searches inactive objects too, while Unity's parameterless
        /// GetComponentInParent returns components on active objects only.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform p = t; p != null; p = p.parent)
            {
                T found = p.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>An active object by name, or by path: "/Root/Child" from a root, "A/B" anywhere.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            int first = fromRoot ? 1 : 0;
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (go.name != parts[first] || (fromRoot && go.t.parent != null))
                {
                    continue;
                }
                Transform cur = go.t;
                for (int i = first + 1; i < parts.Length && cur != null; i++)
                {
                    cur = cur.Find(parts[i]);
                }
                if (cur != null && cur.gameObject.activeInHierarchy)
                {
                    return cur.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// In this stub a tag that is not defined finds nothing and gives null, unlike Unity, which
        /// throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// In this stub an undefined tag gives an empty array, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (go.tag == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
