/*
 * Lets the user pick an SSO organisation by typing its name on a VR keyboard, then checks the name
 * against a list fetched from the API. Start loads the stored choice, routes keyboard key presses
 * into authSettings, prefills the saved organisation name and requests the list. SelectHandler and
 * Update move the keyboard through its states. GetSSOOrg saves a case-insensitive match and fades
 * back to the login scene. NoSSO deletes the stored choice and fades back the same way. The list
 * arrives asynchronously, so a lookup made before the response comes back finds no match.
 */
using System.Collections.Generic;
using UnityEngine;
using Models;
using Services;
using Proyecto26;
using TMPro;
using UnityEngine.SceneManagement;
using Weelco.VRKeyboard;
using System;
using SimpleJSON;

public class SSOScript : MonoBehaviour {

    public TextMeshProUGUI error;
    public float emergenceSpeed = 75.0f;
    public VRKeyboardFull keyboard;
    public PelrafenSSOSetting authSettings;

    private ResourceService api;
    private float startTime = 0f;
    private float journeyLength = 0f;
    private Vector3 regPosition;
    private List<SSOOrg> ssoOrgList;

    /// <summary>
    /// Cycle: Hide goes to Process on select, Process goes to Shown on the next Update, and Shown
    /// goes back to Hide once the keyboard object is deactivated.
    /// </summary>
    enum KeyboardState {
        Hide,
        Process,
        Shown
    }

    private KeyboardState keyboardState;

    void Start() {
        SSOControl.control.Load();

        if (keyboard) {
            // Removed in OnDestroy with an equal delegate. Delegate equality compares target and
            // method, so the unsubscribe matches this subscription.
            keyboard.OnVRKeyboardBtnClick += new VRKeyboardFull.VRKeyboardBtnClick(onKeyboardBtnClick);
            keyboard.Init();
            // Initialised but hidden, so nothing shows until a field is selected.
            keyboard.gameObject.SetActive(false);
        }

        keyboardState = KeyboardState.Hide;
        api = new ResourceService();

        if (SSOControl.control.ssoOrg != null) {
            this.authSettings.SetOrgFieldValue(SSOControl.control.ssoOrg.name);
        }

        ssoOrgList = new List<SSOOrg>();
        GetSSOOrgs();
    }

    private void onKeyboardBtnClick(string value) {
        this.authSettings.HandleInput(value);
    }

    public void SelectHandler() {
        startTime = Time.time;

        // Only Hide moves to Process. While the keyboard is Shown, later selects neither
        // re-initialise nor re-show it.
        if (keyboardState.Equals(KeyboardState.Hide)) {
            keyboardState = KeyboardState.Process;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The controller Back button leaves for the login scene at any time.
        if (OVRInput.GetDown(OVRInput.Button.Back, OVRInput.Controller.Active)) {
            BackToLogin();
        }

        // Process is consumed here on the next frame, which initialises and activates the keyboard
        // once. Once the keyboard is closed the state goes back to Hide.
        if (keyboard && keyboardState.Equals(KeyboardState.Process)) {
            keyboard.Init();
            keyboard.gameObject.SetActive(true);
            keyboardState = KeyboardState.Shown;
        } else if (keyboardState.Equals(KeyboardState.Shown) && !keyboard.gameObject.activeSelf) {
            keyboardState = KeyboardState.Hide;
        }
    }

    private void OnDestroy()
    {
        if (keyboard) {
            keyboard.OnVRKeyboardBtnClick -= new VRKeyboardFull.VRKeyboardBtnClick(onKeyboardBtnClick);
        }
    }

    public void BackToLogin() {
        // The scene object tagged FadeTransition runs the fade, and the login scene loads only in
        // its completion callback.
        GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(() => {
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoginScene");
        }, 1);
    }

    public void GetSSOOrg() {
        bool isValid = false;

        // Cleared first so that an old message does not stay when CheckFields fails.
        error.text = "";

        if (authSettings.CheckFields()) {
            string user_input = authSettings.GetOrgField().text;

            // The first matching name wins, and only that organisation is saved.
            foreach (SSOOrg o in ssoOrgList) {
                if (user_input.Equals(o.name, StringComparison.OrdinalIgnoreCase)) {
                    SSOControl.control.ssoOrg = o;
                    SSOControl.control.Save();
                    isValid = true;
                    break;
                }
            }

            if (isValid) {
                error.text = "";
                OnSuccess();
            } else {
                // Also shown when the list is still empty because the request has not returned or
                // failed.
                error.text = "Oops, we didn't recognize that organization name";
            }
        }
    }

    public void GetSSOOrgs() {
        api.GetSSOOrgs().Then(responseHelper => {
            JSONNode json = JSON.Parse(responseHelper.Text);
            Debug.Log(json);
            // Only a 200 response fills the list. Otherwise every later lookup fails.
            if (responseHelper.StatusCode == 200) {
                for (int i = 0; i < json["data"].Count; i++) {
                    SSOOrg org = new SSOOrg() {
                        name = json["data"][i]["name"].Value,
                        sso = true,
                        id = json["data"][i]["id"].AsInt
                    };

                    // Entries are appended without clearing, so calling this again would add each
                    // organisation a second time.
                    ssoOrgList.Add(org);
                }
            }
        });
    }

    private void OnSuccess() {
        BackToLogin();
    }

    public void NoSSO() {
        // Deletes the stored organisation before leaving, unlike BackToLogin.
        SSOControl.control.Delete();
        GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(() => {
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoginScene");
        }, 1);
    }
}
