/*
 * Helpers that read and select TMP_Dropdown options by their text.
 */
using TMPro;
using UnityEngine;

public static class TMPDropdownUtils
{
    public static string GetCurrentValue(TMP_Dropdown dropDown) {
        // Throws when the option list is empty or value is out of range.
        return dropDown.options[dropDown.value].text;
    }

    public static string GetValueAtIndex(int index, TMP_Dropdown dropDown) {
        // A null dropdown or an index past the end gives an empty string; a negative index still
        // throws.
        if(dropDown != null && dropDown.options.Count>index)
            return dropDown.options[index].text;
        return "";
    }

    /// <summary>
    /// Returns the first option whose text matches exactly (ordinal, case-sensitive), or -1.
    /// </summary>
    public static int GetIndex(string value, TMP_Dropdown dropDown) {
        int index = -1;
        for(int i = 0; i<dropDown.options.Count; i++) {
            if(dropDown.options[i].text.Equals(value)) {
                index = i;
                break;
            }
        }
        return index;
    }

    public static void SetValue(string value, TMP_Dropdown dropDown, bool notify = false) {
        int index = GetIndex(value, dropDown);
        // Unknown text leaves the selection unchanged. With notify true, the value setter is used,
        // which fires onValueChanged.
        if(index >= 0) {
            if(notify) {
                dropDown.value = index;
            } else {
                dropDown.SetValueWithoutNotify(index);
            }
        }
    }
}
