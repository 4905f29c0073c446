// Stand-in for the Unity engine (static services: Time, Application, Debug, Input, Resources): plain replacement so the project's code runs outside Unity.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Game time: a fixed 1/60 s per frame.</summary>
    public static class Time
    {
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get { return (float)Engine.time; } }
        public static int frameCount { get { return Engine.frame; } }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        static string persistent = Made("persistent");
        static string cache = Made("cache");
        static string streaming = Made("StreamingAssets");

        static string Made(string leaf)
        {
            string p = Path.Combine(Path.GetTempPath(), "unity-standin", leaf);
            Directory.CreateDirectory(p);
            return p;
        }

        /// <summary>Settable by the start and the tests; the folder is created when set. As in Unity, reading
        /// persistentDataPath off the main thread, or streamingAssetsPath in a MonoBehaviour constructor, throws.</summary>
        public static string persistentDataPath { get { MainThreadOnly("persistentDataPath"); return persistent; } set { Directory.CreateDirectory(value); persistent = value; } }
        public static string temporaryCachePath { get { return cache; } set { Directory.CreateDirectory(value); cache = value; } }
        public static string streamingAssetsPath { get { NotInConstructor("streamingAssetsPath"); return streaming; } set { streaming = value; } }

        static void MainThreadOnly(string name)
        {
            if (LoopContext.loopThread != null && Thread.CurrentThread != LoopContext.loopThread)
            {
                throw new UnityException("get_" + name + " can only be called from the main thread.");
            }
        }

        static void NotInConstructor(string name)
        {
            foreach (StackFrame frame in new StackTrace().GetFrames())
            {
                if (frame.GetMethod().IsConstructor && typeof(MonoBehaviour).IsAssignableFrom(frame.GetMethod().DeclaringType))
                {
                    throw new UnityException("get_" + name + " is not allowed to be called from a MonoBehaviour constructor (or instance field initializer), call it in Awake or Start instead.");
                }
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string identifier { get { return "com.talnofen.player"; } }

        /// <summary>Settable (reachable by default).</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Ends the loop: Host.RunFrames and friends return.</summary>
        public static void Quit() { Host.QuitRequested = true; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>Each call prints one line to standard out and raises Host.Logged.</summary>
    public static class Debug
    {
        static void Write(string line)
        {
            Console.WriteLine(line);
            Host.RaiseLogged(line);
        }

        static string Text(object message, string newline = " ")
        {
            return message == null ? "Null" : message.ToString().Replace("\r", "").Replace("\n", newline);
        }

        public static void Log(object message) { Write("Log: " + Text(message)); }
        public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
        public static void LogError(object message) { Write("Error: " + Text(message)); }

        /// <summary>The exception with its stack, on one line (" | " between stack lines).</summary>
        public static void LogException(Exception exception) { Write("Error: " + Text(exception, " | ")); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    // No keyboard: no key is ever released.
    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) { return false; }
    }

    public static class Resources
    {
        /// <summary>A prefab or resource the start registered with Host, else null.</summary>
        public static Object Load(string path) { return Host.LoadResource(path); }

        public static ResourceRequest LoadAsync(string path)
        {
            var request = new ResourceRequest { asset = Host.LoadResource(path) };
            request.Complete();
            return request;
        }
    }
}
