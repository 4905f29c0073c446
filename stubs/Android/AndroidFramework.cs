// Stand-in for the Android framework and the Unity player Java classes: plain replacement so the project's code runs outside Unity.
// Reached only through AndroidJavaClass / AndroidJavaObject, so names follow Java.
using System.Collections.Generic;

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static android.app.Activity currentActivity = new android.app.Activity();
    }
}

namespace android.content
{
    public class Context
    {
        // Stand-in only: every intent passed to startActivity, in order.
        public readonly List<Intent> startedIntents = new List<Intent>();

        public Context getApplicationContext()
        {
            return this;
        }

        public string getPackageName()
        {
            return UnityEngine.Application.identifier;
        }

        public void startActivity(Intent intent)
        {
            startedIntents.Add(intent);
        }

        public pm.PackageManager getPackageManager()
        {
            return new pm.PackageManager();
        }
    }

    public class Intent
    {
        public Intent(string action, android.net.Uri uri)
        {
            this.action = action;
            data = uri;
        }

        internal Intent()
        {
        }

        public string action;
        public android.net.Uri data;
        public string package;
        public int flags;
        public readonly List<string> categories = new List<string>();

        public Intent addCategory(string category)
        {
            categories.Add(category);
            return this;
        }

        public Intent setFlags(int flags)
        {
            this.flags = flags;
            return this;
        }
    }
}

namespace android.content.pm
{
    public class PackageManager
    {
        public android.content.Intent getLaunchIntentForPackage(string packageName)
        {
            return new android.content.Intent { action = "android.intent.action.MAIN", package = packageName };
        }
    }
}

namespace android.app
{
    public class Activity : android.content.Context
    {
        // Stand-in only: set by finish().
        public bool finished;

        public void finish()
        {
            finished = true;
        }
    }
}

namespace android.net
{
    public class Uri
    {
        public string scheme;
        public string ssp;
        public string fragment;

        public static Uri fromParts(string scheme, string ssp, string fragment)
        {
            return new Uri { scheme = scheme, ssp = ssp, fragment = fragment };
        }
    }
}

namespace android.os
{
    public static class Build
    {
        public static class VERSION
        {
            // Settable for tests: below 30 skips the all-files access check.
            public static int SDK_INT = 30;
        }
    }

    // Never ends the real process: the kill is only recorded.
    public static class Process
    {
        public static int killedPid;

        public static int myPid()
        {
            return System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        public static void killProcess(int pid)
        {
            killedPid = pid;
        }
    }
}
