/*
 * Tests the project's helpers one by one: bookmark storage in a file and over an LRS, theme colour
 * setters, skybox materials, the confirm and text-input dialogs, camera recentring and panning,
 * and components that follow or place objects relative to the head. Most tests start an App with
 * no scene, build the GameObjects they need by hand, then advance the engine with Host.RunFrames
 * or RunSeconds. The static helpers at the end do the comparing. Yaw and Turn compare angles
 * around the circle, Near compares positions within a millimetre, States lines up a button's
 * colour states, and Done runs frames until a task completes.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TalnoFen;
using TinCan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelperTests
{
    [Fact]
    public void BookmarksPersistInTheirFileAndAStalePublishDateDropsThem()
    {
        using (var app = new App(null))
        {
            string file = Path.Combine(app.Dir, "bookmarks.json");
            var mark = new BookMarkScenarioDataSharable { scenarioId = "7", publishDate = "2026-01-02", lastSceneId = "s2" };
            var marks = new BookMarksManager(file);
            marks.AddBookMark(mark);
            // Changing the object after adding it must not reach the saved entry: the reread still
            // holds s2.
            mark.lastSceneId = "changed later";
            marks.AddBookMark(new BookMarkScenarioDataSharable { scenarioId = "8", publishDate = "2026-01-01" });
            // A mark with no publish date; the test expects it not to count as available for a
            // null date.
            marks.AddBookMark(new BookMarkScenarioDataSharable { scenarioId = "9" });

            var reread = new BookMarksManager(file);
            Assert.True(reread.IsBookMarksAvailable("7", "2026-01-02"));
            Assert.Equal("s2", reread.bookMarksDict["7"].lastSceneId);
            // A publish date other than the stored one makes the mark unavailable.
            Assert.False(reread.IsBookMarksAvailable("7", "2026-02-01"));
            Assert.False(reread.IsBookMarksAvailable("9", null));
            reread.RemoveBookMark("8");
            // Removing only 8 leaves nothing, so the test expects the failed checks for 7 and 9 to
            // have dropped those marks from the file too.
            Assert.Empty(new BookMarksManager(file).bookMarksDict);
        }
    }

    [Fact]
    public void LrsBookmarkIsSavedReadAndDeletedAndBadCredentialsAreRefused()
    {
        using (var app = new App(null))
        {
            string url = app.Server.Url + "/xapi/", activity = "http://example.com/scenarios/7";
            var agent = new Agent { mbox = "mailto:learner@example.com" };
            var mark = new BookMarkScenarioDataSharable { scenarioId = "7", publishDate = "2026-01-02", lastSceneId = "s2" };
            // Basic builds an HTTP Basic Authorization value from a user:password pair.
            using (var lrs = new XAPIBookmarksHandler(url, Basic("lrs-user:lrs-pass")))
            {
                // Done runs frames until the request completes, so replies handled on the loop can
                // arrive.
                Done(app, lrs.SaveBookmark(activity, agent, mark));
                Assert.Equal("s2", Done(app, lrs.GetBookmarkData(activity, agent)).lastSceneId);
                Done(app, lrs.DeleteBookmark(activity, agent));
                // After a delete, reading gives null rather than throwing.
                Assert.Null(Done(app, lrs.GetBookmarkData(activity, agent)));
                string tagged = activity + "?part=1&step=2#intro";
                // The activity is stored under its whole string, query and fragment included:
                // changing one query value finds nothing.
                Done(app, lrs.SaveBookmark(tagged, agent, mark));
                Assert.Null(Done(app, lrs.GetBookmarkData(activity + "?part=1&step=3#intro", agent)));
                Assert.Equal("s2", Done(app, lrs.GetBookmarkData(tagged, agent)).lastSceneId);
            }
            using (var wrong = new XAPIBookmarksHandler(url, Basic("lrs-user:nope")))
            {
                // With wrong credentials, saving throws HttpRequestException while reading just
                // gives null.
                Assert.Throws<HttpRequestException>(() => Done(app, wrong.SaveBookmark(activity, agent, mark)));
                Assert.Null(Done(app, wrong.GetBookmarkData(activity, agent)));
            }
        }
    }

    [Fact]
    public void ImageSceneWithoutItsImageFilePlaysAndEndsUnheardDuringALink()
    {
        using (var app = new App(null))
        {
            // The App works on its own copy of StreamingAssets in a temp folder, so deleting
            // scene1.jpg here leaves the bundled files untouched.
            string zip = Path.Combine(Application.streamingAssetsPath, "CVRLocalData", "scenario.zip");
            using (var archive = System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Update))
            {
                archive.GetEntry("scene1.jpg").Delete();
            }
            Host.LoadScene(World.BUNDLED_ENTRY);
            // The first scene must still start playing without its image.
            app.Until(() => UnityEngine.Object.FindObjectOfType<ImageSkybox>()?.IsPlaying() == true, 20, "the scene without its image");

            string fault = null;
            // Catches any log line from ImageSkybox.Update while the first sphere fades out after
            // the link.
            Action<string> log = line => { if (line.Contains("ImageSkybox.Update")) fault = line; };
            Host.Logged += log;
            var first = UnityEngine.Object.FindObjectOfType<ImageSkybox>();
            app.Do("click To the loading dock");
            first.Jump(60);
            // first == null uses UnityEngine.Object's overloaded equality, which turns true once
            // the object is destroyed.
            app.Until(() => first == null, 10, "the first sphere to fade");
            Host.Logged -= log;
            Assert.Null(fault);
        }
    }

    [Fact]
    public void ThemeColoursEverySetterKindWithItsElevationAlpha()
    {
        using (var app = new App(null))
        {
            // The theme is set before any setter exists; the single frame at the end lets every
            // setter apply it.
            var manager = new GameObject("Theme").AddComponent<CVRUIThemeManager>();
            var theme = new CVRUIThemeData { primary = new Color(0.1f, 0.2f, 0.3f, 1), primaryVariant = new Color(0.2f, 0.2f, 0.2f, 1),
                secondary = new Color(0.9f, 0.6f, 0.1f, 1), backgroundBase = new Color(0.3f, 0.3f, 0.3f, 1), error = Color.red };
            manager.SetTheme(theme);
            var panel = Add<Image>("Panel");
            var bg = panel.gameObject.AddComponent<ThemeColorSetterBG>();
            bg.colorType = ColorType.SECONDARY;
            // LEVEL3 gives the panel's secondary colour an alpha of 0.3.
            bg.elevationLevel = EelevationLevel.LEVEL3;
            var label = Add<TextMeshProUGUI>("Label");
            label.gameObject.AddComponent<ThemeColorSetterText>().colorType = ColorType.ERROR;
            var button = Add<Button>("Button");
            button.gameObject.AddComponent<ThemeColorSetterButton>().colorType = ColorType.PRIMARY;
            var toggle = Add<Toggle>("Toggle");
            var check = Add<Image>("Checkmark");
            check.transform.SetParent(toggle.transform);
            // The toggle's states use white, and its child Checkmark image gets white at 0.4.
            toggle.gameObject.AddComponent<ThemeColorSetterToggle>().colorType = ColorType.WHITE;
            var input = Add<TMP_InputField>("Input");
            input.gameObject.AddComponent<ThemeColorSetterInputField>().colorType = ColorType.PRIMARY_VARIENT;
            var heading = Add<Toggle>("Heading");
            // The drop-down toggle's states use alphas 0, 0.4 and 0.5 instead of the button's 0.4,
            // 0.8 and 0.6.
            heading.gameObject.AddComponent<ThemeColorSetterToggleDropDown>().colorType = ColorType.BACKGROUND_BASE;
            Host.RunFrames(1);

            Assert.Equal(Alpha(theme.secondary, 0.3f), panel.color);
            Assert.Equal(Color.red, label.color);
            Assert.Equal(States(theme.primary, 0.4f, 0.8f, 0.6f), States(button.colors));
            Assert.Equal(States(Color.white, 0.4f, 0.8f, 0.6f), States(toggle.colors));
            Assert.Equal(Alpha(Color.white, 0.4f), check.color);
            Assert.Equal(Alpha(theme.primaryVariant, 0.5f), input.selectionColor);
            Assert.Equal(States(theme.backgroundBase, 0, 0.4f, 0.5f), States(heading.colors));

            // A new theme does not repaint existing setters; only RefreshAll does.
            manager.SetTheme(new CVRUIThemeData { secondary = Color.blue });
            Assert.Equal(Alpha(theme.secondary, 0.3f), panel.color);
            manager.RefreshAll();
            Assert.Equal(Alpha(Color.blue, 0.3f), panel.color);
        }
    }

    [Fact]
    public void BackdropGetsTheMonoOrStereoMaterialAndNextPreviousCycle()
    {
        using (var app = new App(null))
        {
            var sky = new GameObject("SkyboxManager").AddComponent<SkyboxManager>();
            sky.skyboxMonoMat = new Material();
            sky.skyboxStereoMat = new Material();
            var first = new SkyboxData { texture = new Texture2D(8, 8), isStereo = true, rotation = 90 };
            // The setter applies its data on the next frame; stereo data selects skyboxStereoMat.
            new GameObject("Setter").AddComponent<SkyboxSetter>().skyboxData = first;
            Host.RunFrames(1);
            Shown(sky, first);

            // Three entries, only index 1 stereo, with rotations 0, 10 and 20.
            var data = new SkyboxData[3];
            for (int i = 0; i < 3; i++)
            {
                data[i] = new SkyboxData { texture = new Texture2D(8, 8), isStereo = i == 1, rotation = 10 * i };
            }
            var changer = new GameObject("Changer").AddComponent<SkyboxChanger>();
            changer.skyboxData = data;
            // Previous from the start wraps to the last entry, then Next from the last wraps to 0.
            changer.Previous();
            Shown(sky, data[2]);
            changer.Next();
            Shown(sky, data[0]);
            changer.Next();
            Shown(sky, data[1]);
            // Two steps back from 1 pass 0 and wrap to 2.
            changer.Previous();
            changer.Previous();
            Shown(sky, data[2]);

            // Replacing RenderSettings.skybox by hand, then calling ApplyLastSettings, must
            // restore the last data shown.
            RenderSettings.skybox = new Material();
            sky.ApplyLastSettings();
            Shown(sky, data[2]);
        }
    }

    [Fact]
    public void ConfirmDialogCallsOnlyTheLatestCallbacksAndKeepsTheMessageWhenNoneIsGiven()
    {
        using (var app = new App(null))
        {
            var dialog = new GameObject("Dialog").AddComponent<CVRUI_ConfirmDialog>();
            dialog.text = Add<TextMeshProUGUI>("Text");
            dialog.txtPositiveButton = Add<TextMeshProUGUI>("Positive");
            dialog.txtNegativeButton = Add<TextMeshProUGUI>("Negative");
            string calls = "";
            dialog.Setup("Delete it?", () => calls += "old yes;", () => calls += "old no;", "Delete", "Keep");
            // The second Setup replaces both callbacks. Its null message keeps the old text, and
            // its omitted labels fall back to Yes and No.
            dialog.Setup(null, () => calls += "yes;", () => calls += "no;");
            dialog.OnPositiveClick();
            dialog.OnNegativeClick();
            Assert.Equal("yes;no;", calls);
            Assert.Equal("Delete it?", dialog.text.text);
            Assert.Equal("Yes No", dialog.txtPositiveButton.text + " " + dialog.txtNegativeButton.text);
        }
    }

    [Fact]
    public void TextInputDialogConfirmsOnlyAValidEmailAndKeepsCancelHandlers()
    {
        using (var app = new App(null))
        {
            var input = Add<TMP_InputField>("InputField");
            // EmailAddress makes the dialog validate the text; later, with Standard content, any
            // text is confirmed.
            input.contentType = TMP_InputField.ContentType.EmailAddress;
            var field = new GameObject("Field");
            // The TMP input is a child of the object carrying PelrafenInputField; the test expects
            // the dialog to read the text through that component.
            input.transform.SetParent(field.transform);
            var dialog = new GameObject("Dialog").AddComponent<CVRUI_TextInputDialog>();
            dialog.text = Add<TextMeshProUGUI>("Text");
            dialog.txtInputField = field.AddComponent<PelrafenInputField>();
            dialog.txtInputField.errorText = Add<TextMeshProUGUI>("Error");
            string confirmed = null;
            bool cancelled = false;
            // Subscribed before Setup; the test expects Setup to keep this handler.
            dialog.OnCancel += () => cancelled = true;
            dialog.Setup("Your email", text => confirmed = text);

            // No dot after the domain: rejected with an error message and no callback.
            input.text = "lee@example";
            dialog.OnPositiveClick();
            Assert.Null(confirmed);
            Assert.Equal("Enter a valid email", dialog.txtInputField.errorText.text);
            input.text = "lee@example.com";
            dialog.OnPositiveClick();
            Assert.Equal("lee@example.com", confirmed);
            input.contentType = TMP_InputField.ContentType.Standard;
            input.text = "no at sign";
            dialog.OnPositiveClick();
            Assert.Equal("no at sign", confirmed);
            dialog.OnNegativeClick();
            Assert.True(cancelled);
        }
    }

    [Fact]
    public void BackInThePlayerPausesBehindTheDialogWhichResumesOnCancelAndLeavesOnConfirm()
    {
        using (var app = new App(World.BUNDLED_ENTRY))
        {
            app.Until(() => UnityEngine.Object.FindObjectOfType<ImageSkybox>()?.IsPlaying() == true, 20, "the bundled scenario");
            app.Do("button Back");
            app.Until(() => GameObject.Find("ConfirmDialog") != null, 5, "the dialog");
            // An open dialog pauses the scenario; Cancel must unpause it and close the dialog.
            Assert.True(Iris.scenarioIsPaused);
            app.Do("click CancelButton");
            Assert.False(Iris.scenarioIsPaused);
            Assert.Null(GameObject.Find("ConfirmDialog"));

            app.Do("button Back");
            app.Until(() => GameObject.Find("ConfirmDialog") != null, 5, "the dialog");
            // Confirming leaves the player for the scenario page.
            app.Do("click ConfirmButton");
            app.Until(() => GameObject.Find("ScenarioPage") != null, 10, "the scenario page");
        }
    }

    [Fact]
    public void RecenterTurnsTheRigAndSphereThenLookPansTheShortWayOverASecond()
    {
        using (var app = new App(null))
        {
            Transform head, rig = Rig(out head);
            head.localEulerAngles = new Vector3(0, 90, 0);
            rig.localEulerAngles = new Vector3(0, 20, 0);
            var sphere = new GameObject("Sphere") { tag = "OldSceneSphere" }.transform;
            sphere.localEulerAngles = new Vector3(0, 10, 0);
            var recenter = new GameObject("CameraRecenter").AddComponent<CameraRecenter>();
            // The head starts at world yaw 110 (local 90 plus rig 20). Recentring turns it to -30,
            // a change of -140, and the sphere turns by the same -140: from 10 to -130.
            recenter.default_yaw = 30;
            recenter.PicoRecenter();
            Host.RunFrames(2);
            Yaw(20, rig);
            Host.RunSeconds(0.2f);
            Yaw(-30, head); // scenario yaws are negated in Unity, as ImagePrefab places objects
            Yaw(-130, sphere);
            typeof(CameraRecenter).GetMethod("ZeroOutCamera", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(recenter, null);
            Yaw(0, rig);
            // Turn compares modulo 360, so -370 matches a yaw of 350.
            Yaw(-370, sphere); // turned by the base's step, so the sphere keeps its own 10

            // The first pan reaches 45 within about a second. Halfway through the next pan to -170
            // (that is 190), the head must be 30 to 150 degrees past 45. That holds on the short
            // way, +145, whose midpoint is +72.5. The long way, -215, would be at -107.5.
            Iris.look(45f);
            Host.RunSeconds(1.1f);
            Yaw(45, head);
            Iris.look(-170f);
            Host.RunSeconds(0.5f);
            Assert.InRange(Turn(45, head.eulerAngles.y), 30, 150);
            Host.RunSeconds(0.6f);
            Yaw(-170, head);
        }
    }

    [Fact]
    public void CameraCacheWaitsUntilTheTaggedObjectHoldsACamera()
    {
        using (var app = new App(null))
        {
            var head = new GameObject("Head") { tag = "MainCamera" };
            var cache = new GameObject("CameraCache").AddComponent<CameraCache>();
            Host.RunFrames(2);
            // The tagged object has no Camera yet, so the cache stays empty but keeps looking on
            // later frames.
            Assert.Null(cache.MainCamera);
            var cam = head.AddComponent<Camera>();
            Host.RunFrames(1);
            Assert.Same(cam, cache.MainCamera);
        }
    }

    [Fact]
    public void FollowKeepsTheTargetAtTheHeadSnappingItsHeadingOnceThenEasing()
    {
        using (var app = new App(null))
        {
            Transform head, rig = Rig(out head);
            head.position = new Vector3(1, 1.6f, 2);
            head.localEulerAngles = new Vector3(0, 90, 0);
            var hud = new GameObject("Hud").transform;
            var follow = new GameObject("Follow").AddComponent<Follow>();
            follow.targetRoot = hud;
            follow.Y_Offset = -0.5f;
            follow.angleThreshold = 10;
            // With the head at (1, 1.6, 2), a Y_Offset of -0.5 puts the HUD at (1, 1.1, 2), and
            // its heading snaps to the head's 90.
            Host.RunFrames(1);
            Near(new Vector3(1, 1.1f, 2), hud.position);
            Yaw(90, hud);

            head.localEulerAngles = new Vector3(0, 95, 0);
            // A 5 degree turn is under angleThreshold 10, so the heading stays at 90.
            Host.RunFrames(1);
            Yaw(90, hud);
            head.localEulerAngles = new Vector3(0, 180, 0);
            head.position = new Vector3(3, 1.6f, 2);
            // After a 90 degree turn the position follows at once, while the heading only eases
            // part of the way within one frame.
            Host.RunFrames(1);
            Near(new Vector3(3, 1.1f, 2), hud.position);
            Assert.InRange(hud.eulerAngles.y, 90.5f, 95);

            // With stopAfterInit set, the HUD no longer follows the head.
            follow.stopAfterInit = true;
            head.position = new Vector3(5, 1.6f, 2);
            Host.RunFrames(1);
            Near(new Vector3(3, 1.1f, 2), hud.position);
        }
    }

    [Fact]
    public void PlacementPutsTargetsAheadOfTheViewAlongItsHeadingOnlyWhenTold()
    {
        using (var app = new App(null))
        {
            var panel = new GameObject("Panel").transform;
            var place = new GameObject("Placement").AddComponent<ObjectPlacement>();
            place.targetRoot = panel;
            place.Y_Offset = 0.2f;
            place.Z_Offset = 2;
            Host.RunFrames(1);
            // Without a rig, nothing is placed or re-parented.
            Assert.Null(panel.parent);

            Transform head, rig = Rig(out head);
            head.position = new Vector3(0, 1.5f, 0);
            head.localEulerAngles = new Vector3(30, 90, 0);
            var tipParent = new GameObject("TipParent").transform;
            var tip = new GameObject("Tip").transform;
            tip.SetParent(tipParent);
            tip.gameObject.AddComponent<PlaceInfrontOfCamera>().offset = new Vector3(0, 0, 1);
            Host.RunFrames(1);
            // Pitch is ignored: 2 ahead along the heading (+x at yaw 90), plus 0.2 up from 1.5,
            // gives (2, 1.7, 0), facing +x.
            Near(new Vector3(2, 1.7f, 0), panel.position);
            Near(Vector3.right, panel.forward);
            // The tip is 1 ahead at head height and keeps its own parent.
            Near(new Vector3(1, 1.5f, 0), tip.position);
            Assert.Same(tipParent, tip.parent);

            head.position = new Vector3(1, 1.5f, 1);
            head.localEulerAngles = new Vector3(0, 180, 0);
            Host.RunFrames(1);
            // Moving the head does not move the panel until TriggerReset. After it, the panel goes
            // to (1, 1.5, 1) plus 2 along -z plus 0.2 up: (1, 1.7, -1).
            Near(new Vector3(2, 1.7f, 0), panel.position);
            place.TriggerReset();
            Host.RunFrames(1);
            Near(new Vector3(1, 1.7f, -1), panel.position);
        }
    }

    /// <summary>
    /// Builds the tagged objects the camera code looks for: a CameraBase rig with a MainCamera
    /// child that carries Camera and CameraPanner, plus CameraCache and AsyncUtil. The head comes
    /// back through out.
    /// </summary>
    static Transform Rig(out Transform head)
    {
        var rig = new GameObject("CameraBase") { tag = "CameraBase" };
        var cam = new GameObject("CenterEyeAnchor") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraPanner>();
        cam.transform.SetParent(rig.transform, false);
        new GameObject("CameraCache").AddComponent<CameraCache>();
        new GameObject("AsyncUtil").AddComponent<AsyncUtil>();
        head = cam.transform;
        return rig.transform;
    }

    static T Add<T>(string name) where T : Component
    {
        // A RectTransform first, as UI components need.
        return new GameObject(name, typeof(RectTransform)).AddComponent<T>();
    }

    static Color Alpha(Color c, float a)
    {
        c.a = a;
        return c;
    }

    /// <summary>
    /// Alphas for the normal, highlighted and pressed states, in the order States(ColorBlock) reads
    /// them.
    /// </summary>
    static Color[] States(Color c, float normal, float highlighted, float pressed)
    {
        return new[] { Alpha(c, normal), Alpha(c, highlighted), Alpha(c, pressed) };
    }

    static Color[] States(ColorBlock b)
    {
        return new[] { b.normalColor, b.highlightedColor, b.pressedColor };
    }

    static void Shown(SkyboxManager sky, SkyboxData data)
    {
        Assert.Same(data.isStereo ? sky.skyboxStereoMat : sky.skyboxMonoMat, RenderSettings.skybox);
        Assert.Same(data.texture, RenderSettings.skybox.GetTexture("_MainTex"));
        // The rotation must reach the material's _Rotation float unchanged.
        Assert.Equal(data.rotation, RenderSettings.skybox.GetFloat("_Rotation"));
    }

    static void Yaw(float expected, Transform t)
    {
        // Allows 0.05 degrees either way around the circle.
        Assert.InRange(Turn(expected, t.eulerAngles.y), -0.05f, 0.05f);
    }

    static float Turn(float from, float to)
    {
        // Signed shortest difference in [-180, 180). From 350 to 10: -340 % 360 is -340, +540
        // gives 200, % 360 gives 200, and -180 gives 20.
        return ((to - from) % 360 + 540) % 360 - 180;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Within a millimetre; the actual position is printed on failure.
        Assert.True(Vector3.Distance(expected, actual) < 0.001f, actual.ToString());
    }

    static string Basic(string userPassword)
    {
        return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userPassword));
    }

    static void Done(App app, Task task)
    {
        app.Until(() => task.IsCompleted, 10, "the LRS");
        // GetResult rethrows the task's own exception, not an AggregateException, so
        // Assert.Throws<HttpRequestException> can match it.
        task.GetAwaiter().GetResult();
    }

    static T Done<T>(App app, Task<T> task)
    {
        Done(app, (Task)task);
        // The task has already completed, so Result returns without blocking.
        return task.Result;
    }
}
