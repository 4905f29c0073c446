/*
 * Tests for the app's smaller pieces: storage-permission checks, a file-writing component, the
 * foreground and restart helpers, the canvas text plugin, saving user data, child search and deep
 * cloning, a type-safe enum, xAPI settings and equipment data. Several tests change static values
 * that every test shares, such as the storage answer, the SDK level and the activity's finished
 * flag. They put these back in finally blocks so the other tests start from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using com.galravio.androidplugins.fghelper;
using com.galravio.androidplugins.storagechecker;
using SerializedObjectTest;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void StorageAccessIsAskedFromSdk30AndAssumedBelow()
    {
        try
        {
            // With the storage manager answering false, the check fails at SDK 30, which is the
            // value the finally block puts back. At SDK 29 the same answer passes, so below 30
            // access is taken as granted.
            StorageManagerChecker.answer = false;
            Assert.False(ExternalStorageChecker.IsStoragePermissionEnabled());
            android.os.Build.VERSION.SDK_INT = 29;
            Assert.True(ExternalStorageChecker.IsStoragePermissionEnabled());
        }
        finally
        {
            // These are static values, so the defaults other tests rely on (answer true, SDK 30)
            // are restored even when an assertion fails.
            StorageManagerChecker.answer = true;
            android.os.Build.VERSION.SDK_INT = 30;
        }
    }

    [Fact]
    public void FileTestWritesThenCopiesTheConfigAndAsksForAccessWhenDenied()
    {
        using (var app = new App(null))
        {
            string folder = Path.Combine(app.Dir, "CVRLocal");
            string copy = Path.Combine(Application.persistentDataPath, "configcopied.json");
            // Each call adds a new FilePermissionTests component for the given folder and runs one
            // frame, so the component's startup code acts before the assertions.
            void Run(string path)
            {
                new GameObject("FileTest").AddComponent<FilePermissionTests>().folderPath = path;
                Host.RunFrames(1);
            }

            // The first run only writes AppConfig.json. The second run finds it and copies it to
            // configcopied.json in the persistent data path.
            Run(folder);
            Assert.Equal("File created from the CVR app", File.ReadAllText(Path.Combine(folder, "AppConfig.json")));
            Assert.False(File.Exists(copy));
            Run(folder);
            Assert.Equal("File created from the CVR app", File.ReadAllText(copy));

            var started = com.unity3d.player.UnityPlayer.currentActivity.startedIntents;
            // The count is taken here so that only the intent from the denied run below is
            // counted.
            int before = started.Count;
            try
            {
                StorageManagerChecker.answer = false;
                Run(Path.Combine(app.Dir, "Denied"));
            }
            finally
            {
                StorageManagerChecker.answer = true;
            }
            // Exactly one new intent was started, and no folder was created, because access was
            // denied.
            Assert.Equal(before + 1, started.Count);
            var intent = started.Last();
            Assert.Equal("android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION", intent.action);
            Assert.Equal(Application.identifier, intent.data.ssp);
            Assert.Equal(0x10000000, intent.flags);
            Assert.False(Directory.Exists(Path.Combine(app.Dir, "Denied")));
        }
    }

    [Fact]
    public void ForegroundHelpersReachThePluginAndRestartRelaunchesBeforeKilling()
    {
        var activity = com.unity3d.player.UnityPlayer.currentActivity;
        try
        {
            // calls is a shared static list, so it is cleared first and only these two calls are
            // recorded, in order.
            ForegroundHelper.calls.Clear();
            ForegroundManager.BringToFront();
            ForegroundManager.RestartApp();
            Assert.Equal(new[] { "bringToFront", "restartApp" }, ForegroundHelper.calls);

            // Three effects are checked: a relaunch intent for the app's own package, the activity
            // marked finished, and the current process id passed to kill.
            ForegroundManager.RestartAndroid();
            var relaunch = activity.startedIntents.Last();
            Assert.Equal(Application.identifier, relaunch.package);
            Assert.Equal(0x10008000, relaunch.flags);
            Assert.True(activity.finished);
            Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id, android.os.Process.killedPid);
        }
        finally
        {
            // Resets the shared activity so later tests do not see it as finished.
            activity.finished = false;
        }
    }

    [Fact]
    public void CanvasCardComesBackWhenTheDrawingThreadWaitsOnTheLog()
    {
        var loop = Thread.CurrentThread;
        // Only threads other than the test's loop thread are slowed by 300 ms per log line. A
        // drawing thread that logs is delayed while frames keep running.
        Action<string> slowLog = line => { if (Thread.CurrentThread != loop) Thread.Sleep(300); };
        using (new App(null))
        {
            new GameObject("AsyncUtil").AddComponent<AsyncUtil>();
            Host.Logged += slowLog;
            try
            {
                string json = null;
                byte[] image = null;
                // The callback sets both values. The test pumps frames with RunUntil instead of
                // blocking, so a result that is handed back during frames can arrive.
                CanvasPlugin.drawText("{\"txt\":\"Hi\"}", (j, b) => { json = j; image = b; });
                Assert.True(Host.RunUntil(() => json != null, 5));
                Assert.Contains("\"width\"", json);
                Assert.NotNull(image);
            }
            finally
            {
                Host.Logged -= slowLog;
            }
        }
    }

    [Fact]
    public void SavedUserDataLoadsBackOlderFilesGetDefaultsAndMissingFilesThrow()
    {
        // A fresh GUID in the name keeps runs from reading each other's file.
        string path = Path.Combine(Path.GetTempPath(), "userdata-" + Guid.NewGuid().ToString("N") + ".json");
        try
        {
            ObjectSerializer.SaveObject(new UserData { isFileAccessPromptDenied = true, version = 2 }, path);
            var saved = ObjectSerializer.LoadObject<UserData>(path);
            Assert.True(saved.isFileAccessPromptDenied);
            Assert.Equal(2, saved.version);

            // This file has no version field. Loading it still gives version 1 and a non-null
            // userInfo, so absent fields keep the type's defaults.
            File.WriteAllText(path, "{\"isFileAccessPromptDenied\":true}");
            var older = ObjectSerializer.LoadObject<UserData>(path);
            Assert.Equal(1, older.version);
            Assert.NotNull(older.userInfo);
        }
        finally
        {
            File.Delete(path);
        }
        // The file is gone after the finally block, and loading throws FileNotFoundException
        // instead of returning null.
        Assert.Throws<FileNotFoundException>(() => ObjectSerializer.LoadObject<UserData>(path));
    }

    [Fact]
    public void ChildSearchIsDepthFirstBySubstringAndDeepCloneCopiesNestedData()
    {
        using (new App(null))
        {
            // Tree: Toggle has Background (which holds "Checkmark Icon") and then Checkmark. The
            // search for "Checkmark" returns "Checkmark Icon" because it goes down into Background
            // before it reaches the later sibling, and names match by substring.
            var toggle = new GameObject("Toggle").transform;
            var background = new GameObject("Background").transform;
            background.SetParent(toggle);
            var icon = new GameObject("Checkmark Icon").transform;
            icon.SetParent(background);
            new GameObject("Checkmark").transform.SetParent(toggle);
            Assert.Same(icon, toggle.FindChildRecursiveByName("Checkmark"));
            Assert.Null(toggle.FindChildRecursiveByName("Label"));
        }

        var helmet = new HelmetData { Name = "Helmet", MaterialTypeList = new List<MaterialType> { new MaterialType { MaterialName = "Steel" } } };
        var clone = helmet.DeepClone();
        // Changing the clone's nested material leaves the original at "Steel", so the list items
        // are copied and not shared.
        clone.MaterialTypeList[0].MaterialName = "Wood";
        Assert.Equal("Steel", helmet.MaterialTypeList[0].MaterialName);
        Assert.Equal("Helmet", clone.Name);
        Assert.Throws<ArgumentNullException>(() => ((HelmetData)null).DeepClone());
    }

    [Fact]
    public void TypeSafeEnumMatchesOnlyTheExactName()
    {
        // Only the exact lowercase name matches. "HIDE" and null both give null.
        Assert.Same(TalnoFen.Action.HIDE, TalnoFen.Action.FromString("hide"));
        Assert.Null(TalnoFen.Action.FromString("HIDE"));
        Assert.Null(TalnoFen.Action.FromString(null));
    }

    [Fact]
    public void XapiNeedsEnableEndpointAndBothCredentialsButNoEmail()
    {
        // enable is left false at first, so valid credentials alone do not turn xAPI on. No email
        // is set in any case.
        var config = new XApiConfiguration { endpoint = "http://lrs/xapi/", lrsUser = "a", lrsPassword = "b" };
        Assert.Equal("Basic YTpi", config.GetBase64EncodedCredentials());
        Assert.False(config.IsXapiEnabledAndValid());
        config.enable = true;
        Assert.True(config.IsXapiEnabledAndValid());
        // An empty password makes the configuration invalid again even though enable is true.
        config.lrsPassword = "";
        Assert.False(config.IsXapiEnabledAndValid());
    }

    [Fact]
    public void EquipmentNamesItsFirstMaterialAndRejectsIndexesOutsideTheList()
    {
        var boots = new BootsData { MaterialTypeList = new List<MaterialType>() };
        // An empty material list gives "No Material" instead of throwing.
        Assert.Equal("No Material", boots.GetFirstMaterialName());
        using (new App(null))
        {
            var helmet = new GameObject("Helmet").AddComponent<UnityObjectTest.HelmetData>();
            helmet.MaterialTypeList = new List<MaterialType> { new MaterialType { MaterialName = "Steel" } };
            Assert.Equal("First material: Steel", helmet.GetFirstMaterialName());
            // The list has one entry, so index 1 is out of range and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => helmet.GetMaterialAt(1));
        }
    }
}
