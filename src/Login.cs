/*
 * Drives the login screen. Start loads the saved user and SSO state. When online, it goes straight
 * to ScenariosScene for an authenticated user; when offline, a stored token is enough. LoginButton
 * sends the credentials, stores the returned user and fetches the assigned scenario ids. If the
 * email or the test mode changed, it deletes the local scenarios the new user isn't assigned, then
 * fades to ScenariosScene. The VR keyboard is shown through a Hide, Process, Shown state machine
 * that SelectHandler and Update drive.
 */
using System;
using System.Collections.Generic;
using Models;
using Proyecto26;
using RSG;
using Services;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Weelco.VRKeyboard;

public class Login : MonoBehaviour
{
    public Text error;
    public VRKeyboardFull keyboard;

    public PelrafenAuthSettings authSettings;

    public Button ssoLoginButton;

    Dictionary<long, string> ssoOrgList;
    ResourceService api;
    /// <summary>
    /// Organization id sent with SSO logins. While SSO is set, a value of 0 makes LoginButton
    /// return before sending anything.
    /// </summary>
    long currentOrg = 0;
    Button loginBtn;
    KeyboardState keyboardState = KeyboardState.Hide;

    // Start is called before the first frame update
    void Start()
    {
        // Both stores are loaded before anything below reads user or ssoOrg.
        UserControl.control.Load();
        SSOControl.control.Load();

        error.gameObject.SetActive(false);
        currentOrg = HasSSO() ? SSOControl.control.ssoOrg.id : 0;

        // Found by object name; LoginButton handles it being null.
        loginBtn = GameObject.Find("Login Button").GetComponent<Button>();
        Debug.Log("UserControl.control.user " + UserControl.control.user);

        api = new ResourceService();
        ssoOrgList = new Dictionary<long, string>();

        if (keyboard)
        {
            // Subscribed here and removed in OnDestroy, so the keyboard keeps no handler once this
            // object is gone.
            keyboard.OnVRKeyboardBtnClick += OnKeyboardBtnClick;
            keyboard.Init();
            // The keyboard starts hidden; Init runs now and again each time Update shows it.
            keyboard.gameObject.SetActive(false);
        }
        keyboardState = KeyboardState.Hide;
        if (NetworkService.control.IsOnline())
        {
            // A user that TokenHandler accepts skips the form entirely; otherwise the last email
            // is pre-filled.
            if (TokenHandler.IsAuthenticated(UserControl.control.user))
            {
                SceneManager.LoadScene("ScenariosScene");
            }
            else
            {
                if(UserControl.control.user != null)
                {
                    authSettings.SetEmailFieldValue(UserControl.control.user.email);
                }
            }
            UpdateSSOButton();
        }
        else
        {
            // Offline, a stored non-empty token alone leads to ScenariosScene after a one-second
            // fade.
            if (UserControl.control.user != null && !string.IsNullOrEmpty(UserControl.control.user.token))
            {
                GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(() =>
                {
                    SceneManager.LoadScene("ScenariosScene");
                }, 1.0f);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With a keyboard, Process lasts one frame. Update inits and shows the keyboard, then moves
        // to Shown, so repeated selects don't re-init it until the keyboard is closed.
        if (keyboard && keyboardState.Equals(KeyboardState.Process))
        {
            keyboard.Init();
             keyboard.gameObject.SetActive(true);
            keyboardState = KeyboardState.Shown;
        }
        else if (keyboardState.Equals(KeyboardState.Shown) && !keyboard.gameObject.activeSelf)
        {
            keyboardState = KeyboardState.Hide;
        }
    }

    void OnDestroy()
    {
        if (keyboard)
        {
            keyboard.OnVRKeyboardBtnClick -= OnKeyboardBtnClick;
        }
    }

    void UpdateSSOButton()
    {
        // The label offers the opposite of the current state: clearing SSO when an organization is
        // saved, or choosing one when none is.
        ssoLoginButton.GetComponentInChildren<TextMeshProUGUI>().text = HasSSO() ? "Don't have SSO?" : "Log In via SSO?";      
    }

    void OnKeyboardBtnClick(string value)
    {
        authSettings.HandleInput(value);
    }

    public void SelectHandler()
    {
        // Selects during Process or Shown are ignored, so only the first select after a close
        // opens the keyboard.
        if (keyboardState.Equals(KeyboardState.Hide))
        {
            keyboardState = KeyboardState.Process;
        }
    }

    public void LoginButton()
    {
        // The previous email and test mode are captured before the login replaces
        // UserControl.control.user, so the later comparison sees the old values.
        string currUser = UserControl.control.user == null ? null : UserControl.control.user.email;
        bool currTestMode = UserControl.control.user == null ? false : UserControl.control.user.testMode;
        var emailValue = authSettings.GetEmailText();
        bool pointToTest = authSettings.ShouldPointToTest();
        string passwordValue = authSettings.GetPasswordField().text;
        // Carries the outcome of the first Then step into the second.
        bool validLogin = false;
        if (authSettings.CheckFields())
        {   
            // While SSO is set, an organization id of 0 returns before any request, leaving the
            // button and the loading indicator untouched.
            if (HasSSO() && currentOrg.Equals(0))
            {
                return;
            }
            if (loginBtn != null)
            {
                AnimateLoadingIndicator.ShowLoading(true);
                loginBtn.interactable = false;
            }
            error.gameObject.SetActive(false);
            api.Login(GetAuth(), pointToTest).Then(responseHelper =>
            {
                var jsonNode = JSON.Parse(responseHelper.Text);
                
                // Only a 200 replaces the stored user; the assigned-id request is made either way.
                if (responseHelper.StatusCode == 200)
                {
                    validLogin = true;
                    string token = jsonNode["data"]["token"].Value;
                    // organizationSettings is handed to addOrgSettings as its JSON text.
                    string orgSettingsToken = jsonNode["data"]["organizationSettings"].ToString();
                    // The token is set on api before the assigned-id request below is sent from
                    // the same instance.
                    api.SetToken(token);
                    User user = TokenHandler.TokenToUser(token);
                    if (pointToTest)
                    {
                        user.enableTestMode();
                    }
                    user.addOrgSettings(orgSettingsToken);

                    UserControl.control.user = user;
                    UserControl.control.Save();
                    Debug.Log("UserControl.control.user: " + UserControl.control.user);
                }
                return api.GetAllAssignedScenarioIds();
            }).Then(res =>
            {
                AnimateLoadingIndicator.ShowLoading(false);
                Debug.Log(res.ToString());
                Debug.Log("IsDifferentUser " + emailValue + " " + currUser);
                // Data is wiped only after a successful login whose email differs from a stored
                // one, or whose test-mode flag changed. For example, a stored a@x in test mode
                // that logs in as a@x without test mode is still wiped.
                if (validLogin)
                {
                    if (IsDifferentUser(emailValue, currUser) || currTestMode != pointToTest)
                    {
                        Debug.Log("IsDifferentUser");
                        WipeOldUserData(res);
                    }
                }
                GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(() =>
                {
                    SceneManager.LoadScene("ScenariosScene");
                }, 1.0f);
            }).Catch(err =>
            {
                // Restores the button only when this method disabled it, then shows the error.
                if (loginBtn != null)
                {
                    AnimateLoadingIndicator.ShowLoading(false);
                    loginBtn.interactable = true;
                }
                Debug.Log(err.ToString());
                OnLoginError(err);
            });
        }
    }

    public void ClearEmailField()
    {
        authSettings.ClearEmail();
    }

    bool IsDifferentUser(string email, string currUser)
    {
        // No stored email counts as the same user, so a first login never wipes anything.
        if (currUser == null || string.IsNullOrEmpty(currUser))
        {
            return false;
        }
        return !email.Equals(currUser);
    }

    void WipeOldUserData(ResponseHelper responseHelper)
    {
        List<Scenario> localScenarios = LocalScenariosManager.Load();

        var parsedAssignedIdsResponse = JSON.Parse(responseHelper.Text);
        Debug.Log("WipeOldUserData data: " + parsedAssignedIdsResponse.ToString());
        // Expects data.ids to be an array of numbers; each node converts implicitly to int.
        JSONArray varArray = parsedAssignedIdsResponse["data"]["ids"].AsArray;
        Debug.Log("WipeOldUserData varArray: " + varArray.ToString());
        int[] scenarioIds = new int[varArray.Count];
        for (int i = 0; i < varArray.Count; i++)
        {
            Debug.Log("WipeOldUserData id: " + varArray[i].ToString());
            scenarioIds[i] = varArray[i];
        }
        Debug.Log("WipeOldUserData ids: " + scenarioIds.ToString());
        List<Scenario> scenariosToRemove = new List<Scenario>();
        // When ids are present, local scenarios missing from them are deleted; when there are
        // none, all are. For example, local 3, 7 and 9 with 7 assigned removes 3 and 9.
        if (scenarioIds.Length > 0) // user's has some scenarios assigned
        {
            foreach (Scenario scenario in localScenarios)
            {
                if (Array.IndexOf(scenarioIds, scenario.id) == -1) // local scenario is not assigned to the user
                {
                    Debug.Log("WipeOldUserData scenario: " + scenario.ToString());
                    scenariosToRemove.Add(scenario);
                }
            }
            DeleteLocalNotAssingedScenarios(scenariosToRemove);
        }
        else  // user has no assigned scenarios
        {
            DeleteLocalNotAssingedScenarios(localScenarios);
        }

        // LocalScenariosControl's Delete also runs when that control exists.
        if (LocalScenariosControl.control != null)
        {
            LocalScenariosControl.control.Delete();
        }
    }

    private static void DeleteLocalNotAssingedScenarios(List<Scenario> scenarios)
    {
        foreach (Scenario scenario in scenarios)
        {
            Debug.Log("DeleteLocalNotAssingedScenarios scenario: " + scenario.ToString());
            // Each scenario's files sit in a folder named by its id under persistentDataPath; id
            // 42 maps to persistentDataPath/42.
            var targetFolder = System.IO.Path.Combine(Application.persistentDataPath, scenario.id + "");
            // A scenario without a folder stays in the local list, because DeleteLocalScenario
            // runs only after its folder is deleted.
            if (System.IO.Directory.Exists(targetFolder))
            {
                System.IO.Directory.Delete(targetFolder, true);
                LocalScenariosManager.DeleteLocalScenario(scenario);
            }
        }
    }

    public void ShowHidePassword()
    {
        authSettings.ShowHidePassword();
    }

    void OnLoginError(Exception err)
    {
        var httpErr = err as RequestException;
        // For a 401, error.description is read from the body and shown. Any other failure shows
        // the error label with whatever text it already holds.
        if (httpErr != null && httpErr.StatusCode == 401)
        {
            JSONNode errorNode = JSON.Parse(httpErr.Response)["error"];
            string description = errorNode["description"].Value;
            Debug.Log(description);
            error.text = description;
            error.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log(err.ToString());
            error.gameObject.SetActive(true);
        }
    }

    public void GoToJoinScene()
    {
        GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(() =>
        {
            SceneManager.LoadScene("JoinScene");
        }, 1.0f);
    }

    public void GoToForgotPasswordScene()
    {
        GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(() =>
        {
            SceneManager.LoadScene("ForgotScene");
        }, 1.0f);
    }

    public void SSOLogin()
    {
        if (!HasSSO())
        {
            GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(() =>
            {
                SceneManager.LoadScene("SSOScene");
            }, 1.0f);
        } else
        {
            // With SSO saved, the button clears it instead of opening SSOScene, then relabels
            // itself.
            SSOControl.control.Delete();
            UpdateSSOButton();
        }
    }

    bool HasSSO()
    {
        return SSOControl.control.ssoOrg != null;
    }

    Auth GetAuth()
    {
        string emailValue = authSettings.GetEmailText();
        string passwordValue = authSettings.GetPasswordField().text;

        // SSO logins add organizationId from currentOrg, which Start sets; otherwise that field is
        // left unset.
        if (HasSSO())
        {
            return new Auth
            {
                email = emailValue,
                password = passwordValue,
                mobile = true,
                organizationId = currentOrg
            };
        } else
        {
            return new Auth
            {
                email = emailValue,
                password = passwordValue,
                mobile = true
            };
        }
    }

    /// <summary>
    /// Hide goes to Process in SelectHandler, then to Shown in Update. Start sets Hide, and
    /// Update sets it again once the keyboard is closed.
    /// </summary>
    enum KeyboardState
    {
        Hide,
        Process,
        Shown
    }
}
