/*
 * Turns a scenario card into a hoverable, clickable item that opens the scenario scene. Pointer
 * enter and exit from the event system set the over flag, grey the thumbnail and enlarge the
 * button, or this object when there is no button. OnGUI polls the VR controllers, and HandleClick
 * fires on the first call after a press made while hovering stops holding, which is either on
 * release or when the pointer leaves while held. SetScenario must run before any click, because
 * HandleClick serialises the stored scenario and reads its id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Models;

public class OnItemEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{

    [Tooltip("will be taken from this object, if not specified")]
    public Button button;
    public Image thumbnail;
    private float xOffset = 0.03f;
    private float yOffset = 0.06f;

    private Scenario scenario;

    private bool pressed = false;
    private bool over = false;
    private Vector3 orgScale;

    public void OnGUI()
    {
        bool isPressed = false;
        // Either index trigger or button One on the active controller counts as pressed.
        isPressed = OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active) || OVRInput.Get(OVRInput.Button.SecondaryIndexTrigger, OVRInput.Controller.Active);
        isPressed = isPressed || OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.Active);
        if (over && isPressed)
        {
            pressed = true;
        }
        else if (pressed)
        {
            // Cleared before loading so that later OnGUI calls in the same frame do not start the
            // load again.
            pressed = false;
            HandleClick();
        }
    }

    private void Start()
    {
        // Falls back to a Button on this object. If there is none, the click listener is skipped
        // and hover scaling applies to this object instead.
        if (button == null)
        {
            button = GetComponent<Button>();
        }
        if (button) {
            button.onClick.AddListener(OnClicked);
        }
    }

    private void Update()
    {
    }

    public void OnClicked()
    {
        Debug.Log("clicked");
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log("OnPointerEnter");
        over = true;
        OnHoverEnter();
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        over = false;
        OnHoverExit();
    }

    public void HandleClick()
    {
        // The next scene gets strings only: the whole scenario as JSON, plus its id.
        Dictionary<string, string> nextSceneData = new Dictionary<string, string>()
        {
            {"scenario", JsonUtility.ToJson(scenario)},
            {"id", scenario.id.ToString()}
        };
        Services.Scenes.Load("ScenarioScene", nextSceneData);
    }

    private void OnHoverEnter()
    {
        thumbnail.color = Color.gray;
        // The scale is captured on every enter so that exit restores the pre-hover size. For
        // example, a scale of (1, 1, 1) becomes (1.03, 1.06, 1) while hovered. Without a button
        // this object scales.
        orgScale = (button ? button.transform : transform).localScale;
        var newScale = new Vector3(orgScale.x + xOffset, orgScale.y + yOffset, orgScale.z);
        (button ? button.transform : transform).localScale = newScale;
        
    }

    private void OnHoverExit()
    {
        // Restores the scale captured in OnHoverEnter.
        thumbnail.color = Color.white;
        (button ? button.transform : transform).localScale = orgScale;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void SetScenario(Scenario scenario)
    {
        this.scenario = scenario;
        // The thumbnail loads in a coroutine owned by this component, so it stops if this object
        // is disabled or destroyed.
        StartCoroutine(Services.ThumbnailService.SetThumbnail(scenario.thumbnail, thumbnail));
    }
}
