/*
 * Drives the scenario page's download flow through a signed-in App. OpenPage adds scenario 1 to
 * the local list with a zip URL and loads ScenarioScene. Each test then clicks through the headset
 * and checks the Progress slider, the ProgressText label, the action button's label and the
 * scenario's folder. SlowFile serves the real zip in two halves and holds back the second until
 * Release is set, so a download can be watched and cancelled midway. The last test runs
 * ZipExtractor's private coroutine through reflection and reads Host's log lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DownloadTests
{
    /// <summary>
    /// Scenario 1's install folder under persistentDataPath; the tests expect it gone after a
    /// cancel or a delete.
    /// </summary>
    static string Folder => Path.Combine(Application.persistentDataPath, "1");
    /// <summary>
    /// The action button's label, which tells the page's state: Download before install, Launch
    /// after.
    /// </summary>
    static string Action => App.TextOf("ActionButton/Text");
    static bool Visible(string name) => GameObject.Find(name) != null;

    /// <summary>Serves one file: half at once, the rest once Release is set, so a download can be watched and cancelled.</summary>
    sealed class SlowFile : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly byte[] bytes;
        /// <summary>
        /// The test sets this to let every held response send its second half; it stays set, so
        /// later requests are not held.
        /// </summary>
        public readonly ManualResetEventSlim Release = new ManualResetEventSlim();
        public readonly string Url;

        public SlowFile(byte[] bytes)
        {
            this.bytes = bytes;
            // Port 0 lets the OS pick a free port; the probe is stopped so HttpListener can claim
            // that port under its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Url = root + "1.zip";
            // HttpListener prefixes must end in a slash; with the root prefix, any path on this
            // port, including 1.zip, reaches this listener.
            listener.Prefixes.Add(root);
            listener.Start();
            // A background thread, so it never keeps the test process alive; GetContext throws
            // once Dispose closes the listener, which ends the loop through the empty catch.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        // Each request goes to the thread pool because Serve blocks on Release,
                        // and a second request, such as a retry after a cancel, must not queue
                        // behind it.
                        ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                int half = bytes.Length / 2;
                // Announcing the full length up front lets the client compute progress from the
                // first half: about 50%.
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, half);
                ctx.Response.OutputStream.Flush();
                // Waits at most 30 seconds, so an unreleased response still ends.
                Release.Wait(30000);
                ctx.Response.OutputStream.Write(bytes, half, bytes.Length - half);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            // Lets any Serve still waiting finish before the listener is closed.
            Release.Set();
            listener.Close();
        }
    }

    /// <summary>Signs in and opens scenario 1's page, its zip served by a SlowFile (the local list holds the scenario with that URL).</summary>
    static SlowFile OpenPage(App app, string url = null)
    {
        app.SignIn("learner@example.com", "learner123");
        // The real archive is fetched once from the App's server, so SlowFile serves the same
        // bytes at its own URL.
        var slow = new SlowFile(new WebClient().DownloadData(app.Server.Url + "/files/scenarios/1.zip"));
        // When url is given it replaces SlowFile's address, yet a SlowFile is still created and
        // returned, so the using block disposes it.
        Services.LocalScenariosManager.Add(new Models.Scenario
        {
            id = 1, name = "Fire Safety Walkthrough", downloadUrl = url ?? slow.Url, lastPublish = "2026-01-02T03:04:05Z"
        });
        Services.Scenes.Load("ScenarioScene", "id", "1");
        app.Until(() => Visible("ActionButton/Text") && Action == "Download", 15, "the scenario page");
        Host.RunSeconds(1);
        return slow;
    }

    [Fact]
    public void DownloadShowsProgressThenExtractsAndOffersLaunchAndDelete()
    {
        using (var app = new App())
        using (SlowFile slow = OpenPage(app))
        {
            app.Do("click ActionButton");
            // The first half gives about 0.5, so waiting for more than 0.4 lands in the held
            // state.
            app.Until(() => GameObject.Find("Progress").GetComponent<Slider>().value > 0.4f, 10, "half the download");
            float value = GameObject.Find("Progress").GetComponent<Slider>().value;
            Assert.True(value < 1);
            // The label is the slider value truncated to a whole percent: 0.503 gives 50%.
            Assert.Equal((int)(100 * value) + "%", App.TextOf("ProgressText"));
            Assert.True(Visible("CancelButton"));
            Assert.False(GameObject.Find("ActionButton").GetComponent<Button>().interactable);

            slow.Release.Set();
            app.Until(() => Action == "Launch", 15, "Launch");
            // scenario.json in the folder marks a finished extraction.
            Assert.True(File.Exists(Path.Combine(Folder, "scenario.json")));
            Assert.False(Visible("Progress") || Visible("CancelButton"));
            Assert.True(GameObject.Find("ActionButton").GetComponent<Button>().interactable);

            app.Do("click DeleteButton");
            Assert.False(Directory.Exists(Folder));
            Assert.Equal("Download", Action);
            Assert.False(Visible("DeleteButton"));
        }
    }

    [Fact]
    public void CancelDuringDownloadOrExtractionLeavesNoFolder()
    {
        using (var app = new App())
        using (SlowFile slow = OpenPage(app))
        {
            app.Do("click ActionButton");
            app.Until(() => App.TextOf("ProgressText") != "0%", 10, "progress");
            app.Do("click CancelButton");
            Assert.False(Visible("Progress") || Visible("CancelButton"));
            Assert.True(GameObject.Find("ActionButton").GetComponent<Button>().interactable);
            // Sending the late bytes after the cancel checks that they do not create the folder.
            slow.Release.Set();
            Host.RunSeconds(1);
            Assert.False(Directory.Exists(Folder));
            Assert.Equal("Download", Action);

            // A raised entryDelay keeps extraction running long enough to press Cancel while
            // ProgressText reads Extracting...; it goes back to 0 before the asserts.
            com.solravik.zipper.entryDelay = 100;
            // Release is still set, so this second download arrives whole.
            app.Do("click ActionButton");
            app.Until(() => App.TextOf("ProgressText") == "Extracting...", 10, "the extraction");
            app.Do("click CancelButton");
            Host.RunSeconds(2);
            com.solravik.zipper.entryDelay = 0;
            Assert.False(Directory.Exists(Folder));
            Assert.Equal("Download", Action);
        }
    }

    [Fact]
    public void FailedDownloadOffersTheDownloadAgainAndTheNextPressDownloads()
    {
        using (var app = new App())
        using (OpenPage(app, app.Server.Url + "/files/scenarios/99.zip"))
        {
            app.Do("click ActionButton");
            app.Until(() => !Visible("Progress"), 10, "the failed download to end");
            Assert.Equal("Download", Action);
            Assert.True(GameObject.Find("ActionButton").GetComponent<Button>().interactable);
            // wait 1 runs a second of frames after the retry; the page must still be shown.
            app.Do("click ActionButton", "wait 1");
            Assert.True(Visible("ScenarioPage"));
            Assert.Equal("Download", Action);
        }
    }

    [Fact]
    public void ZipExtractorExtractsTheBundledZipAndReportsAFailedSecondExtraction()
    {
        using (var app = new App(null))
        {
            var lines = new List<string>();
            Action<string> log = lines.Add;
            // Host.Logged passes each log line to the handler; finally removes it so no later test
            // adds to this list.
            Host.Logged += log;
            try
            {
                var zip = new GameObject("Zip").AddComponent<ZipExtractor>();
                for (int run = 1; run <= 2; run++)
                {
                    // NonPublic | Instance finds the private method; Invoke returns its
                    // IEnumerator, which StartCoroutine runs on the loop.
                    zip.StartCoroutine((IEnumerator)typeof(ZipExtractor).GetMethod("DownloadZipFile", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(zip, new object[] { "localScenarioZip.zip", "localScenarioExtract" }));
                    // Each run must add exactly one line containing "extract", so run 1 waits for
                    // one such line and run 2 for two.
                    app.Until(() => lines.FindAll(l => l.Contains("extract")).Count == run, 10, "extraction run " + run);
                }
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "localScenarioExtract", "scenario.json")));
                Assert.Contains("extracted to", lines.Find(l => l.Contains("extract")));
                Assert.StartsWith("Error: Failed to extract", lines.FindLast(l => l.Contains("extract")));
            }
            finally
            {
                Host.Logged -= log;
            }
        }
    }
}
