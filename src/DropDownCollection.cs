/*
 * Hides the dropdowns behind a list of trackers: either all of them, or all except the one the
 * event's selected object belongs to.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DropDownCollection : MonoBehaviour
{
    public DropDownOpenStateTracker[] dropDownTrackers;

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void CloseAll()
    {
        foreach (var item in dropDownTrackers)
        {
            item.targetDropDown.Hide();
        }
    }

    public void CloseOthers(BaseEventData data)
    {
        // Walks up from the selected object to its enclosing TMP_Dropdown. Each tracker's own
        // GameObject is compared against it, so only a tracker on that same object stays open.
        var selectedObject = data.selectedObject.GetComponentInParent<TMPro.TMP_Dropdown>().gameObject;
        Debug.Log("Selected DropDownObject" + selectedObject.name);

        foreach (var item in dropDownTrackers)
        {
            if (item.gameObject != selectedObject)
            {
                item.targetDropDown.Hide();
            }
        }
    }
}
