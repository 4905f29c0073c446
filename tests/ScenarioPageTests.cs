/*
 * End-to-end checks of the scenario detail page against a running server. Each test signs in,
 * opens the first list item and compares the page's texts with what the server and local storage
 * hold. OnServer reads a scenario straight from the API with the signed-in user's token, so a like
 * can be checked on both the page and the server. The second test seeds local scenarios and their
 * folders before signing in, to see which local copies opening the page keeps.
 */
using System.IO;
using System.Net;
using Models;
using Newtonsoft.Json.Linq;
using Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScenarioPageTests
{
    /// <summary>
    /// Sends a GET for the scenario with the current user's bearer token and returns the response's
    /// "data" object. It reads the token from UserControl, so it works only after a sign-in.
    /// </summary>
    static JObject OnServer(App app, int id)
    {
        using (var web = new WebClient())
        {
            web.Headers["Authorization"] = "Bearer " + UserControl.control.user.token;
            return (JObject)JObject.Parse(web.DownloadString(app.Server.Url + "/api/scenarios/" + id))["data"];
        }
    }

    static void OpenFirstItem(App app)
    {
        // Waits for the first row, then for the page with a non-empty title, so that no assertion
        // reads the page before it is filled. The extra second of running lets the other texts
        // update after the title.
        app.Until(() => GameObject.Find("ScenarioItem 0") != null, 15, "a list item");
        app.Do("click ScenarioItem 0");
        app.Until(() => GameObject.Find("ScenarioPage") != null && App.TextOf("TitleText") != "", 15, "the scenario page");
        Host.RunSeconds(1);
    }

    [Fact]
    public void PageShowsDetailsAndLikeThenUnlikeChangeTheCountOnServerAndPage()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            OpenFirstItem(app);
            Assert.Equal("Fire Safety Walkthrough", App.TextOf("TitleText"));
            Assert.Equal("Find the hazards, answer the quiz and store the crate.", App.TextOf("DescriptionText"));
            Assert.Equal("120 views", App.TextOf("ViewCountText"));
            Assert.Equal("by Example Training Co", App.TextOf("CompanyText"));
            Assert.Equal("8", App.TextOf("Count"));

            app.Do("click LikeButton");
            // Waits on the page count before querying the server, so the server check follows the
            // like.
            app.Until(() => App.TextOf("Count") == "9");
            Assert.Equal(9, (int)OnServer(app, 1)["likedCount"]);
            // While liked, the like button is disabled; unliking enables it again.
            Assert.False(GameObject.Find("LikeButton").GetComponent<Button>().enabled);

            app.Do("click UnlikeButton");
            app.Until(() => App.TextOf("Count") == "8");
            Assert.False((bool)OnServer(app, 1)["liked"]);
            Assert.True(GameObject.Find("LikeButton").GetComponent<Button>().enabled);
        }
    }

    [Fact]
    public void NewerPublishOnServerReplacesTheLocalCopyAndAnEqualOneKeepsIt()
    {
        using (var app = new App())
        {
            // Judging by the expectations below, the server publishes scenario 1 later than this
            // copy and scenario 2 at the same time.
            foreach (var s in new[] { new Scenario { id = 1, name = "Fire", lastPublish = "2025-01-01T00:00:00Z" },
                new Scenario { id = 2, name = "Kitchen", lastPublish = "2025-11-20T10:00:00Z" } })
            {
                LocalScenariosManager.Add(s);
                // Each local scenario gets a folder named by its id, which the test later checks.
                Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, s.id.ToString()));
            }
            app.SignIn("learner@example.com", "learner123");
            app.Do("click DownloadedButton");
            OpenFirstItem(app);
            // Download instead of Launch shows that the local copy of scenario 1 was dropped.
            app.Until(() => App.TextOf("ActionButton/Text") == "Download");
            Assert.Equal("Fire Safety Walkthrough", App.TextOf("TitleText"));
            Assert.Null(LocalScenariosManager.FindById(1));
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "1")));

            app.Do("click BackButton");
            // With scenario 1 gone from the downloaded list, the first item is now scenario 2. Its
            // equal publish time keeps it local, so Launch is offered.
            OpenFirstItem(app);
            Assert.Equal("Kitchen", App.TextOf("TitleText"));
            Assert.Equal("Launch", App.TextOf("ActionButton/Text"));
            Assert.NotNull(LocalScenariosManager.FindById(2));
        }
    }
}
