/*
 * End-to-end tests that play scenario 1 through the Iris runtime. Launch signs in, opens the
 * scenario page for id 1, downloads and launches the scenario, then waits until scene s1 is shown.
 * The helpers read runtime state: the objects by id, the %points% variable, the text an object
 * last rendered (read by reflection), and the statements the LRS got. The tests click, drag, aim
 * and press buttons, then check the points, the score, what is visible, parenting, rotation, xAPI
 * statements and re-extraction of the bundled scenario.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TalnoFen;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Casts the runtime object to ImagePlane. Callers pass only ids of visual objects.
    /// </summary>
    static ImagePlane Obj(string id) => (ImagePlane)Iris.currentObjects[id];
    static bool Shown(string id) => Obj(id).gameObject.activeSelf;
    /// <summary>
    /// Returned as text, so the assertions compare strings such as "25".
    /// </summary>
    static string Points => Iris.GetVariableValue("%points%");

    /// <summary>The text a text object last rendered (ObjectData keeps it in its private renderParams).</summary>
    static string Rendered(string id) =>
        ((SimpleJSON.JSONNode)typeof(ObjectData).GetField("renderParams", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Iris.GetObjectById(id)))["txt"].Value;

    /// <summary>
    /// A scene counts as ready only when it is current and its runtime flag bits include FSHOWN.
    /// </summary>
    static bool Ready(string scene) =>
        Iris.currentScene?.id == scene && Iris.mapRuntime.TryGetValue(scene, out int f) && (f & Iris.FSHOWN) != 0;

    /// <summary>Each statement the LRS got, as "verb object-name".</summary>
    static HashSet<string> Statements(App app) => new HashSet<string>(app.Server.Statements()
        .Select(s => s["verb"]["display"]["en-US"] + " " + s["object"]["definition"]["name"]["en-US"]));

    /// <summary>Signs in, downloads scenario 1 on its page and launches it.</summary>
    static void Launch(App app, string email, string password)
    {
        // The label goes from Download to Launch, so each click is made only once the button shows
        // the expected step.
        app.SignIn(email, password);
        Services.Scenes.Load("ScenarioScene", "id", "1");
        app.Until(() => GameObject.Find("ActionButton/Text") != null && App.TextOf("ActionButton/Text") == "Download", 15, "the scenario page");
        app.Do("click ActionButton");
        app.Until(() => App.TextOf("ActionButton/Text") == "Launch", 15, "the download");
        app.Do("click ActionButton");
        app.Until(() => Ready("s1"), 30, "the first scene");
    }

    [Fact]
    public void SampleScenarioRunsHotspotQuestionTimerAndLinkThenLeavesOnConfirmedBack()
    {
        using (var app = new App())
        {
            Launch(app, "learner@example.com", "learner123");
            Assert.StartsWith("Hello trainee! Points: 0.", Rendered("o_status"));
            // Each Info point click adds 10 points. The second click, at 20, makes the bonus
            // appear.
            app.Do("click Info point");
            app.Until(() => Rendered("o_status").Contains("Points: 10."), 5, "the points in the status text");
            Assert.False(Shown("o_bonus"));
            Obj("o_bonus").animateHierarchy(new AnimationData { animType = AnimationData.AnimType.UNDO }); // queued until first shown
            app.Do("click Info point");
            app.Until(() => Shown("o_bonus"), 5, "the bonus at 20 points");
            app.Until(() => Shown("o_hint"), 5, "the hint from the scene timer");

            // Choice 0 is the right answer: the score becomes 100 and the points go from 20 to 25.
            app.Do("click ~question_o_quiz_choice_0");
            Assert.Equal(100, Iris.calcScore());
            Assert.Equal("25", Points);
            app.Until(() => !Shown("o_quiz"), 5, "the answered question hiding");

            // The countdown is between 1 and 19 by now. The status text must show the same value
            // with " s".
            Assert.InRange(int.Parse(Iris.GetVariableValue("%Timer3%")), 1, 19);
            app.Until(() => Rendered("o_status").Contains("Time left: " + Iris.GetVariableValue("%Timer3%") + " s"), 5, "the timer in the text");

            app.Do("click To the loading dock");
            app.Until(() => Ready("s2"), 15, "the second scene");
            app.Until(() => Shown("o_summary"), 5, "the summary");
            // The summary fills in both values, and the pass object shows while the fail object
            // stays hidden.
            Assert.Equal("Points: 25 - Score: 100", Rendered("o_summary"));
            Assert.True(Shown("o_pass"));
            Assert.False(Shown("o_fail"));
            // The note shows at once and hides by itself when its timeout ends.
            app.Do("click Safety note");
            Assert.True(Shown("o_note"));
            app.Until(() => !Shown("o_note"), 5, "the note hiding after its timeout");

            // Back opens a confirm dialog. Only after it is confirmed does the app return to the
            // scenario page, which then offers Launch again.
            app.Do("button Back");
            app.Until(() => GameObject.Find("ConfirmDialog") != null, 5, "the confirm dialog");
            app.Do("click ConfirmButton");
            app.Until(() => GameObject.Find("ActionButton/Text") != null && App.TextOf("ActionButton/Text") == "Launch", 10, "the scenario page");
        }
    }

    [Fact]
    public void CrateDroppedOnTheShelfCountsAndLiftingItOffUndoesIt()
    {
        using (var app = new App())
        {
            Launch(app, "learner@example.com", "learner123");
            ImagePlane crate = Obj("o_crate");
            // A drag: the trigger goes down on the crate, the pointer moves onto the shelf, the trigger comes up.
            app.Do("press Crate", "hover Shelf", "release");
            // The drop shows the placed text, adds 5 points and moves the crate under the shelf's
            // peripheral layer.
            app.Until(() => Shown("o_placed"), 5, "the placed text");
            Assert.Equal("5", Points);
            Assert.Same(Obj("o_shelf").peripheralLayer.transform, crate.transform.parent);

            // Pressing and releasing without moving lifts the crate off. The points go back to 0
            // and the crate returns under its own parent.
            app.Do("press Crate", "release");
            app.Until(() => !Shown("o_placed"), 5, "the placed text hiding");
            Assert.Equal("0", Points);
            Assert.Same(crate.parent.transform, crate.transform.parent);
        }
    }

    [Fact]
    public void ModelCrateLandsOnTheShelfWhileAnotherDragBeginsBeforeItsDropEnds()
    {
        using (var app = new App())
        {
            Launch(app, "learner@example.com", "learner123");
            Iris.GetObjectById("o_crate").src = "crate.glb"; // a model item: its drop ends 500 ms later
            ImagePlane info = Obj("o_info");
            app.Do("press Crate", "hover Shelf", "release");
            // The second drag begins while the crate's drop is still waiting. After a second, info
            // is still the drag item, and the crate's late drop has still counted.
            PelrafenInteractiveComponent.setDragItem(info);
            app.Do("wait 1");
            Assert.Same(info, PelrafenInteractiveComponent.dragObj);
            Assert.True(Shown("o_placed"));
            Assert.Equal("5", Points);
            PelrafenInteractiveComponent.dropDragItem();
            // Dropping info with no zone under it puts it back under its parent.
            Assert.Same(info.parent.transform, info.transform.parent);
        }
    }

    [Fact]
    public void ControllerRaySpinsTheGlobeAndRecenterTurnsTheRigAgainstTheHead()
    {
        using (var app = new App())
        {
            Launch(app, "learner@example.com", "learner123");
            ImagePlane globe = Obj("o_globe");
            // The ray moves across the globe while it is pressed, so the effect layer turns during
            // the drag.
            app.Do("aim 110 0", "press Globe", "aim 116 4", "wait 1");
            Assert.NotEqual(Vector3.zero, globe.effectLayer.transform.localEulerAngles);
            app.Do("release");
            // On release the spin collider turns off and the effect layer resets. The inner model
            // keeps the rotation.
            Assert.False(globe.spinCollider.enabled);
            Assert.True(globe.effectLayer.transform.localEulerAngles == Vector3.zero);
            Assert.NotEqual(Vector3.zero, globe.inner.transform.localEulerAngles);

            app.Do("look 90 0", "recenter");
            // With the head turned to yaw 90, recenter turns the camera base to 270 (360 - 90),
            // checked to within 1 degree.
            Assert.Equal(270f, GameObject.FindGameObjectWithTag("CameraBase").transform.localEulerAngles.y, 1);
        }
    }

    [Fact]
    public void LearnersRunReachesTheLrsAndTheOwnersRunDoesNot()
    {
        // Learner runs first, then owner, each with its own fresh App and server.
        foreach (bool owner in new[] { false, true })
        {
            using (var app = new App())
            {
                Launch(app, owner ? "author@example.com" : "learner@example.com", owner ? "author123" : "learner123");
                app.Do("click ~question_o_quiz_choice_0", "click To the loading dock");
                app.Until(() => Ready("s2"), 15, "the second scene");
                app.Do("click Exit");
                app.Until(() => GameObject.Find("ScenarioPage") != null, 10, "the scenario page");
                if (owner)
                {
                    // The owner's run waits a second and must leave the LRS with no statements.
                    Host.RunSeconds(1);
                    Assert.Empty(app.Server.Statements());
                    continue;
                }
                var expected = new HashSet<string> { "attempted Fire Safety Walkthrough", "answered Which sign means danger?",
                    "experienced Lobby", "experienced Loading Dock", "passed Fire Safety Walkthrough" };
                // The expected set must be a subset, so other statements may also arrive.
                app.Until(() => expected.IsSubsetOf(Statements(app)), 10, "the statements");
                // Single requires exactly one passed statement. It carries raw score 100 and the
                // signed-in email as a mailto mbox.
                var passed = app.Server.Statements().Single(s => (string)s["verb"]["display"]["en-US"] == "passed");
                Assert.Equal(100, (int)passed["result"]["score"]["raw"]);
                Assert.Equal("mailto:learner@example.com", (string)passed["actor"]["mbox"]);
            }
        }
    }

    [Fact]
    public void BundledScenarioIsExtractedAndPlayedAgainOverAnEarlierCopy()
    {
        using (var app = new App(World.BUNDLED_ENTRY))
        {
            // The bundled entry starts the scenario without the list page and extracts it into the
            // persistent data path.
            app.Until(() => GameObject.Find("GoToScenarios") == null && Ready("s1"), 20, "the bundled scenario");
            string dir = Path.Combine(Application.persistentDataPath, "LocalScenarioDataExtracted");
            Assert.True(File.Exists(Path.Combine(dir, "scenario.json")));
            Assert.NotNull(GameObject.Find("ObjectRoot"));

            // This extra file is not part of the scenario. A second extraction must remove it, so
            // files left from an earlier copy do not survive.
            File.WriteAllText(Path.Combine(dir, "stale.txt"), "old");
            Host.LoadScene(World.BUNDLED_ENTRY);
            // Two frames let the reload begin first. Otherwise Until could succeed at once on the
            // s1 state left from the first run.
            Host.RunFrames(2);
            app.Until(() => GameObject.Find("GoToScenarios") == null && Ready("s1"), 20, "the bundled scenario again");
            Assert.False(File.Exists(Path.Combine(dir, "stale.txt")));
        }
    }
}
