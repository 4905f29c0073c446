// Stand-in for the project's Android plug-ins (storage checker, foreground helper, zipper): plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace com.galravio.androidplugins.storagechecker
{
    // Made with `new AndroidJavaObject(name)`, then asked through CallStatic.
    public class StorageManagerChecker
    {
        // Stand-in only: the answer to give (true: all-files access granted).
        public static bool answer = true;

        public static bool isExternalStorageManager()
        {
            return answer;
        }
    }
}

namespace com.galravio.androidplugins.fghelper
{
    // Records each call ("bringToFront" / "restartApp"); nothing else happens.
    public static class ForegroundHelper
    {
        public static readonly List<string> calls = new List<string>();

        public static void bringToFront(android.app.Activity activity)
        {
            calls.Add("bringToFront");
        }

        public static void restartApp(android.app.Activity activity)
        {
            calls.Add("restartApp");
        }
    }
}

namespace com.solravik
{
    public static class zipper
    {
        // Stand-in only: a busy pause before each entry (ms), as on a slow device.
        public static int entryDelay;

        // Native code: Thread.Abort does not stop it. It runs in a finally block, where an abort waits for its end.
        public static void unzip(string zipPath, string destDir)
        {
            try { } finally { Unzip(zipPath, destDir); }
        }

        // Extracts every entry under destDir, overwriting files that exist.
        static void Unzip(string zipPath, string destDir)
        {
            using (var archive = ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries)
                {
                    var pause = System.Diagnostics.Stopwatch.StartNew();
                    while (pause.ElapsedMilliseconds < entryDelay) { }
                    string target = Path.Combine(destDir, entry.FullName);
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
