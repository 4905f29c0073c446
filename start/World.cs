/*
 * Registers builders with Host by name for every scene and prefab the program loads, and creates
 * blank icon textures. Register must run before any of those names is loaded: it maps ten scene
 * names to builders, three prefab paths to factories and each icon path to a blank texture. Every
 * scene builder is wrapped by Scene, which first creates the kept singletons while
 * AsyncUtil.control is null, then an EventSystem, then the scene's own objects. Page components
 * are created first; the helper calls then hook their handler methods to button clicks and field
 * selects and store the created objects in the components' fields.
 */
using System;
using Services;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Weelco.VRKeyboard;

/// <summary>
/// The program's scenes and prefabs, built from its real classes and wired as the editor would, then
/// registered with the engine stand-in under the names the code loads.
/// </summary>
public static class World
{
    public const string ENTRY = "EntryScene";
    public const string BUNDLED_ENTRY = "BundledEntryScene";

    /// <summary>
    /// Each name becomes the resource path "TalnoFen/Images/&lt;name&gt;", registered in Register
    /// as a 64×64 RGBA32 texture without mipmaps and with no pixels set.
    /// </summary>
    static readonly string[] ICONS = { "alert", "arrowdown", "arrowleft", "arrowright", "arrowup", "close", "done",
        "menu", "play", "star", "restart", "stop", "pause", "pin" };

    /// <summary>
    /// Button labels in display order: the first six pair by index with the six handlers in
    /// ScenariosScene, and the remaining eleven become category buttons numbered 1 (Education) to
    /// 11 (Other).
    /// </summary>
    static readonly string[] FILTERS = { "Trending", "ViewCount", "PublishDate", "AZ", "ZA", "All", "Education", "Travel",
        "Food", "Sports", "Gaming", "Entertainment", "Shopping", "Tech", "News", "Vehicles", "Other" };

    public static void Register()
    {
        Scene(ENTRY, () => { Go("GoToLogin").AddComponent<GoToLogin>(); });
        Scene(BUNDLED_ENTRY, () => { Rig(); Fade(); Go("GoToScenarios").AddComponent<GoToScenarios>(); });
        Scene("LoginScene", LoginScene);
        Scene("SSOScene", SSOScene);
        Scene("JoinScene", JoinScene);
        Scene("ForgotScene", () => { Fade(); Label("ForgotText", null, "Reset your password on the website."); });
        Scene("ScenariosScene", ScenariosScene);
        Scene("ScenarioScene", ScenarioScene);
        // Both player scenes share one builder and differ only in what the sky sphere carries.
        Scene("ImageScene", () => PlayerScene(false));
        Scene("VideoScene", () => PlayerScene(true));
        // ScenariosScene loads "ScenarioItem" through Resources.Load under the same name, so the
        // two strings must stay equal.
        Host.RegisterPrefab("TalnoFen/Prefabs/Image", ImagePrefab);
        Host.RegisterPrefab("HUDSizer", () => Go("HUDSizer"));
        Host.RegisterPrefab("ScenarioItem", ScenarioItem);
        foreach (string icon in ICONS)
        {
            Host.RegisterResource("TalnoFen/Images/" + icon, new Texture2D(64, 64, TextureFormat.RGBA32, false));
        }
    }

    /// <summary>
    /// Registers a scene with its EventSystem object (the pointer input module); whichever scene the program starts in
    /// also holds the kept singletons.
    /// </summary>
    static void Scene(string name, Action build)
    {
        Host.RegisterScene(name, () =>
        {
            // The kept objects are built only while AsyncUtil.control is null, so whichever scene
            // loads first supplies them, and later loads skip them once it is set.
            if (AsyncUtil.control == null)
            {
                Kept();
            }
            Go("EventSystem").AddComponent<PelrafenInputModule>();
            build();
        });
    }

