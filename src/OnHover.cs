using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// RequireComponent guarantees the GetComponent call in Start finds a ScenarioItem.
/// </summary>
[RequireComponent(typeof(ScenarioItem))]
public class OnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private ScenarioItem scenarioItem;

    private void Start()
    {
        scenarioItem = GetComponent<ScenarioItem>();
    }

    /// <summary>
    /// When the mouse enters the scenario item gameobject
    /// </summary>
    /// <param name="eventData">Data related to the pointer event</param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        OnHoverEnter();
    }

    /// <summary>
    /// When the mouse leaves the scenario item gameobject
    /// </summary>
    /// <param name="eventData">Data related to the pointer event</param>
    public void OnPointerExit(PointerEventData eventData)
    {
        OnHoverExit();
    }

    /// <summary>
    /// When the user clicks a scenario gameobject
    /// </summary>
    /// <param name="eventData">Data related to the pointer event</param>
    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }

    /// <summary>
    /// When the mouse enters the scenario gameobject
    /// </summary>
    private void OnHoverEnter()
    {
        // Hover tints the thumbnail gray and exit sets it to white. Any other tint applied to the
        // thumbnail is overwritten on exit rather than restored.
        scenarioItem.thumbnail.color = Color.gray;
    }

    /// <summary>
    /// When the mouse exits the scenario gameobject
    /// </summary>
    private void OnHoverExit()
    {
        scenarioItem.thumbnail.color = Color.white;
    }

    /// <summary>
    /// When the user clicks the scenario gameobject
    /// </summary>
    private void OnClick()
    {
        
    }
}
