/*
 * Logs the user out. Start builds a ResourceService carrying the stored token and wires the
 * button. When the logout request resolves, the saved token and organization settings are cleared,
 * persisted, and the scene fades to LoginScene. A failed request only logs an error.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Services;
using Proyecto26;
using UnityEngine.UI;

public class Logout : MonoBehaviour
{
    public Button logout;
    private ResourceService resourceService;

    // Start is called before the first frame update
    void Start()
    {
        resourceService = new ResourceService();

        // UserControl.control and its user must already exist when Start runs.
        resourceService.SetToken(UserControl.control.user.token);

        logout.onClick.AddListener(LogoutButton);
    }

    public void LogoutButton()
    {
        resourceService.Logout()
            .Then(responseHelper => {
                UserControl.control.user.token = "";
                UserControl.control.user.orgSettings = new Models.OrganizationSettings();
                UserControl.control.Save();

                GameObject.FindGameObjectWithTag("FadeTransition").GetComponent<SceneFadeTransition>().fadeOut(
                    delegate ()
                    {
                        SceneManager.LoadScene("LoginScene");
                    }, 1.0f);
            })
            .Catch(err => {
                Debug.LogError("Error login Logout");
            })
            ;
    }
}