    /// <summary>The singletons of the entry scenes, kept across scene loads.</summary>
    static void Kept()
    {
        // These five objects get no DontDestroy here, unlike CameraCache and the objects after it.
        Go("AsyncUtil").AddComponent<AsyncUtil>();
        Go("NetworkService").AddComponent<NetworkService>();
        Go("UserControl").AddComponent<UserControl>();
        Go("SSOControl").AddComponent<SSOControl>();
        Go("LocalScenariosControl").AddComponent<LocalScenariosControl>();
        Keep(Go("CameraCache")).AddComponent<CameraCache>();
        var skybox = Keep(Go("SkyboxManager")).AddComponent<SkyboxManager>();
        // The skybox manager gets one material for mono and one for stereo, both blank.
        skybox.skyboxMonoMat = new Material();
        skybox.skyboxStereoMat = new Material();
        var theme = Keep(Go("CVRUIThemeManager")).AddComponent<CVRUIThemeManager>();
        theme.themeData = new CVRUIThemeData
        {
            primary = new Color(0.1f, 0.4f, 0.8f, 1), primaryVariant = new Color(0.05f, 0.3f, 0.6f, 1),
            secondary = new Color(0.9f, 0.6f, 0.1f, 1), secondaryVariant = new Color(0.7f, 0.45f, 0.05f, 1),
            backgroundBase = new Color(0.12f, 0.12f, 0.12f, 1), error = Color.red, success = new Color(0.1f, 0.7f, 0.2f, 1)
        };
        var loading = Keep(Go("LoadingIndicator")).AddComponent<AnimateLoadingIndicator>();
        // The spinner is a RectTransform child of the indicator and starts inactive.
        loading.loadingIndicator = Go("Spinner", loading.transform, true);
        loading.loadingIndicator.AddComponent<LoadingCircle>();
        loading.loadingIndicator.SetActive(false);
    }

    static void LoginScene()
    {
        Fade();
        var canvas = Canvas("LoginCanvas");
        var login = Go("Login").AddComponent<Login>();
        // Login's error uses the legacy UI Text, while the SSO and Join forms use TextMeshPro
        // labels for theirs.
        login.error = Text("Error", canvas, "Something went wrong");
        login.keyboard = Keyboard();
        login.authSettings = Go("AuthSettings", canvas).AddComponent<PelrafenAuthSettings>();
        // The field blocks are parented under the settings object, not directly under the canvas.
        Field("EmailBlock", login.authSettings.transform, login.SelectHandler);
        // Field returns the inner TMP_InputField, so password masking is set on that input, not on
        // the PelrafenInputField block.
        Field("PasswordBlock", login.authSettings.transform, login.SelectHandler).contentType = TMP_InputField.ContentType.Password;
        Btn("Login Button", canvas, login.LoginButton, "Log In");
        login.ssoLoginButton = Btn("SSOButton", canvas, login.SSOLogin, "Log In via SSO?");
        Btn("EyeToggle", canvas, login.ShowHidePassword);
        Btn("ClearEmailButton", canvas, login.ClearEmailField);
        Btn("JoinButton", canvas, login.GoToJoinScene, "Join");
        Btn("ForgotButton", canvas, login.GoToForgotPasswordScene, "Forgot password?");
    }

    static void SSOScene()
    {
        Fade();
        var canvas = Canvas("SSOCanvas");
        var sso = Go("SSO").AddComponent<SSOScript>();
        sso.error = Label("Error", canvas, "");
        sso.keyboard = Keyboard();
        sso.authSettings = Go("SSOSettings", canvas).AddComponent<PelrafenSSOSetting>();
        Field("OrgBlock", sso.authSettings.transform, sso.SelectHandler);
        Btn("ContinueButton", canvas, sso.GetSSOOrg, "Continue");
        Btn("NoSSOButton", canvas, sso.NoSSO, "Don't have SSO?");
        Btn("BackButton", canvas, sso.BackToLogin, "Back");
    }

    static void JoinScene()
    {
        Fade();
        var canvas = Canvas("JoinCanvas");
        var join = Go("Join").AddComponent<JoinScript>();
        join.error = Label("Error", canvas, "");
        join.successText = Label("SuccessText", canvas, "Your account is ready. Check your email, then log in.");
        join.keyboard = Keyboard();
        join.joinSettings = Go("JoinSettings", canvas).AddComponent<PelrafenJoinSettings>();
        // Each block is parented under JoinSettings, and each field's select calls
        // join.SelectHandler.
        foreach (string block in new[] { "EmailBlock", "PasswordBlock", "FirstNameBlock", "LastNameBlock" })
        {
            Field(block, join.joinSettings.transform, join.SelectHandler);
        }
        // The loop drops Field's return value, so the password input is found again by block name.
        // Find only searches the direct children of JoinSettings, which is where Field put the
        // blocks, and each block holds a single TMP_InputField.
        join.joinSettings.transform.Find("PasswordBlock").GetComponentInChildren<TMP_InputField>().contentType = TMP_InputField.ContentType.Password;
        Btn("JoinButton", canvas, join.Join, "Join");
        Btn("EyeToggle", canvas, join.ShowHidePassword);
        Btn("BackButton", canvas, join.BackToLogin, "Back");
    }

