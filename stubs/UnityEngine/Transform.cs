// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): plain replacement so the project's code runs outside Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Local pose (position, rotation, scale) under a parent, with world values derived from the chain.</summary>
    public class Transform : Component, IEnumerable
    {
        Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public new Transform transform { get { return this; } }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>Keeps the world pose when worldPositionStays, else the local pose.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            bool keptBefore = Root().gameObject.kept;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(go);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                go.kept = keptBefore;
                if (!go.asset)
                {
                    Engine.roots.Add(go);
                }
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActiveChanged(go, was);
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        internal Transform Root()
        {
            Transform r = this;
            while (r.parentTransform != null)
            {
                r = r.parentTransform;
            }
            return r;
        }

        /// <summary>A child by name (inactive ones too), or a path "a/b" of children.</summary>
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                cur = next;
            }
            return cur;
        }

        public void SetAsLastSibling()
        {
            // A root object is left where it is here, unlike Unity, which also moves a root to the
            // end of the scene's root objects.
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void LookAt(Transform target)
        {
            rotation = Quaternion.LookRotation(target.position - position, Vector3.up);
        }

        public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        /// <summary>
        /// The loop runs over a copy of the child list, so reparenting or removing children inside
        /// it still reaches each one, unlike Unity, whose enumerator reads the live children by
        /// index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        /// <summary>Moves pose, parent and children over from the Transform this one replaces.</summary>
        internal void TakeOver(Transform old)
        {
            localPos = old.localPos;
            localRot = old.localRot;
            localScl = old.localScl;
            parentTransform = old.parentTransform;
            children = old.children;
            foreach (Transform c in children)
            {
                c.parentTransform = this;
            }
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
        }

        /// <summary>Copies the local pose (and a RectTransform's size) onto a clone.</summary>
        internal virtual void CopyPose(Transform to)
        {
            to.localPos = localPos;
            to.localRot = localRot;
            to.localScl = localScl;
        }
    }

    /// <summary>A Transform with a rectangle; the size is set through sizeDelta.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>
        /// The rect is always centred on a middle pivot, with sizeDelta taken as its size, unlike
        /// Unity, where the rect also depends on the pivot and on how far the anchors are spread.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyPose(Transform to)
        {
            base.CopyPose(to);
            if (to is RectTransform r)
            {
                r.sizeDelta = sizeDelta;
            }
        }
    }
}
