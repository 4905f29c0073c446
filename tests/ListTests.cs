/*
 * UI tests for the scenario list page. Each test signs in as one role, waits with Settle until the
 * list holds the expected number of scenarios, then checks the ids shown and the state of the tab
 * buttons. Active tells whether a named object is present and active. Usable tells whether its
 * Button component is enabled; the tab now shown has its button disabled. Other tests also cover
 * offline use, sorting, category and text filters, failed loads, and rebuilding the list after
 * coming back from a scenario page.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ListTests
{
    static List<Scenario> Shown()
    {
        // Reads the live data of the page's list, so every call sees the latest answer.
        return Object.FindObjectOfType<ScenariosPage>().list.Data;
    }

    static int[] Ids()
    {
        return Shown().Select(s => s.id).ToArray();
    }

    static bool Active(string name)
    {
        // GameObject.Find returns only active objects, so a hidden button counts as not active.
        return GameObject.Find(name) != null;
    }

    static bool Usable(string name)
    {
        // Checks Button.enabled, not interactable. Call it only for names that Active finds, since
        // Find gives null otherwise.
        return GameObject.Find(name).GetComponent<Button>().enabled;
    }

    /// <summary>Waits until the list shows count scenarios, then a little longer so late answers would show.</summary>
    static void Settle(App app, int count)
    {
        // Waits up to 15 for the page and the count. The text names what was awaited.
        app.Until(() => GameObject.Find("ScenariosPage") != null && Shown().Count == count, 15, count + " scenarios shown");
        // The extra half second lets a late answer that would change the list arrive before the
        // assertions, so the assertions catch it.
        Host.RunSeconds(0.5f);
    }

    static App LearnerWithKitchenDownloaded()
    {
        var app = new App();
        // Stored locally before sign-in, so the Downloaded list holds scenario 2.
        LocalScenariosManager.Add(new Scenario { id = 2, name = "Kitchen Hygiene Basics", lastPublish = "2025-11-20T10:00:00Z" });
        app.SignIn("learner@example.com", "learner123");
        Settle(app, 5);
        return app;
    }

    [Fact]
    public void LearnerGetsAssignedListWithoutPublicOrOwnButtons()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            Settle(app, 5);
            Assert.Equal(new[] { 1, 2, 3, 6, 12 }, Ids());
            // For a learner the Assigned tab is shown and is the current tab. The Public and My
            // tabs are absent.
            Assert.True(Active("AssignedButton") && !Usable("AssignedButton"));
            Assert.True(Active("DownloadedButton") && Usable("DownloadedButton"));
            Assert.False(Active("PublicButton"));
            Assert.False(Active("MyButton"));
        }
    }

    [Fact]
    public void PublicOrgUserGetsPublicListWithoutAssignedButtonAndMorePagesUntilTheLast()
    {
        using (var app = new App())
        {
            app.SignIn("public@example.com", "public123");
            Settle(app, 10);
            Assert.False(Active("AssignedButton"));
            Assert.True(Active("PublicButton") && !Usable("PublicButton"));
            app.Do("click NextPageButton");
            Settle(app, 11);
            // Ids 1 to 14 without 3, 5 and 6 give 11 scenarios: 10 on the first page and 1 more
            // after Next. The second page is added to the first, not swapped in.
            Assert.Equal(Enumerable.Range(1, 14).Except(new[] { 3, 5, 6 }), Ids());
            // The last flag is set once the final page has loaded.
            Assert.True(Object.FindObjectOfType<ScenariosPage>().GetCurrentPagination().last);
        }
    }

    [Fact]
    public void AuthorGetsOwnScenariosWithMyButtonAndSwitchesLists()
    {
        using (var app = new App())
        {
            app.SignIn("author@example.com", "author123");
            Settle(app, 6);
            Assert.Equal(new[] { 1, 2, 3, 5, 6, 12 }, Ids());
            Assert.True(Active("MyButton") && !Usable("MyButton"));
            app.Do("click AssignedButton");
            // The author's assigned list holds only scenario 5.
            Settle(app, 1);
            Assert.Equal(5, Ids()[0]);
            app.Do("click PublicButton");
            Settle(app, 10);
            // After the switch, My becomes usable and Public is the disabled current tab.
            Assert.True(Usable("MyButton") && !Usable("PublicButton"));
        }
    }

    [Fact]
    public void DownloadedListShowsLocalScenariosAndIsTheOnlyListOffline()
    {
        using (var app = LearnerWithKitchenDownloaded())
        {
            app.Do("click DownloadedButton");
            Settle(app, 1);
            Assert.Equal(2, Ids()[0]);
            // Search is turned off on the Downloaded list.
            Assert.False(GameObject.Find("SearchButton").GetComponent<Button>().interactable);

            // The scenario is opened while offline. After Back, Downloaded stays the current tab.
            // Assigned then shows nothing and the offline message.
            app.Do("offline", "click ScenarioItem 0");
            app.Until(() => Active("ScenarioPage"));
            app.Do("button Back");
            Settle(app, 1);
            Assert.False(Usable("DownloadedButton"));
            app.Do("click AssignedButton", "wait 1");
            Assert.Empty(Shown());
            Assert.Equal(SingletonService.USE_DOWNLOADED_SCENARIOS_OFFLINE, App.TextOf("NoScenariosText"));

            // Back online, going through Downloaded and then Assigned reloads the five assigned
            // scenarios.
            app.Do("online", "click DownloadedButton", "wait 1", "click AssignedButton");
            Settle(app, 5);
            app.Do("click SearchButton", "click SearchBlock");
            // "zzq" matches nothing, so the list is empty and the no-scenario text appears.
            app.Type("zzq");
            app.Do("key ENTER");
            app.Until(() => Active("NoScenariosText"));
            Assert.Equal(SingletonService.NO_SCENARIO, App.TextOf("NoScenariosText"));
        }
    }

    [Fact]
    public void SortZAOrdersByNameDescendingAlsoOnLaterPages()
    {
        using (var app = new App())
        {
            app.SignIn("public@example.com", "public123");
            Settle(app, 10);
            app.Do("click SearchButton", "click ZAButton");
            Settle(app, 10);
            Assert.Equal("ZA", App.TextOf("SearchDisplay/Text"));
            app.Do("click NextPageButton");
            Settle(app, 11);
            var names = Shown().Select(s => s.name).ToList();
            // The 11 names on both pages must already be in descending order when compared without
            // case.
            Assert.Equal(names.OrderByDescending(n => n.ToLowerInvariant()), names);
        }
    }

    [Fact]
    public void CategoryFilterShowsOnlyThatCategoryAndTheLabelClearsIt()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            Settle(app, 5);
            app.Do("click SearchButton", "click EducationButton");
            // The Education filter leaves scenarios 1 and 12, and the label shows the category.
            Settle(app, 2);
            Assert.Equal(new[] { 1, 12 }, Ids());
            Assert.Equal("Education", App.TextOf("SearchDisplay/Text"));
            // Clicking the label clears the filter: all five return and the label is hidden.
            app.Do("click SearchDisplay");
            Settle(app, 5);
            Assert.False(Active("SearchDisplay"));

            // A sort replaced in the same frame: its answer must not mix into the category's list.
            var page = Object.FindObjectOfType<ScenariosPage>();
            // Both calls happen with no frame between them. Settle's extra wait would let a late
            // sort answer replace the two filtered scenarios with five, which would fail the
            // check.
            page.OnSortZA();
            page.OnCategoryFilter(1);
            Settle(app, 2);
            Assert.Equal(new[] { 1, 12 }, Ids());
        }
    }

    [Fact]
    public void SearchTypedOnTheKeyboardFiltersByNameOrDescription()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            Settle(app, 5);
            app.Do("click SearchButton", "click SearchBlock");
            // While the keyboard is open, the sort buttons can't be used.
            Assert.False(GameObject.Find("ZAButton").GetComponent<Button>().interactable);
            app.Type("HAZARDSX");
            // BACK deletes the trailing X, so the search is "HAZARDS". Only scenario 1 matches,
            // and the label shows the typed text.
            app.Do("key BACK", "key ENTER");
            Settle(app, 1);
            Assert.Equal(1, Ids()[0]);
            Assert.Equal("HAZARDS", App.TextOf("SearchDisplay/Text"));
            Assert.True(GameObject.Find("SearchButton").GetComponent<Button>().interactable);

            // Opening search again and pressing ENTER at once keeps scenario 1 shown.
            app.Do("click SearchButton", "click SearchBlock", "key ENTER", "wait 1");
            Assert.Equal(1, Ids()[0]);
            // After the keyboard is closed from outside, clicking SearchBlock again must open it,
            // or typing "kitchen" would not reach the search.
            app.Do("click SearchBlock", "wait 0.1");
            Object.FindObjectOfType<ScenariosPage>().keyboard.gameObject.SetActive(false);   // the user closes it
            app.Do("wait 0.1", "click SearchBlock");
            app.Type("kitchen");
            app.Do("key ENTER");
            Settle(app, 1);
            Assert.Equal(2, Ids()[0]);
        }
    }

    [Fact]
    public void FailedListLoadStopsTheSpinnerAndSaysNoScenarios()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            Settle(app, 5);
            // With the token replaced, the sort's request fails. The spinner must stop and the
            // empty list must show the no-scenario text.
            UserControl.control.user.token = "expired";
            app.Do("click SearchButton", "click ZAButton");
            app.Until(() => Active("NoScenariosText"));
            Assert.False(Active("Loading"));
            Assert.Empty(Shown());
            Assert.Equal(SingletonService.NO_SCENARIO, App.TextOf("NoScenariosText"));
        }
    }

    [Fact]
    public void BackFromAScenarioPageRestoresTheSortedList()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            Settle(app, 5);
            app.Do("click SearchButton", "click ZAButton");
            Settle(app, 5);
            app.Do("click ScenarioItem 0");
            app.Until(() => Active("ScenarioPage") && App.TextOf("TitleText") != "");
            Assert.Equal("Warehouse Safety (draft)", App.TextOf("TitleText"));
            app.Do("click BackButton");
            Settle(app, 5);
            // Back keeps the Z to A order 6, 12, 2, 3, 1 and its label, instead of reloading the
            // default order 1, 2, 3, 6, 12.
            Assert.Equal(new[] { 6, 12, 2, 3, 1 }, Ids());
            Assert.Equal("ZA", App.TextOf("SearchDisplay/Text"));
        }
    }

    [Fact]
    public void BackRebuildsAKeptDownloadedListFromLocalScenarios()
    {
        using (var app = LearnerWithKitchenDownloaded())
        {
            app.Do("click DownloadedButton");
            Settle(app, 1);
            app.Do("click ScenarioItem 0");
            app.Until(() => Active("ScenarioPage"));
            // Added while the scenario page is open. Back rebuilds the Downloaded list from the
            // local store, so both 2 and 12 show and Downloaded stays the current tab.
            LocalScenariosManager.Add(new Scenario { id = 12, name = "Lab Chemical Handling", lastPublish = "2025-10-10T10:00:00Z" });
            app.Do("click BackButton");
            Settle(app, 2);
            Assert.Equal(new[] { 2, 12 }, Ids());
            Assert.False(Usable("DownloadedButton"));
        }
    }
}