    static void ScenariosScene()
    {
        Fade();
        Rig();
        var canvas = Canvas("ScenariosCanvas");
        var page = Go("ScenariosPage").AddComponent<ScenariosPage>();
        page.downloadedButton = Btn("DownloadedButton", canvas, page.LoadDownloadedScenarios, "Downloaded");
        page.assignedButton = Btn("AssignedButton", canvas, page.LoadAssignedScenarios, "Assigned");
        page.publicButton = Btn("PublicButton", canvas, page.LoadPublicScenarios, "Public");
        page.myButton = Btn("MyButton", canvas, page.MyScenarios, "My scenarios");
        page.searchButton = Btn("SearchButton", canvas, page.OnSearchFilter, "Search");
        page.searchDisplay = Btn("SearchDisplay", canvas, page.OnSearchDisplay, "");
        // The page keeps the label's GameObject rather than the text component.
        page.noScenariosText = Label("NoScenariosText", canvas, "").gameObject;
        page.loading = Go("Loading", canvas, true).AddComponent<Image>();
        page.list = Go("ScenarioList", canvas, true).AddComponent<HorizontalListView>();
        // The list's content is a RectTransform child of the list itself.
        page.list.content = Go("Content", page.list.transform, true).GetComponent<RectTransform>();
        page.list.itemPrefab = (GameObject)Resources.Load("ScenarioItem");
        var paged = Go("PagedView", canvas, true).AddComponent<UI.Pagination.PagedRect>();
        // Page changes of the paged view reach the page's PageChangeEvent handler.
        paged.PageChangedEvent.AddListener(page.PageChangeEvent);
        Btn("NextPageButton", canvas, paged.NextPage, ">");
        Btn("QuitButton", canvas, page.OnAppQuit, "Quit");
        page.gameObject.AddComponent<UserProfile>();
        // UserProfile sits on the page's own object, so it is fetched back through GetComponent to
        // fill its labels.
        page.GetComponent<UserProfile>().welcome = Label("Welcome", canvas, "Welcome");
        page.GetComponent<UserProfile>().fullName = Label("FullName", canvas, "");
        // The logout button gets a null handler, so Btn adds no click listener to it.
        page.gameObject.AddComponent<Logout>().logout = Btn("LogoutButton", canvas, null, "Log out");
        page.keyboard = Keyboard();

        var filters = Canvas("FiltersCanvas");
        UnityAction[] handlers = { page.OnTrendingFilter, page.OnViewCountFilter, page.OnPublishDateFilter, page.OnSortAZ,
            page.OnSortZA, page.OnAllFilter };
        for (int i = 0; i < FILTERS.Length; i++)
        {
            // category is declared inside the loop body, so each lambda captures its own copy;
            // capturing i would give every lambda the final value 17. Example: i = 6 ("Education")
            // gives 6 - 6 + 1 = 1, and i = 16 ("Other") gives 11.
            int category = i - handlers.Length + 1;
            Btn(FILTERS[i] + "Button", filters, i < handlers.Length ? handlers[i] : () => page.OnCategoryFilter(category), FILTERS[i]);
        }
        Btn("OfflineButton", filters, page.OnOfflineScenarioFilter, "Offline");
        Btn("BackButton", filters, page.GoBackToScenarios, "Back");
        // The search bar stays active, so its panel has started before any list or filter handler uses it.
        page.searchSettings = Go("SearchBar", null, true).AddComponent<PelrafenSearchSettings>();
        // The search field's block lives under the root search bar, while its clear button sits on
        // the filters canvas.
        Field("SearchBlock", page.searchSettings.transform, page.SelectHandler);
        Btn("ClearSearchButton", filters, page.OnClearSearch, "Clear");
    }

