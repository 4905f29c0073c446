/*
 * Holds an open flag set from outside. Close always hides the dropdown, while Toggle hides it only
 * when the flag is set.
 */
using UnityEngine;

public class DropDownOpenStateTracker : MonoBehaviour
{
    public TMPro.TMP_Dropdown targetDropDown;
    public bool IsOpen = false;

    public void Close()
    {
        targetDropDown.Hide();
    }

    public void Toggle()
    {
        if (IsOpen)
        {
            targetDropDown.Hide();
        }
    }
}
