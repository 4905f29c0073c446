/*
 * Runs a scenario browser page. It chooses which list to show (downloaded, assigned, public or the
 * author's own), loads pages of scenarios through currentData's coroutine and passes them to the
 * horizontal list view. Every filter, sort and search handler follows the same order: clear the
 * view, reset currentData's pagination, swap canvases, then call LoadScenarios, whose callback
 * AddScenarios fills the list. AddScenarios also copies currentData into
 * LocalScenariosControl.control.scrollData, which OnDestroy saves and Start restores when the
 * "loadLocal" scene parameter is present. A small keyboard state machine in Update shows the VR
 * keyboard one frame after SelectHandler requests it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Models;
using UI;
using UnityEngine.UI;
using Proyecto26;
using SimpleJSON;
using Services;
using TMPro;
using Weelco.VRKeyboard;
using System;

public class ScenariosPage : MonoBehaviour
{
    /// <summary>
    /// Hide means the keyboard is closed. Process is a request set by SelectHandler that Update
    /// turns into showing the keyboard. Shown lasts until the keyboard object becomes inactive, and
    /// then Update drops back to Hide.
    /// </summary>
    private enum KeyboardState
    {
        Hide, Process, Shown
    }

    public Button downloadedButton;
    public Button assignedButton;
    public Button publicButton;
    public Button myButton;
    public Button searchButton;
    public Image loading;
    public HorizontalListView list;
    public VRKeyboardFull keyboard;
    public Button searchDisplay;
    /// <summary>
    /// One shared label whose text switches between SingletonService.NO_SCENARIO and
    /// USE_DOWNLOADED_SCENARIOS_OFFLINE, depending on which path last set it.
    /// </summary>
    public GameObject noScenariosText;

    public PelrafenSearchSettings searchSettings;

    private ResourceService resourceService;
    /// <summary>
    /// Found by name in Start; handlers turn one off and the other on to swap between the filter
    /// screen and the list.
    /// </summary>
    private GameObject searchCanvas;
    private GameObject scenariosCanvas;
    private KeyboardState keyboardState;
    /// <summary>
    /// The active list source. It is replaced when the user switches list type, and filters and
    /// search mutate its pagination before each load.
    /// </summary>
    private ScrollData currentData { get; set; }

    List<Button> filterButtons;
    /// <summary>
    /// Loaded once in Start; passed to the factory whenever a downloaded list is built, and used
    /// for the no-scenarios check and the offline count.
    /// </summary>
    private List<Scenario> LocalScenarios { get; set; }

    void Start()
    {
        searchDisplay.gameObject.SetActive(false);
        noScenariosText.gameObject.SetActive(false);
        myButton.gameObject.SetActive(false);
        noScenariosText.GetComponentInChildren<TextMeshProUGUI>().text = SingletonService.NO_SCENARIO;
        searchCanvas = GameObject.Find("FiltersCanvas");
        scenariosCanvas = GameObject.Find("ScenariosCanvas");
        filterButtons = new List<Button>();
        // GameObject.Find only returns active objects, so the filter buttons must be looked up
        // before searchCanvas is deactivated below.
        SetFilterButtons();

        if (searchCanvas)
        {
            searchCanvas.SetActive(false);
            scenariosCanvas.SetActive(true);
        }

        // Must be loaded before the factory calls below receive it.
        LocalScenarios = LocalScenariosManager.Load();
        resourceService = new ResourceService();
        resourceService.SetToken(UserControl.control.user.token);


        // Stays null when the scene parameter is absent; the catch only logs, and a null value
        // later picks the fresh-load branch instead of restoring saved data.
        string loadLocal = null;
        try
        {
           loadLocal = Scenes.GetParam("loadLocal");
        }
        catch (KeyNotFoundException e)
        {
            Debug.Log("KeyNotFoundException " + e.Message);
        }

        InitKeyboard();

        loading.gameObject.SetActive(false);

        // AbstractFactory decides which list to populate
        if (!NetworkService.control.IsOnline()) {
            // Offline is tested first, so it wins over any role. An online author in a public org
            // gets PUBLIC, because that test comes before IsAuthor.
            currentData = AbstractFactory.GetFactory(ListType.DOWNLOADED, LocalScenarios);
        } else if (UserControl.control.user.IsFromPublicOrg()) {
            currentData = AbstractFactory.GetFactory(ListType.PUBLIC, LocalScenarios);
        } else if (UserControl.control.user.IsAuthor()) {
            currentData = AbstractFactory.GetFactory(ListType.MYPUBLISHEDSCENARIO, LocalScenarios);
        } else {
            currentData = AbstractFactory.GetFactory(ListType.MYSCENARIO, LocalScenarios);
        }

        // The layout shifts add up. For example, an author whose org disables public scenarios
        // gets both moves: downloaded shifts by -30, then by -110, for -140 in total.
        if (UserControl.control.user.IsAuthor())
        {
            MoveScenarioButtonsLeft();
            myButton.gameObject.SetActive(true);
        }

        if (!UserControl.control.user.getOrgSettingBool("public-scenarios"))
        {
            MoveScenarioButtonsRight();
            publicButton.gameObject.SetActive(false);
        }

        if (UserControl.control.user.IsFromPublicOrg())
        {
            // The hidden assigned button's width is split between its neighbours. With a width of
            // 200, downloaded moves right by 100 and public moves left by 100 to close the gap.
            float width = assignedButton.GetComponent<RectTransform>().rect.width;
            assignedButton.gameObject.SetActive(false);

            Vector3 position = downloadedButton.transform.localPosition;
            position.x += width / 2;
            downloadedButton.transform.localPosition = position;

            position = publicButton.transform.localPosition;
            position.x -= width / 2;
            publicButton.transform.localPosition = position;
        }

        // Load
        if (!NetworkService.control.IsOnline())
        {
            // Offline always shows downloaded scenarios and ignores any saved scroll data.
            LoadDownloadedScenarios();
        }
        else if (loadLocal != null && LocalScenariosControl.control.scrollData != null)
        {
            // Reuses the saved scroll data. Server-backed types re-add the scenarios they already
            // hold through AddScenarios, with no new request; any other saved type is replaced by
            // a fresh downloaded list with search disabled.
            currentData = LocalScenariosControl.control.scrollData;
            if (currentData is PublicScenarioData || currentData is AssignedScenarioData || currentData is MyScenarioData)
            {
                AddScenarios();
            }
            else
            {
                currentData = AbstractFactory.GetFactory(ListType.DOWNLOADED, LocalScenarios);
                LoadScenarios();
                searchButton.interactable = false;
            }

            // The search label is restored only when a sort or filter was active and a display
            // name was saved with it.
            if ((currentData.pagination.sort != null || currentData.pagination.filter != null) && !string.IsNullOrEmpty(currentData.pagination.displayName))
            {
                this.SetSearchDisplayText(currentData.pagination.displayName);
                this.HideShowSearchDisplayText(true);
            }
        }
        else
        {
            LoadScenarios();
        }
        // Runs after currentData is final, so the highlighted tab matches the list that was
        // chosen.
        UpdateScenarioButtons();
    }

    /// <summary>
    /// Shifts each tab left by a different amount: downloaded 30, assigned 40, public 20, my 45.
    /// </summary>
    void MoveScenarioButtonsLeft()
    {
        int xOffset = 40;

        Vector3 position = downloadedButton.transform.localPosition;
        position.x -= (xOffset - 10);
        downloadedButton.transform.localPosition = position;

        position = assignedButton.transform.localPosition;
        position.x -= xOffset;
        assignedButton.transform.localPosition = position;

        position = publicButton.transform.localPosition;
        position.x -= (xOffset - 20);
        publicButton.transform.localPosition = position;

        position = myButton.transform.localPosition;
        position.x -= (xOffset + 5);
        myButton.transform.localPosition = position;
    }

    void MoveScenarioButtonsRight()
    {
        // xOffset is negative, so each += below lowers x: downloaded by 110, assigned by 100,
        // public and my by 95 each.
        int xOffset = -100;

        Vector3 position = downloadedButton.transform.localPosition;
        position.x += (xOffset - 10);
        downloadedButton.transform.localPosition = position;

        position = assignedButton.transform.localPosition;
        position.x += xOffset;
        assignedButton.transform.localPosition = position;

        position = publicButton.transform.localPosition;
        position.x += (xOffset + 5);
        publicButton.transform.localPosition = position;

        position = myButton.transform.localPosition;
        position.x += (xOffset + 5);
        myButton.transform.localPosition = position;
    }

    void SetFilterButtons()
    {
        // Absolute hierarchy paths. If a path is not found, Find returns null and the GetComponent
        // call throws NullReferenceException, which stops the rest of Start.
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/TrendingButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/ViewCountButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/PublishDateButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/AZButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/ZAButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/AllButton").GetComponent<Button>());

        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/EducationButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/TravelButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/FoodButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/SportsButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/GamingButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/EntertainmentButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/ShoppingButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/TechButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/NewsButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/VehiclesButton").GetComponent<Button>());
        this.filterButtons.Add(GameObject.Find("/FiltersCanvas/OtherButton").GetComponent<Button>());

    }

    void EnableFilterButtons(bool enable)
    {
        foreach (Button filterButton in this.filterButtons)
        {
            Debug.Log("EnableFilterButtons "+ filterButton);
            // Skips entries that compare equal to null, which includes destroyed Unity objects.
            if (filterButton != null)
            {
                filterButton.interactable = enable;
            }
        }
    }

    /// <summary>
    /// Subscribes once from Start; DestroyKeyboard removes the handler in OnDestroy. The keyboard
    /// starts inactive, and the state starts at Hide even when no keyboard is assigned.
    /// </summary>
    void InitKeyboard()
    {
        if (keyboard)
        {
            // subscribe to event, or set in editor
            keyboard.OnVRKeyboardBtnClick += this.onKeyboardBtnClick;
            keyboard.Init();
            keyboard.gameObject.SetActive(false);
        }
        keyboardState = KeyboardState.Hide;
    }

    void DestroyKeyboard()
    {
        if (keyboard)
        {
            // unsubscribe
            keyboard.OnVRKeyboardBtnClick -= this.onKeyboardBtnClick;
        }
    }

    /// <summary>
    /// Saves whatever scroll data AddScenarios last stored, so the next Start can restore it when
    /// loadLocal is set.
    /// </summary>
    void OnDestroy()
    {
        DestroyKeyboard();
        if (LocalScenariosControl.control.scrollData != null)
        {
            LocalScenariosControl.control.Save();
        }
    }

    /// <summary>
    /// Process becomes Shown here, and keyboard.Init runs again each time the keyboard opens. Shown
    /// returns to Hide once something else deactivates the keyboard, which lets SelectHandler open
    /// it again. The controller Back button is polled every frame.
    /// </summary>
    void Update()
    {
        // process keyboard enable 
        if (keyboardState.Equals(KeyboardState.Process))
        {
            keyboard.Init();
            keyboard.gameObject.SetActive(true);
            keyboardState = KeyboardState.Shown;
        }
        else if (keyboardState.Equals(KeyboardState.Shown) && !keyboard.gameObject.activeSelf)
        {
            keyboardState = KeyboardState.Hide;
        }

        if (OVRInput.GetDown((OVRInput.Button.Back)))
        {
            GoBackToScenarios();
        }
    }

    // subscribe to event in editor or when Keyboard initialized
    void onKeyboardBtnClick(string value)
    {
        // Every key, ENTER included, goes to searchSettings first; ENTER then also runs the
        // search.
        searchSettings.HandleInput(value);
        if (value.Equals("ENTER"))
        {
            EnterKey();
        }
    }

    private void EnterKey()
    {
        // An empty field does nothing, so a blank ENTER leaves the current list as it is.
        if (!string.IsNullOrEmpty(searchSettings.GetSearchField().text))
        {
            OnSearch();
        }
    }

    public void SelectHandler()
    {
        Debug.Log("keyboardState "+ keyboardState);
        // Only acts from Hide; calls while Process or Shown are ignored. The filter buttons stay
        // disabled until OnSearch, OnClearSearch or GoBackToScenarios turns them back on.
        if (keyboardState.Equals(KeyboardState.Hide))
        {
            keyboardState = KeyboardState.Process;
            // disable all button
            EnableFilterButtons(false);
        }
    }

    private void SetSearchDisplayText(string text)
    {
        searchDisplay.GetComponentInChildren<TextMeshProUGUI>().text = text;
    }

    private void HideShowSearchDisplayText(bool show)
    {
        searchDisplay.gameObject.SetActive(show);
    }

    public void GoBackToScenarios()
    {
        // Closes the keyboard and filter screen without touching the loaded list or its
        // pagination.
        keyboard.gameObject.SetActive(false);
        keyboardState = KeyboardState.Hide;
        this.searchSettings.ClearField();
        this.searchCanvas.SetActive(false);
        this.scenariosCanvas.SetActive(true);
        this.EnableFilterButtons(true);
    }

    // search display -> top bar, remove filter search exit search
    public void OnSearchDisplay()
    {
        // Tapping the search label clears it and reloads the list through OnAllFilter with default
        // pagination.
        Debug.Log("OnSearchDisplay");
        // clear all filter -> set text empty, remove filter
        this.SetSearchDisplayText("");
        this.HideShowSearchDisplayText(false);
        // on all filter
        OnAllFilter();
    }

    public void OnSearchFilter()
    {
        scenariosCanvas.SetActive(false);
        searchCanvas.SetActive(true);
    }

    private void ResetPagination(PaginationType type)
    {
        // Empties currentData.Scenarios and swaps in a new pagination object for the type, which
        // discards the previous query's sort, filter and page state.
        Debug.Log("ResetPagination: "+ type);
        this.currentData.Scenarios = new List<Scenario>();
        this.currentData.pagination = Models.Pagination.GetPagination(type);
    }

    public void OnAllFilter()
    {
        // remove every scenario from our list
        this.RemoveScenarios();
        // The order matters: the view is cleared first, so LoadScenarios starts from an empty
        // list.
        this.ResetPagination(PaginationType.DEFAULT);

        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);
        this.SetSearchDisplayText("");
        this.HideShowSearchDisplayText(false);
        LoadScenarios();
    }

    // sort direction asc and sort param name
    public void OnSortAZ()
    {
        this.RemoveScenarios();
        this.ResetPagination(PaginationType.NAME);
        // The NAME pagination must carry a non-null sort. The label uses that pagination's own
        // displayName, while OnSortZA overrides it with "ZA".
        this.currentData.pagination.sort.direction = "asc";
        this.HideShowSearchDisplayText(true);
        this.SetSearchDisplayText(this.currentData.pagination.displayName);
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);
        LoadScenarios();
    }

    // sort direction desc
    public void OnSortZA()
    {
        this.RemoveScenarios();
        this.ResetPagination(PaginationType.NAME);
        this.currentData.pagination.sort.direction = "desc";
        this.currentData.pagination.displayName = "ZA";
        this.HideShowSearchDisplayText(true);
        SetSearchDisplayText(this.currentData.pagination.displayName);
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);
        LoadScenarios();
    }
    

    // no need for a call to server
    public void OnOfflineScenarioFilter()
    {
        this.RemoveScenarios();
        this.ResetPagination(PaginationType.OFFLINE);

        // change page 
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);

        this.HideShowSearchDisplayText(true);
        this.SetSearchDisplayText(this.currentData.pagination.displayName);

        // if offline scenarios = 0 -> show you dont have any offline scenario text
        this.noScenariosText.gameObject.SetActive(this.LocalScenarios.Count == 0);

        this.LoadDownloadedScenarios();
    }

    /// <summary>
    /// Only for assigned lists. It starts at LocalScenarios.Count and subtracts one for each
    /// current scenario found locally by id. For example, 5 local and 3 assigned with 2 of them
    /// local gives 3. Other list types return 0.
    /// </summary>
    private int GetOfflineScenariosCount()
    {
        int offlineCount = 0;
        if (this.currentData is AssignedScenarioData)
        {
            offlineCount = this.LocalScenarios.Count;
            for (int i = 0; i < this.currentData.Scenarios.Count; i++)
            {
                Scenario offlineScenario = LocalScenariosManager.FindById(this.currentData.Scenarios[i].id);
                if (offlineScenario != null)
                {
                    offlineCount--;
                }
            }
        }
        return offlineCount;
    }

    public void OnAppQuit()
    {
        Application.Quit();
    }

    public void OnTrendingFilter()
    {
        this.OnFilter(PaginationType.TRENDING);
    }

    /// <summary>
    /// Shared path for trending, view count, publish date and category; the display name of the new
    /// pagination becomes the search label.
    /// </summary>
    public void OnFilter(PaginationType type)
    {
        this.RemoveScenarios();
        this.ResetPagination(type);
        this.HideShowSearchDisplayText(true);
        this.SetSearchDisplayText(this.currentData.pagination.displayName);
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);
        LoadScenarios();
    }

    public void OnViewCountFilter()
    {
        this.OnFilter(PaginationType.VIEWCOUNT);
    }

    public void OnPublishDateFilter()
    {
        this.OnFilter(PaginationType.PUBLISHDATE);
    }

    public void OnCategoryFilter(int change)
    {
        // Values 1 to 11 map to categories in the order listed; for example, 4 gives SPORTS. Any
        // other value does nothing.
        switch (change)
        {
            case 1:
                this.OnFilter(PaginationType.EDUCATION);
                break;
            case 2:
                this.OnFilter(PaginationType.TRAVEL);
                break;
            case 3:
                this.OnFilter(PaginationType.FOOD);
                break;
            case 4:
                this.OnFilter(PaginationType.SPORTS);
                break;
            case 5:
                this.OnFilter(PaginationType.GAMING);
                break;
            case 6:
                this.OnFilter(PaginationType.ENTERTAINMENT);
                break;
            case 7:
                this.OnFilter(PaginationType.SHOPPING);
                break;
            case 8:
                this.OnFilter(PaginationType.TECH);
                break;
            case 9:
                this.OnFilter(PaginationType.NEWS);
                break;
            case 10:
                this.OnFilter(PaginationType.VEHICLES);
                break;
            case 11:
                this.OnFilter(PaginationType.OTHER);
                break;
            default:
                break; // simply return
        }
    }

    public void PageChangeEvent(UI.Pagination.Page newPage, UI.Pagination.Page previousPage)
    {
        // Offline, no page is requested. Online, another page is fetched only while the pagination
        // does not report last.
        if (NetworkService.control.IsOnline())
        {
            // try load the next scenarios
            if (!this.currentData.pagination.last)
            {
                this.LoadScenarios();
            }
        }
    }

    // Load myAssignedScenarios via server call
    public void LoadAssignedScenarios()
    {
        // Public-org users are redirected to the public list instead.
        if (UserControl.control.user.IsFromPublicOrg())
        {
            LoadPublicScenarios();
            return;
        }

        searchButton.interactable = true;
        this.HideShowSearchDisplayText(false);
        this.RemoveScenarios();
        // The factory gets null here instead of LocalScenarios.
        currentData = AbstractFactory.GetFactory(ListType.MYSCENARIO, null);
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);
        if (!UserControl.control.user.IsFromPublicOrg())
        {
            if (!NetworkService.control.IsOnline())
            {
                // Offline shows a message instead of requesting; the tab is still updated below.
                this.noScenariosText.GetComponentInChildren<TextMeshProUGUI>().text = SingletonService.USE_DOWNLOADED_SCENARIOS_OFFLINE;
                this.noScenariosText.gameObject.SetActive(true);
            }
            else
            {
                LoadScenarios();
            }
        }

        UpdateScenarioButtons();
    }
    
    public void LoadDownloadedScenarios()
    {
        this.HideShowSearchDisplayText(false);
        this.RemoveScenarios();
        // Search stays disabled for this list. RemoveScenarios has just emptied the view, so the
        // LocalScenarioData guard in LoadScenarios does not skip the load.
        currentData = AbstractFactory.GetFactory(ListType.DOWNLOADED, LocalScenarios);
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);
        searchButton.interactable = false;

        LoadScenarios();

        UpdateScenarioButtons();
    }


    // Load only public scenarios via server call
    public void LoadPublicScenarios()
    {
        searchButton.interactable = true;
        // hide display since we dont need it
        this.HideShowSearchDisplayText(false);
        // remove all scenarios the user can only see on myScenarioPage
        this.RemoveScenarios();
        currentData = AbstractFactory.GetFactory(ListType.PUBLIC, null);
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);

        // Runs before the online check, so the tab highlight changes even when offline.
        UpdateScenarioButtons();

        if (!NetworkService.control.IsOnline())
        {
            this.noScenariosText.GetComponentInChildren<TextMeshProUGUI>().text = SingletonService.USE_DOWNLOADED_SCENARIOS_OFFLINE;
            this.noScenariosText.gameObject.SetActive(true);
        }
        else
        {
            LoadScenarios();
        }
    }

    // Load the Scenarios created by the user/Author
    public void MyScenarios()
    {
        searchButton.interactable = true;
        this.HideShowSearchDisplayText(false);
        this.RemoveScenarios();
        currentData = AbstractFactory.GetFactory(ListType.MYPUBLISHEDSCENARIO, null);
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);

        // Same order as LoadPublicScenarios: the tab is updated first, then the list loads only
        // when online.
        UpdateScenarioButtons();

        if (!NetworkService.control.IsOnline())
        {
            this.noScenariosText.GetComponentInChildren<TextMeshProUGUI>().text = SingletonService.USE_DOWNLOADED_SCENARIOS_OFFLINE;
            this.noScenariosText.gameObject.SetActive(true);
        }
        else
        {
            LoadScenarios();
        }

    }

    public void OnSearch()
    {
        // save the entered text
        string searchValue = this.searchSettings.GetSearchField().text;
        // clear input field
        this.searchSettings.ClearField();
        // remove every scenario from our list
        this.RemoveScenarios();
        // The reset must come before the filter is set, or it would discard it.
        this.ResetPagination(PaginationType.DEFAULT);
        // set filter with the text
        this.currentData.pagination.filter = "name:*" + searchValue + "*,%27description:*" + searchValue + "*";
        searchCanvas.SetActive(false);
        scenariosCanvas.SetActive(true);
        this.keyboard.gameObject.SetActive(false);
        keyboardState = KeyboardState.Hide;
        this.HideShowSearchDisplayText(true);
        this.SetSearchDisplayText(searchValue);
        this.currentData.pagination.displayName = searchValue;

        EnableFilterButtons(true);
        LoadScenarios();
    }

    public void LoadScenarios()
    {
        Debug.Log("currentData.pagination.filter " + currentData.pagination.filter);
        // A local list that already has items is not loaded again. Otherwise the spinner shows and
        // currentData's coroutine runs with AddScenarios as its completion callback.
        if (currentData is LocalScenarioData)
        {
            if (list.Data.Count != 0)
            {
                return;
            }
        }
        loading.gameObject.SetActive(true);
        StartCoroutine(currentData.LoadScenarios(new Action(AddScenarios)));
        //Add after scenarios are recieved
    }

    public Models.Pagination GetCurrentPagination()
    {
        Debug.Log("currentData.pagination.filter " + currentData.pagination.filter);
        Debug.Log("pagination " + currentData.pagination.totalElements);
        return currentData.pagination;
    }

    public List<Scenario> GetCurrentScenarios()
    {
        return currentData.Scenarios;
    }

    // hide keyboard
    // enable filter buttons
    public void OnClearSearch()
    {
        // Leaves the text field as it is; RemoveScenarios calls this, so every list reset also
        // closes the keyboard.
        keyboard.gameObject.SetActive(false);
        keyboardState = KeyboardState.Hide;
        EnableFilterButtons(true);
    }

    public void AddScenarios()
    {
        // Same guard as LoadScenarios, so a local list already shown is not appended twice.
        if (currentData is LocalScenarioData)
        {
            if (list.Data.Count != 0)
            {
                return;
            }
        }

        if (currentData != null)
        {
            // This is what OnDestroy saves and Start restores.
            LocalScenariosControl.control.scrollData = currentData;
        }

        Debug.Log("currentData.pagination.filter " + currentData.pagination.filter);
        Debug.Log("pagination " + currentData.pagination.totalElements);
        // enable/disable noScenariosText and show our scenarios
        this.noScenariosText.GetComponentInChildren<TextMeshProUGUI>().text = SingletonService.NO_SCENARIO;
        // The label shows only when the loaded list is empty.
        this.noScenariosText.gameObject.SetActive(currentData.Scenarios.Count == 0);

        loading.gameObject.SetActive(false);
        list.AddScenarios(currentData.Scenarios);
    }

    private void RemoveScenarios()
    {
        // Scrolls to the start and resets the view's paging before removing items, then closes the
        // keyboard.
        list.SmoothScrollTo(0, 0.0001f, 0, 0);
        list.ResetPagination();
        list.RemoveAll();
        this.OnClearSearch();
    }

    // disable button which is currently clicked on
    private void UpdateScenarioButtons()
    {
        // The current tab's Button component is disabled and drawn bold and underlined, while the
        // others are enabled and bold. Any other list type leaves the buttons unchanged.
        switch (currentData.listType)
        {
            case ListType.MYSCENARIO:
                assignedButton.enabled = false;
                assignedButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold | FontStyles.Underline;
                publicButton.enabled = true;
                downloadedButton.enabled = true;
                myButton.enabled = true;
                publicButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                downloadedButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                myButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                break;

            case ListType.PUBLIC:
                publicButton.enabled = false;
                publicButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold | FontStyles.Underline;
                assignedButton.enabled = true;
                downloadedButton.enabled = true;
                myButton.enabled = true;
                assignedButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                downloadedButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                myButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                break;

            case ListType.DOWNLOADED:
                downloadedButton.enabled = false;
                downloadedButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold | FontStyles.Underline;
                publicButton.enabled = true;
                assignedButton.enabled = true;
                myButton.enabled = true;
                publicButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                assignedButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                myButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                break;

            case ListType.MYPUBLISHEDSCENARIO:
                myButton.enabled = false;
                myButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold | FontStyles.Underline;
                publicButton.enabled = true;
                assignedButton.enabled = true;
                downloadedButton.enabled = true;
                publicButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                assignedButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                downloadedButton.GetComponentInChildren<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
                break;
        }
    }

    private IEnumerator RefreshUserToken()
    {
        Debug.Log("Refreshing token");
        yield return resourceService.RefreshToken()
        .Then(response =>
        {
            // The body is parsed before the status check. The user is replaced and saved only on
            // status 200 and only when TokenToUser returns non-null.
            JSONNode data = JSON.Parse(response.Text);

            if (response.StatusCode == 200)
            {
                User newUser = TokenHandler.TokenToUser(data["data"]["token"].Value);
                if (newUser != null)
                {
                    UserControl.control.user = newUser;
                    UserControl.control.Save();
                    Debug.Log("Token refreshed");
                }

            }

        });
    }

    public void OpenSizeTool()
    {
        // If no object has the MainCamera tag, mainCam is null and the next line throws
        // NullReferenceException.
        GameObject mainCam = GameObject.FindGameObjectWithTag("MainCamera");
        Instantiate(Resources.Load("HUDSizer"), mainCam.transform);
    }
}
