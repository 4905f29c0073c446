/*
 * Fills a scenario card's title, description, view count, organisation and thumbnail from a
 * Scenario, and opens the scenario scene when the card is clicked. Setup must run before a click.
 * Without an active object named VRControls, the Button's onClick handles the click. With it,
 * OnGUI polls the controllers while the pointer is over the card, and fires on the first call
 * after the press stops holding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Proyecto26;
using Models;
using TMPro;
using UnityGLTF;

public class ScenarioItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Button button;
    public Image thumbnail;
    public TextMeshProUGUI company;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI views;

    private bool pressed = false;
    private bool over = false;

    private Scenario scenario;

    private void Start()
    {
        GameObject ovr = GameObject.Find("VRControls");
        // GameObject.Find returns null when no active object has this name.
        if (ovr == null)
        {
            button.onClick.AddListener(HandleClick);
        }   
    }

    public void Update()
    {
    }

    public void OnGUI()
    {
        bool isPressed = false;
        isPressed = OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active) || OVRInput.Get(OVRInput.Button.SecondaryIndexTrigger, OVRInput.Controller.Active);
        isPressed = isPressed || OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.Active);
        if (over && isPressed)
        {
            pressed = true;
            
        }
        else if (pressed)
        {
            pressed = false;
            // Cleared before loading so that repeated OnGUI calls do not load twice.
            HandleClick();
        }
    }

    public void Setup(Scenario scenario)
    {
        this.scenario = scenario;
        title.text = scenario.name;
        description.text = scenario.description;
        views.text = Services.UtilService.AddrNumber(scenario.viewCount, 2) + " views";
        StartCoroutine(Services.ThumbnailService.SetThumbnail(scenario.thumbnail, thumbnail));
        // When the organisation name is null or empty, the company text keeps its previous value.
        if (scenario.organizationName != null && scenario.organizationName.Length > 0)
        {
            company.text = "by " + scenario.organizationName;
        }
    }

    public void HandleClick()
    {
        // The scene receives the scenario as JSON plus its id as a string.
        Dictionary<string, string> nextSceneData = new Dictionary<string, string>()
        {
            {"scenario", JsonUtility.ToJson(scenario)},
            {"id", scenario.id.ToString()}
        };
        Services.Scenes.Load("ScenarioScene", nextSceneData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        over = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        over = false;
    }
}
