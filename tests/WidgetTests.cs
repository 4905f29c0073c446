/*
 * Unit checks of individual UI and input widgets, each built by hand in a host with no scene
 * loaded and with real time switched off. Go creates the bare objects, each test wires the
 * component fields itself, and the host then steps frames or seconds before transforms, colours,
 * texts and callback counts are read. Where a component keeps its state private, reflection sets
 * or clears it first. The controller test disconnects every device it connected in finally, so
 * devices don't carry over into later tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Models;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

public class WidgetTests
{
    static App Open()
    {
        // Passing null starts no scene, so each test builds only the objects it needs. RealTime is
        // turned off before any RunSeconds call.
        var app = new App(null);
        Host.RealTime = false;
        return app;
    }

    static GameObject Go(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // With a null parent, the object stays at the scene root.
        go.transform.SetParent(parent);
        return go;
    }

    [Fact]
    public void CarouselShiftsEveryDotOneStepAndWrapsTheDotLeavingTheEnd()
    {
        using (Open())
        {
            var carousel = Go("Carousel").AddComponent<ScrollCarousel>();
            // Five dots 25 units apart around 0. After two frames the middle one, index 2, has the
            // selected look (scale 1.2, blue disabled colour) and index 3 is grey.
            carousel.dots = new[] { -50f, -25f, 0f, 25f, 50f }.Select(x =>
            {
                var dot = Go("Dot" + x, carousel.transform).AddComponent<Button>();
                dot.transform.localPosition = new Vector3(x, 0, 0);
                return dot;
            }).ToArray();
            Host.RunFrames(2);
            Assert.Equal(1.2f, carousel.dots[2].transform.localScale.x, 3);
            Assert.Equal(Color.blue, carousel.dots[2].colors.disabledColor);
            Assert.Equal(Color.gray, carousel.dots[3].colors.disabledColor);

            // One Next moves every dot left by 25, so -50, -25, 0, 25, 50 become -75, -50, -25, 0,
            // 25. Index 3, now at 0, takes the selected look.
            carousel.Next(false);
            Host.RunSeconds(0.3f);
            carousel.Next(false);   // ignored: a shift is under way
            Host.RunSeconds(1);
            float[] expected = { -75, -50, -25, 0, 25 };
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(expected[i], carousel.dots[i].transform.localPosition.x);
            }
            Assert.Equal(Color.blue, carousel.dots[3].colors.disabledColor);
            Assert.Equal(1.2f, carousel.dots[3].transform.localScale.x);

            // A further step would put dot 0 at -100. Instead it wraps to the far end at 75, while
            // dot 1 moves from -50 to -75.
            carousel.Next(false);
            Host.RunSeconds(1);
            Assert.Equal(75f, carousel.dots[0].transform.localPosition.x);
            Assert.Equal(-75f, carousel.dots[1].transform.localPosition.x);
        }
    }

    [Fact]
    public void PoolReusesReturnedObjectsAndDestroysOnesFromAnotherPool()
    {
        using (Open())
        {
            var prefab = Go("Ball");
            var pool = Go("Pool").AddComponent<SimpleObjectPool>();
            var other = Go("OtherPool").AddComponent<SimpleObjectPool>();
            pool.prefab = other.prefab = prefab;

            // A returned object is parked inactive under its pool, and the next GetObject hands
            // the same one back, active and detached.
            GameObject ball = pool.GetObject();
            pool.ReturnObject(ball);
            Assert.False(ball.activeSelf);
            Assert.Same(pool.transform, ball.transform.parent);
            Assert.Same(ball, pool.GetObject());
            Assert.True(ball.activeSelf);
            Assert.Null(ball.transform.parent);

            // Returning an object to a pool that did not make it destroys it. Unity destroys
            // objects at the end of a frame, so the check comes after one frame.
            other.ReturnObject(ball);
            Host.RunFrames(1);
            Assert.True(ball == null);
        }
    }

    /// <summary>
    /// Builds a TMP_Dropdown with a tracker and an inactive template that carries a detector.
    /// TMP_Dropdown copies the template into a "Dropdown List" object when it opens, so the
    /// detector's copy runs inside the open list and reports to the tracker.
    /// </summary>
    static DropDownOpenStateTracker Dropdown(string name)
    {
        var go = Go(name);
        var dropdown = go.AddComponent<TMP_Dropdown>();
        var tracker = go.AddComponent<DropDownOpenStateTracker>();
        tracker.targetDropDown = dropdown;
        var template = new GameObject("Template");
        dropdown.template = template.AddComponent<RectTransform>();
        template.transform.SetParent(go.transform);
        template.SetActive(false);
        var detector = template.AddComponent<DropDownOpenDetector>();
        detector.targetDropDown = dropdown;
        detector.tracker = tracker;
        return tracker;
    }

    [Fact]
    public void DropdownTrackersFollowTheOpenListAndTheCollectionClosesTheOthers()
    {
        using (var app = Open())
        {
            var sort = Dropdown("SortDropdown");
            var category = Dropdown("CategoryDropdown");
            var collection = Go("Dropdowns").AddComponent<DropDownCollection>();
            collection.dropDownTrackers = new[] { sort, category };

            app.Do("click SortDropdown", "click CategoryDropdown");
            Assert.True(sort.IsOpen && category.IsOpen);
            // The event's selected object is the open list of category, so CloseOthers keeps
            // category open and closes sort.
            var data = new BaseEventData(null) { selectedObject = category.transform.Find("Dropdown List").gameObject };
            collection.CloseOthers(data);
            Host.RunFrames(1);
            Assert.False(sort.IsOpen);
            Assert.True(category.IsOpen);

            // Toggle on an open dropdown closes it after a frame.
            category.Toggle();
            Host.RunFrames(1);
            Assert.False(category.IsOpen);

            app.Do("click SortDropdown", "click CategoryDropdown");
            collection.CloseAll();
            Host.RunFrames(1);
            Assert.False(sort.IsOpen || category.IsOpen);
        }
    }

    [Fact]
    public void DropdownUtilsSelectOptionsByExactTextWithOrWithoutNotifying()
    {
        using (Open())
        {
            var dropdown = Go("Sort").AddComponent<TMP_Dropdown>();
            dropdown.options = new[] { "Name", "Views", "Date" }.Select(o => new TMP_Dropdown.OptionData(o)).ToList();
            int notified = 0;
            dropdown.onValueChanged.AddListener(i => notified++);

            // Without the flag, SetValue changes the value without notifying listeners; passing
            // true fires onValueChanged once.
            TMPDropdownUtils.SetValue("Views", dropdown);
            Assert.Equal("Views", TMPDropdownUtils.GetCurrentValue(dropdown));
            Assert.Equal(0, notified);
            TMPDropdownUtils.SetValue("Date", dropdown, true);
            Assert.Equal(1, notified);
            // Matching is case-sensitive: "date" matches nothing, and the value stays at index 2.
            TMPDropdownUtils.SetValue("date", dropdown, true);
            Assert.Equal(2, dropdown.value);
            // An index past the last option and a null dropdown both give an empty string.
            Assert.Equal("", TMPDropdownUtils.GetValueAtIndex(3, dropdown));
            Assert.Equal("", TMPDropdownUtils.GetValueAtIndex(0, null));
        }
    }

    static ScenarioItem ListItem()
    {
        var go = Go("Item");
        TextMeshProUGUI Label(string name) => Go(name, go.transform).AddComponent<TextMeshProUGUI>();
        var item = go.AddComponent<ScenarioItem>();
        item.button = go.AddComponent<Button>();
        item.thumbnail = go.AddComponent<Image>();
        (item.company, item.title, item.description, item.views) = (Label("Company"), Label("Title"), Label("Description"), Label("Views"));
        return item;
    }

    [Fact]
    public void ScenarioItemShowsTheScenarioAndOpensItWhenTheTriggerIsReleasedOverIt()
    {
        using (var app = Open())
        {
            // Registers ScenarioScene as a loader that only creates a marker object, so the test
            // can tell when the scene was opened.
            Host.RegisterScene("ScenarioScene", () => Go("ScenarioPageShown"));
            Go("VRControls");
            var item = ListItem();
            // The company text is set beforehand. Setup with a scenario that has no company must
            // leave it as it is.
            item.company.text = "unknown";
            Host.RunFrames(1);
            item.Setup(new Scenario { id = 7, name = "Fire Drill", description = "Exit safely", viewCount = 1500 });
            // A view count of 1500 is shown as 1.5K.
            Assert.Equal("1.5K views", item.views.text);
            Assert.Equal("unknown", item.company.text);

            // Pressing the trigger alone opens nothing. Only a click on the item loads
            // ScenarioScene, with the id and the scenario as JSON in the scene parameters.
            app.Do("button PrimaryIndexTrigger", "wait 0.1");
            Assert.Null(GameObject.Find("ScenarioPageShown"));
            app.Do("click Item");
            app.Until(() => GameObject.Find("ScenarioPageShown") != null, 2, "the scenario scene");
            Assert.Equal("7", Services.Scenes.GetParam("id"));
            Assert.Equal("Fire Drill", JsonUtility.FromJson<Scenario>(Services.Scenes.GetParam("scenario")).name);
        }
    }

    [Fact]
    public void HoveringAListItemGreysAndEnlargesItUntilThePointerLeaves()
    {
        using (var app = Open())
        {
            // Uses the real prefab from Resources, so the hover behaviour is whatever the prefab
            // is wired with.
            var item = Object.Instantiate((GameObject)Resources.Load("ScenarioItem"));
            item.name = "Item";
            var thumbnail = item.transform.Find("Container/Thumbnail").GetComponent<Image>();
            Host.RunFrames(1);

            // Hovering turns the thumbnail grey and scales the item to 1.03 by 1.06. Leaving
            // restores white and scale one.
            app.Do("hover Item");
            Assert.Equal(Color.gray, thumbnail.color);
            Assert.Equal(1.03f, item.transform.localScale.x, 4);
            Assert.Equal(1.06f, item.transform.localScale.y, 4);
            app.Do("leave Item");
            Assert.Equal(Color.white, thumbnail.color);
            Assert.Equal(Vector3.one, item.transform.localScale);
        }
    }

    [Fact]
    public void FadeOutCallsOnlyTheLatestCallbackOnceWhenOpaqueAndFadeInClears()
    {
        using (Open())
        {
            var go = Go("FadeTransition");
            var image = go.AddComponent<Image>();
            image.color = new Color(0, 0, 0, 0);
            var fade = go.AddComponent<SceneFadeTransition>();
            int first = 0, second = 0;
            // The second fadeOut's callback replaces the first, so only the latest one is ever
            // called.
            fade.fadeOut(() => first++);
            fade.fadeOut(() => second++);

            // At 0.4 s no callback has run. By 0.7 s the second has run once, the first never, and
            // the image is fully opaque.
            Host.RunSeconds(0.4f);
            Assert.Equal(0, second);
            Host.RunSeconds(0.3f);
            Assert.Equal(0, first);
            Assert.Equal(1, second);
            Assert.Equal(1f, image.color.a);

            // fadeIn brings alpha back to 0 within 0.75 s without calling the stored callback
            // again.
            fade.fadeIn();
            Host.RunSeconds(0.75f);
            Assert.Equal(0f, image.color.a);
            Assert.Equal(1, second);
        }
    }

    /// <summary>
    /// Fixes the preferred height and exposes OnPopulateMesh, so the test can run the trimming pass
    /// directly.
    /// </summary>
    class ShortText : TextEllipsis
    {
        public override float preferredHeight { get { return 20f; } }   // one line
        public void Rebuild() { OnPopulateMesh(new VertexHelper()); }
    }

    [Fact]
    public void EllipsisTrimsTextThatDoesNotFitDownToTheDotsAndLeavesEmptyTextEmpty()
    {
        using (Open())
        {
            var label = Go("Label").AddComponent<RectTransform>().gameObject.AddComponent<ShortText>();
            // The height of 0 is below the 20 units one line needs, so no text fits.
            label.rectTransform.sizeDelta = new Vector2(100, 0);   // a collapsed layout
            foreach (string start in new[] { "Hi!", "" })
            {
                label.text = start;
                // Trimming can take several rebuild passes. After five passes, non-empty text must
                // end as "..." and empty text must stay empty.
                for (int pass = 0; pass < 5; pass++)
                {
                    label.Rebuild();
                    Host.RunFrames(1);
                }
                Assert.Equal(start == "" ? "" : "...", label.text);
            }
        }
    }

    [Fact]
    public void ControllerObjectsShowOnlyWhileTheirControllerIsConnected()
    {
        // Tracks every device this test connects, so finally can disconnect them even if an
        // assertion fails.
        var connected = new List<InputDevice>();
        try
        {
            using (Open())
            {
                var rig = Go("VRControls");
                var handler = rig.AddComponent<ControllerPresenseHandler>();
                var left = Go("LeftHand Controller", rig.transform).AddComponent<XRBaseController>().gameObject;
                var right = Go("RightHand Controller", rig.transform).AddComponent<XRBaseController>().gameObject;
                InputDeviceCharacteristics L = InputDeviceCharacteristics.Left, R = InputDeviceCharacteristics.Right,
                    C = InputDeviceCharacteristics.Controller;
                // Only a left controller is connected before Setup, so left is shown and right is
                // hidden.
                connected.Add(InputDevices.Connect("Left controller", C | L));

                handler.Setup(rig);
                Assert.True(left.activeSelf);
                Assert.False(right.activeSelf);
                // A right-hand device without the Controller flag does not count as a controller.
                connected.Add(InputDevices.Connect("Right hand", R | InputDeviceCharacteristics.HandTracking));
                Assert.False(right.activeSelf);
                var rightController = InputDevices.Connect("Right controller", C | R);
                Assert.True(right.activeSelf);
                // Disconnecting hides the object straight away; showing it on connect is immediate
                // as well.
                InputDevices.Disconnect(rightController);
                Assert.False(right.activeSelf);
                InputDevices.Disconnect(connected[0]);
                Assert.False(left.activeSelf);

                // Once disabled, the handler no longer reacts to new connections.
                handler.enabled = false;
                connected.Add(InputDevices.Connect("Right controller", C | R));
                Assert.False(right.activeSelf);
            }
        }
        finally
        {
            connected.ForEach(InputDevices.Disconnect);
        }
    }

    [Fact]
    public void VibrateSendsTheClipToTheDominantHandWhenAnInputModuleRuns()
    {
        using (Open())
        {
            // Clears the right channel's LastClip by reflection, so the assertion sees only the
            // clip from this Vibrate.
            typeof(OVRHaptics.OVRHapticsChannel).GetProperty("LastClip").SetValue(OVRHaptics.RightChannel, null);
            Go("EventSystem").AddComponent<PelrafenInputModule>();
            Haptics.Vibrate();
            // The clip lands on the right channel with 15 entries.
            Assert.Equal(15, OVRHaptics.RightChannel.LastClip.Count);
        }
    }

    [Fact]
    public void BackButtonIsPublishedOnceTheServiceLocatorExists()
    {
        using (Open())
        {
            var service = Go("InputService").AddComponent<InputService>();
            var back = new InputAction();
            // backButton is private, so the test puts in its own InputAction by reflection and can
            // trigger it directly.
            typeof(InputService).GetField("backButton", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, back);
            int clicks = 0;
            service.backButtonClick += () => clicks++;
            Host.RunFrames(3);
            back.Trigger();
            // Before any CVRServiceLocator exists, triggering reaches no backButtonClick
            // subscriber.
            Assert.Equal(0, clicks);

            Go("Services").AddComponent<CVRServiceLocator>();
            Host.RunFrames(3);
            back.Trigger();
            // Once the locator exists, the same trigger a few frames later raises backButtonClick
            // once.
            Assert.Equal(1, clicks);
        }
    }
}
