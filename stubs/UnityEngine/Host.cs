// Stand-in for the Unity engine (the player that hosts the game): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Stand-in only: what the start and the tests use to register content and drive frames.</summary>
    public static class Host
    {
        static readonly Dictionary<string, Func<GameObject>> prefabBuilds = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();

        /// <summary>build() creates that scene's GameObjects; they wake once it returns.</summary>
        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        /// <summary>Built once, on first load, in asset mode: no messages, in no scene.</summary>
        public static void RegisterPrefab(string resourcePath, Func<GameObject> build)
        {
            prefabBuilds[resourcePath] = build;
            resources.Remove(resourcePath);
        }

        public static void RegisterResource(string resourcePath, Object asset) { resources[resourcePath] = asset; }

        internal static Object LoadResource(string path)
        {
            if (resources.TryGetValue(path, out Object found))
            {
                return found;
            }
            if (!prefabBuilds.TryGetValue(path, out Func<GameObject> build))
            {
                return null;
            }
            Engine.assetMode++;
            try
            {
                found = build();
            }
            finally
            {
                Engine.assetMode--;
            }
            resources[path] = found;
            return found;
        }

        public static void LoadScene(string name) { SceneManager.LoadScene(name); }

        /// <summary>True (default): frames are paced to 60 per wall-clock second.</summary>
        public static bool RealTime { get; set; } = true;

        public static bool QuitRequested { get; internal set; }

        public static event Action<string> Logged;

        internal static void RaiseLogged(string line) { Logged?.Invoke(line); }

        /// <summary>Thread-safe: runs on the loop thread at the start of the next frame.</summary>
        public static void Post(Action action) { LoopContext.Instance.Post(s => action(), null); }

        /// <summary>Runs n frames on the calling thread (stops early once Application.Quit was called).</summary>
        public static void RunFrames(int n)
        {
            RunWhile(() => n-- > 0);
        }

        public static void RunSeconds(float s)
        {
            RunFrames((int)Math.Round(s * 60));
        }

        /// <summary>Runs frames until the condition holds; false when maxSeconds of game time pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int limit = Engine.frame + (int)Math.Round(maxSeconds * 60);
            RunWhile(() => !condition() && Engine.frame < limit);
            return condition();
        }

        static void RunWhile(Func<bool> more)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            LoopContext.loopThread = Thread.CurrentThread;
            var clock = Stopwatch.StartNew();
            int frames = 0;
            try
            {
                while (!QuitRequested)
                {
                    SynchronizationContext.SetSynchronizationContext(LoopContext.Instance);
                    if (!more())
                    {
                        break;
                    }
                    Engine.RunFrame();
                    frames++;
                    if (RealTime)
                    {
                        int wait = (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds);
                        if (wait > 0)
                        {
                            Thread.Sleep(wait);
                        }
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Destroys every object (kept ones too), stops coroutines, resets time and frame count, clears Quit; the calling thread becomes the main thread.</summary>
        public static void Reset()
        {
            LoopContext.loopThread = Thread.CurrentThread;
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(LoopContext.Instance);
            try
            {
                Engine.Reset();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            OVRInput.Clear();
            QuitRequested = false;
        }
    }
}
