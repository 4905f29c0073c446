/*
 * Checks the Oculus Platform entitlement at startup. An entitled user goes on to LoginScene, and
 * an error response quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Oculus.Platform;

public class GoToLogin : MonoBehaviour
{

    void Start()
    {
        // Initialization is started before the entitlement request is queued.
        Core.AsyncInitialize();
        Entitlements.IsUserEntitledToApplication().OnComplete(onEntitlementComplete);
    }

    void onEntitlementComplete(Message msg)
    {
        if (!msg.IsError)
        {
            SceneManager.LoadSceneAsync("LoginScene");
        } 
        else
        {
            UnityEngine.Application.Quit();
        }
    }
    // Update is called once per frame
    void Update()
    {

    }


}
