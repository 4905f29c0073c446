/*
 * Marks the linked tracker as open from Start until this component is destroyed, and does nothing
 * when no tracker is assigned.
 */
using TMPro;
using UnityEngine;

public class DropDownOpenDetector : MonoBehaviour
{
    public TMP_Dropdown targetDropDown;
    public DropDownOpenStateTracker tracker;

    // Start is called before the first frame update
    private void Start()
    {
        if (tracker != null)
        {
            tracker.IsOpen = true;
        }
    }

    private void OnDestroy()
    {
        if (tracker != null)
        {
            tracker.IsOpen = false;
        }
    }
}
