/*
 * Runs a VR sign-up screen. Key presses on the VR keyboard are passed to joinSettings.HandleInput,
 * and Join sends the entered fields through ResourceService as a UserJoin. The keyboard only
 * appears after SelectHandler requests it. A resolved request replaces the form with the success
 * text, and a failed one shows an error. The controller Back button or BackToLogin fades out and
 * loads LoginScene.
 */
using Proyecto26;
using UnityEngine;
using TMPro;
using System.Runtime.InteropServices;
using System;

using UnityEngine.SceneManagement;

using Weelco.VRKeyboard;
using Services;
using Models;

public class JoinScript : MonoBehaviour
{
    private enum KeyboardState
    {
        Hide,
        Process,
        Shown
    }

    public TextMeshProUGUI error;
    public VRKeyboardFull keyboard;
    public TextMeshProUGUI successText;
    public PelrafenJoinSettings joinSettings;

    private KeyboardState keyboardState;
    private ResourceService api;

    // Start is called before the first frame update
    void Start()
    {
        if (keyboard)
        {
            // The handler is removed again in OnDestroy, so a keyboard that outlives this
            // component stops calling into it.
            keyboard.OnVRKeyboardBtnClick += onKeyboardBtnClick;
            keyboard.Init();
            // The keyboard starts hidden and is brought up only through SelectHandler.
            keyboard.gameObject.SetActive(false);
        }

        keyboardState = KeyboardState.Hide;
        successText.gameObject.SetActive(false);

        api = new ResourceService();

    }

    // Update is called once per frame
    void Update()
    {

        // The keyboard is shown here, one frame after SelectHandler asks for it. Init runs again
        // before each show. Once the keyboard is closed the state goes back to Hide, so the next
        // select shows it again.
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

        // This check runs every frame regardless of keyboard state, so Back leaves the screen even
        // while a join request is pending.
        if (OVRInput.GetDown(OVRInput.Button.Back))
        {
            BackToLogin();
        }

    }

    private void OnDestroy()
    {
        if (keyboard)
            keyboard.OnVRKeyboardBtnClick -= onKeyboardBtnClick;
    }

    private void onKeyboardBtnClick(string value)
    {
       
        joinSettings.HandleInput(value);

    }

    /// <summary>
    /// Selects are ignored while a show is pending or the keyboard is already up, so repeated
    /// selects don't run Init again.
    /// </summary>
    public void SelectHandler()
    {
        if (keyboardState.Equals(KeyboardState.Hide))
        {
            keyboardState = KeyboardState.Process;
        }
    }

    public void Join()
    {
        // Nothing is sent unless CheckFields passes.
        if (joinSettings.CheckFields())
        {
            // The field text is read at send time, and planName and type are the same fixed values
            // for every account created here.
            api.Join(new UserJoin()
            {
                email = joinSettings.GetEmailField().text,
                password = joinSettings.GetPasswordField().text,
                firstName = joinSettings.GetFirstField().text,
                lastName = joinSettings.GetLastField().text,
                planName = "viewer",
                type = "student"
            })
                .Then(responseHelper => {
                    // The response content is not read; any resolved request counts as success.
                    OnSuccess();
                })
                .Catch(err => {

                    // A 400 response sets a hint for the user, read as the email being taken.
                    // Other failures show a general error.
                    error.text = "Something went wrong. Please try again.";
                    // The general message is set first so every failure leaves some text. The cast
                    // yields null for errors that are not RequestException, so those keep it.
                    RequestException httpError = err as RequestException;
                    if (httpError != null)
                    {
                        if (httpError.StatusCode == 400)
                        {
                            error.text = "An account may already associated with " +
                           "this email. Try reseting your password or using " +
                           "a new email.";
                        }
                    }

                    Debug.Log(err);
                })
                ;
        }
    }

    /// <summary>
    /// The whole form is hidden so it can't be submitted again. The button and toggle are looked up
    /// by absolute path, so they must exist under JoinCanvas with these names.
    /// </summary>
    private void OnSuccess()
    {
        joinSettings.GetEmailField().gameObject.SetActive(false);
        joinSettings.GetPasswordField().gameObject.SetActive(false);
        joinSettings.GetFirstField().gameObject.SetActive(false);
        joinSettings.GetLastField().gameObject.SetActive(false);
        error.gameObject.SetActive(false);
        successText.gameObject.SetActive(true);
        if (keyboard)
            keyboard.gameObject.SetActive(false); // In case user forgot to shut down manually
        GameObject.Find("/JoinCanvas/JoinButton").SetActive(false);
        GameObject.Find("/JoinCanvas/EyeToggle").SetActive(false);
    }

    public void BackToLogin()
    {
        // This needs an object tagged FadeTransition that carries a SceneFadeTransition. The scene
        // is loaded in the callback passed to fadeOut with 1.0f.
        GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(
            delegate ()
            {
                SceneManager.LoadScene("LoginScene");
            }, 1.0f);
    }

    public void ShowHidePassword()
    {
        joinSettings.ShowHidePassword();
    }

}