    static void ScenarioScene()
    {
        Fade();
        Rig();
        var canvas = Canvas("ScenarioCanvas");
        var page = Go("ScenarioPage").AddComponent<ScenarioPage>();
        // These three are legacy UI Text; the progress and view-count labels below are
        // TextMeshPro.
        page.titleText = Text("TitleText", canvas, "");
        page.descriptionText = Text("DescriptionText", canvas, "");
        page.companyText = Text("CompanyText", canvas, "");
        page.thumbnail = Go("Thumbnail", canvas, true).AddComponent<Image>();
        page.progress = Go("Progress", canvas, true).AddComponent<Slider>();
        page.progressText = Label("ProgressText", canvas, "");
        page.viewCountText = Label("ViewCountText", canvas, "");
        page.actionButton = Btn("ActionButton", canvas, page.DownloadButton, "Download");
        page.cancelButton = Btn("CancelButton", canvas, page.CancelDownload, "Cancel");
        // With a null label, Btn adds no text child, so the like count is added here as a legacy
        // Text named "Count".
        page.likeButton = Btn("LikeButton", canvas, page.OnLikeButton, null);
        Text("Count", page.likeButton.transform, "0");
        page.deleteButton = Btn("DeleteButton", canvas, page.DeleteLocalScenario, "Delete");
        var unlike = Btn("UnlikeButton", canvas, page.OnUnlikeButton, "Unlike");
        var back = Btn("BackButton", canvas, page.BackButton, "Back");
        // Five of the six buttons are listed; cancelButton is not in allButtons.
        page.allButtons = new[] { page.actionButton, page.likeButton, page.deleteButton, unlike, back };
    }

    /// <summary>ImageScene and VideoScene: the scenario player.</summary>
    static void PlayerScene(bool video)
    {
        Fade();
        // The rig's transform becomes the parent of both hands below.
        var rig = Rig();
        Go("ObjectRoot").AddComponent<ObjectRoot>();
        var sphere = Go("SkySphere");
        sphere.AddComponent<MeshFilter>();
        sphere.AddComponent<MeshRenderer>();
        if (video)
        {
            // The video player and VideoSkyBox go on the same sphere object.
            sphere.AddComponent<VideoPlayer>();
            sphere.AddComponent<VideoSkyBox>();
        }
        else
        {
            // The reflection probe is its own root object, and only the image variant gets one.
            sphere.AddComponent<ImageSkybox>().refProbe = Go("ReflectionProbe").AddComponent<ReflectionProbe>();
        }
        // The loop runs once per hand: false makes LeftHand, true makes RightHand with isRight
        // set.
        foreach (bool right in new[] { false, true })
        {
            var hand = Go(right ? "RightHand" : "LeftHand", rig);
            hand.tag = "HidableController";
            var pic = hand.AddComponent<PelrafenInteractiveComponent>();
            pic.isRight = right;
            pic.TwoDAnchor = Go("TwoDAnchor", hand.transform);
            pic.ThreeDAnchor = Go("ThreeDAnchor", hand.transform);
            pic.controllerModels = Go("ControllerModels", hand.transform);
        }
        var dialog = Go("ConfirmDialog").AddComponent<ConfirmDialog>();
        // Confirm and Cancel are wired as click handlers on buttons parented under the dialog
        // object.
        Btn("ConfirmButton", dialog.transform, dialog.Confirm, "Yes");
        Btn("CancelButton", dialog.transform, dialog.Cancel, "No");
        var tooltip = Go("ControllerTooltip").AddComponent<ShowControllerTooltip>();
        tooltip.tooltip = Go("Hint", tooltip.transform);
    }

    /// <summary>"TalnoFen/Prefabs/Image": ImagePrefab, with its child "ImagePlane" and every part it points at.</summary>
    static GameObject ImagePrefab()
    {
        var root = Go("Image");
        root.AddComponent<ImagePrefab>();
        var go = Go("ImagePlane", root.transform);
        go.AddComponent<VideoPlayer>();
        go.AddComponent<AudioSource>();
        var plane = go.AddComponent<ImagePlane>();
        Transform t = go.transform;
        // The plane points back to the prefab's root object.
        plane.parent = root;
        plane.model = Go("Model", t);
        plane.model.AddComponent<UnityGLTF.GLTFComponent>();
        plane.modelBase = Go("ModelBase", t);
        Mesh("Base", plane.modelBase.transform);
        plane.svg = Go("Svg", t).AddComponent<SpriteRenderer>();
        plane.tooltip = Mesh("Tooltip", t);
        plane.outerCircle = Mesh("OuterCircle", t);
        plane.peripheralLayer = Go("PeripheralLayer", t);
        var outline = Go("Outline", plane.peripheralLayer.transform);
        outline.AddComponent<SpriteRenderer>();
        outline.AddComponent<Shapes2D.Shape>();
        plane.effectLayer = Go("EffectLayer", t);
        // X, Y and Z are nested each under the previous one, so a rotation on X also turns Y, Z
        // and everything below Z.
        plane.effectLayerXAxis = Go("X", plane.effectLayer.transform);
        plane.effectLayerYAxis = Go("Y", plane.effectLayerXAxis.transform);
        plane.effectLayerZAxis = Go("Z", plane.effectLayerYAxis.transform);
        // inner sits in the effect layers, where a drop puts it back, so spins and effects turn it.
        plane.inner = Mesh("Inner", plane.effectLayerZAxis.transform);
        // The plane's canvas gets an OVRRaycaster and a BoxCollider on the same object.
        plane.canvas = Go("Canvas", t, true).AddComponent<Canvas>();
        plane.canvas.gameObject.AddComponent<OVRRaycaster>();
        plane.canvas.gameObject.AddComponent<BoxCollider>();
        plane.spinCollider = Go("SpinCollider", t).AddComponent<BoxCollider>();
        // The spin collider starts disabled.
        plane.spinCollider.enabled = false;
        plane.dropSpot = Go("DropSpot", t);
        return root;
    }

