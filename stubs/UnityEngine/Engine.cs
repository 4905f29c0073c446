// Stand-in for the Unity engine (the player loop: lifecycle messages, coroutines, destruction, scene loads): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The engine's state and the work of one frame. Everything here runs on the loop thread.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Behaviour> startQueue = new List<Behaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(string name, AsyncOperation op)> pendingLoads = new List<(string, AsyncOperation)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int assetMode;   // > 0 while a prefab is built
        internal static int deferring;   // > 0 while a scene is built or a clone is made: messages wait
        internal static int frame;
        internal static double time;
        internal static bool inFrame;

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        static bool Live(GameObject go) { return !go.asset && deferring == 0; }

        /// <summary>Every live, active object, depth first over the roots.</summary>
        internal static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in roots.ToArray())
            {
                AddActive(r, list);
            }
            return list;
        }

        static void AddActive(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf || go.destroyed)
            {
                return;
            }
            list.Add(go);
            foreach (Transform c in go.transform.children.ToArray())
            {
                AddActive(c.gameObject, list);
            }
        }

        /// <summary>Calls a parameterless message (any access, inherited); exceptions are logged.</summary>
        internal static object Send(Behaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = b.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                messages[key] = m;
            }
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return null;
        }

        /// <summary>Awake and OnEnable for the live behaviours of an active subtree that have not had them yet.</summary>
        internal static void Activate(GameObject go)
        {
            if (!Live(go) || go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed)
                {
                    continue;
                }
                if (!b.awakeDone)
                {
                    b.awakeDone = true;
                    Send(b, "Awake");
                }
                if (!go.activeInHierarchy)
                {
                    return;   // it deactivated itself in Awake
                }
                Enable(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        static void Enable(Behaviour b)
        {
            if (b.enabled && b.awakeDone && !b.enableDone && !b.destroyed)
            {
                b.enableDone = true;
                if (!b.startDone && !b.startQueued)
                {
                    b.startQueued = true;
                    startQueue.Add(b);
                }
                Send(b, "OnEnable");
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.enableDone)
            {
                b.enableDone = false;
                Send(b, "OnDisable");
            }
        }

        /// <summary>OnDisable for a subtree that went inactive; its coroutines stop.</summary>
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    StopAll(b);
                    Disable(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        static void StopAll(Behaviour b)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)b)
                {
                    c.done = true;
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!Live(go) || was == now)
            {
                return;
            }
            if (now)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!Live(b.gameObject) || !b.awakeDone || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                Enable(b);
            }
            else
            {
                Disable(b);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour && Live(c.gameObject))
            {
                Activate(c.gameObject);
            }
        }

        /// <summary>Destroys now: OnDisable, then OnDestroy, for the whole subtree of a GameObject.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                Transform t = go.transform;
                if (t.parent != null)
                {
                    t.parent.children.Remove(t);
                }
                else
                {
                    roots.Remove(go);
                }
                Teardown(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                RemoveComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Teardown(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components.ToArray())
            {
                RemoveComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Teardown(child.gameObject);
            }
        }

        static void RemoveComponent(Component c)
        {
            if (c is Behaviour b)
            {
                StopAll(b);
                Disable(b);
                if (b.awakeDone)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        /// <summary>Steps a coroutine once; an exception ends it and is logged.</summary>
        internal static void Step(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext() && !c.done)
                {
                    // Between frames, a yield counts as made in the frame that just ran.
                    c.waitFor = c.routine.Current;
                    c.yieldFrame = inFrame ? frame : frame - 1;
                    // Coroutine clocks assume a fixed 60 frames a second, unlike Unity's real-time
                    // clock: a yield made in frame 30 is stamped 0.5 seconds, so a
                    // WaitForSeconds(1) resumes in frame 90, when time reaches 1.5.
                    c.yieldTime = c.yieldFrame / 60.0;
                }
                else
                {
                    c.done = true;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.yieldFrame >= frame)
            {
                return false;
            }
            switch (c.waitFor)
            {
                case WaitForSeconds w:
                    return time >= c.yieldTime + w.seconds - 1e-7;
                case CustomYieldInstruction y:
                    return !y.keepWaiting;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine inner:
                    return inner.done;
                default:
                    return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c);
                }
                catch (Exception e)
                {
                    c.done = true;
                    Debug.LogException(e);
                    continue;
                }
                if (ready)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunStarts()
        {
            Behaviour[] due = startQueue.ToArray();
            startQueue.Clear();
            foreach (Behaviour b in due)
            {
                if (b.destroyed || b.startDone)
                {
                    continue;
                }
                if (!b.isActiveAndEnabled)
                {
                    b.startQueued = false;   // queued again when next enabled
                    continue;
                }
                b.startDone = true;
                if (Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
        }

        static void Broadcast(string message)
        {
            var due = new List<Behaviour>();
            foreach (GameObject go in ActiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is Behaviour b && b.startDone && b.enabled)
                    {
                        due.Add(b);
                    }
                }
            }
            foreach (Behaviour b in due)
            {
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, message);
                }
            }
        }

        static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] due = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        /// <summary>Single mode: the old scene goes (kept objects stay), the new one is built and woken, then sceneLoaded.</summary>
        static void ApplyLoad(string name, AsyncOperation op)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject r in roots.ToArray())
            {
                if (!r.kept)
                {
                    DestroyNow(r);
                }
            }
            FlushDestroys();
            deferring++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                deferring--;
            }
            foreach (GameObject r in roots.ToArray())
            {
                Activate(r);
            }
            SceneManager.RaiseSceneLoaded(new Scene(), LoadSceneMode.Single);
            op?.Complete();
        }

        internal static void RunFrame()
        {
            inFrame = true;
            try
            {
                while (pendingLoads.Count > 0 && (pendingLoads[0].op == null || pendingLoads[0].op.allowSceneActivation))
                {
                    var load = pendingLoads[0];
                    pendingLoads.RemoveAt(0);
                    ApplyLoad(load.name, load.op);
                }
                LoopContext.Pump();
                RunStarts();
                // Only Update and OnGUI are sent, once each per frame; this stub has no
                // FixedUpdate or LateUpdate, and Unity may call OnGUI several times a frame, once
                // per GUI event.
                Broadcast("Update");
                RunCoroutines();
                Broadcast("OnGUI");
                FlushDestroys();
            }
            catch (Exception e)
            {
                Debug.LogException(e);   // a fault of the loop itself: logged, and the next frame runs
            }
            finally
            {
                inFrame = false;
            }
            frame++;
            // Time moves a fixed 1/60 second per frame, so frame 120 gives 2.0 seconds however
            // long the frames took, whereas in Unity time follows the real duration of frames.
            time = frame / 60.0;
        }

        /// <summary>Destroys every object, kept ones too, and clears the loop's state.</summary>
        internal static void Reset()
        {
            pendingLoads.Clear();
            foreach (GameObject r in roots.ToArray())
            {
                DestroyNow(r);
            }
            FlushDestroys();
            roots.Clear();
            coroutines.Clear();
            startQueue.Clear();
            LoopContext.Clear();
            frame = 0;
            time = 0;
        }
    }
}
