/*
 * Covers the path from app start to the scenario lists: the entitlement gate in EntryScene, email
 * and SSO sign-in, joining, stored sessions, logout and the on-screen keyboard. Tests drive the UI
 * through App.Do, App.Type and App.Until, check scene objects with GameObject.Find, and read what
 * StorageHandler saved under the "user" and "sso" keys. Relaunch resets the host and reloads
 * EntryScene on the same data folders. That lets one test see how a saved user is treated on the
 * next start, online or offline.
 */
using System.IO;
using System.Linq;
using Models;
using Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SignInTests
{
    /// <summary>
    /// GameObject.Find returns only active objects, so a hidden object counts as absent. A name
    /// with slashes is taken as a hierarchy path.
    /// </summary>
    static bool InScene(string objectName)
    {
        return GameObject.Find(objectName) != null;
    }

    /// <summary>
    /// Arguments come as block-name/text pairs: each block is clicked to focus it, then its text is
    /// typed. An odd count runs past the end of the array at i + 1.
    /// </summary>
    static void Fill(App app, params string[] blocksAndTexts)
    {
        for (int i = 0; i < blocksAndTexts.Length; i += 2)
        {
            app.Do("click " + blocksAndTexts[i]);
            app.Type(blocksAndTexts[i + 1]);
        }
    }

    /// <summary>
    /// Reads the saved user back through a new StorageHandler rather than UserControl's in-memory
    /// user. The wrong-password test expects null when nothing was saved.
    /// </summary>
    static User StoredUser()
    {
        return (User)new StorageHandler().LoadData("user");
    }

    /// <summary>Starts the program again from EntryScene on the same folders, as a relaunch of the app.</summary>
    static void Relaunch(App app, bool online)
    {
        Host.Reset();
        // Reachability picks the stored-session branch: online, an expired session falls back to
        // the form, while offline the stored user is let through.
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        // Entitlement is granted on each relaunch, because EntryScene quits without it.
        Oculus.Platform.Entitlements.SetEntitled(true);
        Host.LoadScene("EntryScene");
        // Either the form or the list counts as arrival, since a valid stored session skips the
        // form.
        app.Until(() => InScene("Login") || InScene("ScenariosPage"), 15, "LoginScene");
        Host.RunSeconds(1.5f);
    }

    [Fact]
    public void EntryQuitsWithoutEntitlementAndOpensLoginWithIt()
    {
        using (var app = new App("EntryScene"))
        {
            // The test never grants entitlement here, so within three frames EntryScene asks to
            // quit and the form never appears.
            Host.RunFrames(3);
            Assert.True(Host.QuitRequested);
            Assert.False(InScene("Login"));

            // The same reset-and-reload as Relaunch, but with entitlement granted, must now reach
            // the form without a quit request.
            Host.Reset();
            Oculus.Platform.Entitlements.SetEntitled(true);
            Host.LoadScene("EntryScene");
            app.Until(() => InScene("Login"), 5, "LoginScene");
            Assert.False(Host.QuitRequested);
        }
    }

    [Fact]
    public void ValidUserReachesTheScenarioListsWithAStoredUser()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            // The sign-in is checked in memory, in the page's FullName text and in storage, where
            // the token must not be empty.
            Assert.Equal("learner@example.com", UserControl.control.user.email);
            Assert.Equal("Lee Learner", App.TextOf("FullName"));
            Assert.Equal("learner@example.com", StoredUser().email);
            Assert.False(string.IsNullOrEmpty(StoredUser().token));
        }
    }

    [Fact]
    public void WrongPasswordShowsTheServersErrorDescription()
    {
        using (var app = new App())
        {
            // The Login component's error label is taken before submitting. The error appears when
            // this object is activated, so the wait polls activeSelf.
            Text error = Object.FindObjectOfType<Login>().error;
            Fill(app, "EmailBlock", "learner@example.com", "PasswordBlock", "wrong");
            app.Do("click Login Button");
            app.Until(() => error.gameObject.activeSelf, 10, "the error");
            Assert.Equal("Invalid email or password", error.text);
            Assert.True(Headset.Find("Login Button").GetComponent<Button>().interactable);
            // A failed sign-in saves no user.
            Assert.Null(StoredUser());
        }
    }

    [Fact]
    public void BadEmailShowsTheFieldErrorAndSendsNothing()
    {
        using (var app = new App())
        {
            Text error = Object.FindObjectOfType<Login>().error;
            // Sent, this unknown email would get a 401 and show the error label.
            Fill(app, "EmailBlock", "learner@example", "PasswordBlock", "learner123");
            // No object appears to wait for, so the two-second wait gives any request time to come
            // back. The field error shows, while the general label stays hidden and the button
            // stays usable.
            app.Do("click Login Button", "wait 2");
            Assert.Equal("Enter a valid email", App.TextOf("/LoginCanvas/AuthSettings/EmailBlock/Error"));
            Assert.False(error.gameObject.activeSelf);
            Assert.True(Headset.Find("Login Button").GetComponent<Button>().interactable);
        }
    }

    [Fact]
    public void StoredSessionSkipsTheFormOnlineUntilExpiredAndOfflineAlways()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            Relaunch(app, true);
            Assert.True(InScene("ScenariosPage"));

            // With exp set to 1 and saved, the next online start treats the session as expired. It
            // shows the form with the stored email filled in.
            UserControl.control.user.exp = 1;
            UserControl.control.Save();
            Relaunch(app, true);
            Assert.False(InScene("ScenariosPage"));
            Assert.Equal("learner@example.com", App.TextOf("EmailBlock"));

            // Offline, the same expired session still opens the scenario lists.
            Relaunch(app, false);
            Assert.True(InScene("ScenariosPage"));
        }
    }

    [Fact]
    public void OnlyAnotherUserSigningInWipesLocalScenariosNotAssignedToThem()
    {
        using (var app = new App(null))
        {
            // Storage is seeded before LoginScene is loaded by hand below, so the form opens with
            // a stored user already present.
            new StorageHandler().SaveData(new User { email = "learner@example.com" }, "user");
            // Scenarios 1 and 5 are saved locally, each with a folder. The assertions at the end
            // show that 5 is kept for the second account and 1 is not.
            LocalScenariosManager.Save(new[] { 1, 5 }.Select(id => new Scenario { id = id, name = "S" + id }).ToList());
            string one = Path.Combine(Application.persistentDataPath, "1");
            string five = Path.Combine(Application.persistentDataPath, "5");
            Directory.CreateDirectory(one);
            Directory.CreateDirectory(five);
            Host.LoadScene("LoginScene");
            Host.RunFrames(3);

            // Empties the email field, which the stored user prefilled, before signing in.
            app.Do("click ClearEmailButton");
            app.SignIn("learner@example.com", "learner123");
            // Signing in again as the stored user keeps every local scenario.
            Assert.True(Directory.Exists(one) && Directory.Exists(five));

            app.Do("click LogoutButton");
            app.Until(() => InScene("Login"), 10, "LoginScene");
            app.Do("click ClearEmailButton");
            app.SignIn("author@example.com", "author123");
            // A different user's sign-in removes scenario 1's folder and list entry and keeps
            // scenario 5.
            Assert.False(Directory.Exists(one));
            Assert.True(Directory.Exists(five));
            Assert.Equal(new[] { 5 }, LocalScenariosManager.Load().Select(s => s.id).ToArray());
        }
    }

    [Fact]
    public void SSOOrganisationPickedByNameIsStoredAndSentAtSignIn()
    {
        using (var app = new App())
        {
            app.Do("click SSOButton");
            app.Until(() => InScene("SSO"), 5, "SSOScene");
            Host.RunSeconds(1);
            Fill(app, "OrgBlock", "acme");
            app.Do("click ContinueButton");
            app.Until(() => InScene("Login"), 5, "LoginScene");
            // The typed organisation name is resolved to id 4 and saved under "sso". The SSO
            // button's label changes to offer the way back.
            Assert.Equal(4, ((SSOOrg)new StorageHandler().LoadData("sso")).id);
            Assert.Equal("Don't have SSO?", App.TextOf("/LoginCanvas/SSOButton/Text"));

            // The server refuses this user unless organizationId 4 is sent.
            app.SignIn("sso@acme.example.com", "sso123");
            Assert.Equal("Sam Sso", App.TextOf("FullName"));
        }
    }

    [Fact]
    public void UnknownOrganisationNameShowsTheErrorAndStoresNothing()
    {
        using (var app = new App("SSOScene"))
        {
            Host.RunSeconds(1);
            Fill(app, "OrgBlock", "Initech");
            // A failed lookup leaves no new object to wait for, so a fixed wait is used. The scene
            // stays on SSO and SSOControl keeps no organisation.
            app.Do("click ContinueButton", "wait 1.5");
            Assert.Equal("Oops, we didn't recognize that organization name", App.TextOf("/SSOCanvas/Error"));
            Assert.True(InScene("SSO"));
            Assert.Null(SSOControl.control.ssoOrg);
        }
    }

    [Fact]
    public void JoinShowsSuccessAndTheNewAccountCanSignIn()
    {
        using (var app = new App("JoinScene"))
        {
            Fill(app, "EmailBlock", "nia@example.com", "PasswordBlock", "nia12345", "FirstNameBlock", "Nia", "LastNameBlock", "New");
            app.Do("click JoinButton");
            app.Until(() => InScene("SuccessText"), 10, "the success text");
            // After success the join button is no longer found under JoinCanvas.
            Assert.False(InScene("/JoinCanvas/JoinButton"));

            app.Do("click BackButton");
            app.Until(() => InScene("Login"), 5, "LoginScene");
            app.SignIn("nia@example.com", "nia12345");
            Assert.Equal("Nia New", App.TextOf("FullName"));
        }
    }

    [Fact]
    public void JoinWithAnExistingEmailShowsTheTakenMessage()
    {
        using (var app = new App("JoinScene"))
        {
            // Only the error's prefix is checked, so the rest of the server's text may vary.
            Fill(app, "EmailBlock", "learner@example.com", "PasswordBlock", "x1", "FirstNameBlock", "L", "LastNameBlock", "L");
            app.Do("click JoinButton");
            app.Until(() => App.TextOf("/JoinCanvas/Error").Length > 0, 10, "the error");
            Assert.StartsWith("An account may already associated with this email", App.TextOf("/JoinCanvas/Error"));
            Assert.False(InScene("SuccessText"));
        }
    }

    [Fact]
    public void ClosedKeyboardReopensOnTheNextFieldAndAMissingOneThrowsNothing()
    {
        using (var app = new App("JoinScene"))
        {
            var keyboard = Object.FindObjectOfType<JoinScript>().keyboard;
            app.Do("click EmailBlock", "wait 0.1");
            keyboard.gameObject.SetActive(false);   // the user closes it
            // Clicking another field after the keyboard was closed must show it again, and typing
            // must go into the newly focused field.
            app.Do("wait 0.1", "click FirstNameBlock", "wait 0.1");
            Assert.True(keyboard.gameObject.activeSelf);
            app.Type("Nia");
            Assert.Equal("Nia", App.TextOf("FirstNameBlock"));

            int faults = 0;
            // Counts logged NullReferenceExceptions while the login form runs without a keyboard.
            // The handler is removed in finally, so a failed assertion doesn't leave it attached
            // to Host.Logged.
            System.Action<string> count = line => { if (line.Contains("NullReferenceException")) faults++; };
            Host.Logged += count;
            try
            {
                Host.LoadScene("LoginScene");
                Host.RunFrames(1);
                Object.FindObjectOfType<Login>().keyboard = null;   // the keyboard is optional
                app.Do("wait 0.1", "click EmailBlock", "wait 0.5");
                Assert.Equal(0, faults);
            }
            finally
            {
                Host.Logged -= count;
            }
        }
    }

    [Fact]
    public void LoginLeadsToJoinSSOAndForgotAndBack()
    {
        using (var app = new App())
        {
            app.Do("click JoinButton");
            app.Until(() => InScene("Join"), 5, "JoinScene");
            app.Do("click BackButton");
            app.Until(() => InScene("Login"), 5, "LoginScene");

            app.Do("click SSOButton");
            app.Until(() => InScene("SSO"), 5, "SSOScene");
            // Drives the Back input instead of clicking BackButton; both routes must return to the
            // login form.
            app.Do("button Back");
            app.Until(() => InScene("Login"), 5, "LoginScene");

            app.Do("click JoinButton");
            app.Until(() => InScene("Join"), 5, "JoinScene");
            app.Do("button Back");
            app.Until(() => InScene("Login"), 5, "LoginScene");

            app.Do("click ForgotButton");
            app.Until(() => InScene("ForgotText"), 5, "ForgotScene");
        }
    }

    [Fact]
    public void LogoutReturnsToLoginWithTheTokenCleared()
    {
        using (var app = new App())
        {
            app.SignIn("learner@example.com", "learner123");
            app.Do("click LogoutButton");
            app.Until(() => InScene("Login"), 10, "LoginScene");
            // Logout empties the saved token but keeps the email, which refills the form.
            Assert.Equal("", StoredUser().token);
            Assert.Equal("learner@example.com", App.TextOf("EmailBlock"));
        }
    }
}