    /// <summary>The scenario list item: the root's first child holds the named image and texts.</summary>
    static GameObject ScenarioItem()
    {
        // The item root is a RectTransform, and its Button is handed to OnItemEvent.
        var root = Go("ScenarioItem", null, true);
        root.AddComponent<Image>();
        var button = root.AddComponent<Button>();
        var item = root.AddComponent<OnItemEvent>();
        item.button = button;
        // Container is the root's only child, and it holds the thumbnail and the four named texts.
        var box = Go("Container", root.transform, true);
        item.thumbnail = Go("Thumbnail", box.transform, true).AddComponent<Image>();
        foreach (string name in new[] { "CompanyText", "TitleText", "DescriptionText", "ViewCountText" })
        {
            Text(name, box.transform, "");
        }
        return root;
    }

    /// <summary>The camera rig every 3D scene holds; returns the rig's transform.</summary>
    static Transform Rig()
    {
        // The hierarchy is CameraBase/TrackingSpace/CenterEyeAnchor, with the camera on the
        // innermost object.
        var rig = Go("CameraBase");
        rig.tag = "CameraBase";
        var cam = Go("CenterEyeAnchor", Go("TrackingSpace", rig.transform).transform);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraPanner>();
        rig.AddComponent<OVRCameraRig>();
        // CameraRecenter is a separate root object, not a child of the rig.
        Go("CameraRecenter").AddComponent<CameraRecenter>();
        return rig.transform;
    }

    static void Fade()
    {
        var fade = Go("FadeTransition", null, true);
        fade.tag = "FadeTransition";
        // The image starts black and fully transparent (alpha 0).
        fade.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        fade.AddComponent<SceneFadeTransition>();
    }

    static VRKeyboardFull Keyboard()
    {
        return Go("Keyboard").AddComponent<VRKeyboardFull>();
    }

    /// <summary>A form field: a PelrafenInputField over a TMP_InputField whose select is wired to the scene's handler.</summary>
    static TMP_InputField Field(string name, Transform parent, UnityAction onSelect)
    {
        var go = Go(name, parent, true);
        var input = Go("InputField", go.transform, true).AddComponent<TMP_InputField>();
        // onSelect passes the field's text, which is dropped here because the scene handlers take
        // no arguments.
        input.onSelect.AddListener(value => onSelect());
        var field = go.AddComponent<PelrafenInputField>();
        field.inputField = input;
        // Each block also gets its own TextMeshPro error label, which starts empty.
        field.errorText = Label("Error", go.transform, "");
        return input;
    }

    static Transform Canvas(string name)
    {
        var go = Go(name, null, true);
        go.AddComponent<Canvas>();
        go.AddComponent<GraphicRaycaster>();
        return go.transform;
    }

    /// <summary>
    /// A label of "" still adds an empty text child; only null leaves the button with no text child
    /// at all.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction onClick, string label = "")
    {
        var go = Go(name, parent, true);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        if (label != null)
        {
            Label("Text", go.transform, label);
        }
        return button;
    }

    static TextMeshProUGUI Label(string name, Transform parent, string text)
    {
        var label = Go(name, parent, true).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Text Text(string name, Transform parent, string text)
    {
        var label = Go(name, parent, true).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Mesh(string name, Transform parent)
    {
        var go = Go(name, parent);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static GameObject Keep(GameObject go)
    {
        go.AddComponent<DontDestroy>();
        return go;
    }

    static GameObject Go(string name, Transform parent = null, bool rect = false)
    {
        // With rect true, the object is created with a RectTransform in place of a plain
        // Transform, as UI objects need.
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            // Passing false to SetParent keeps the local position, rotation and scale, so the
            // parent's world transform moves the child.
            go.transform.SetParent(parent, false);
        }
        return go;
    }
}
