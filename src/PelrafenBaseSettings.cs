using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Base of the form panels. Subclasses put their fields in fields; the VR keyboard's keys go to
/// the one selected field.
/// </summary>
public class PelrafenBaseSettings : MonoBehaviour
{
    public const string ENTER_KEY = "ENTER";
    public const string BACKSPACE_KEY = "BACK";

    protected List<PelrafenInputField> fields = new List<PelrafenInputField>();

    /// <summary>
    /// The panel starts with no field selected.
    /// </summary>
    protected virtual void Start()
    {
        foreach (PelrafenInputField field in fields)
        {
            field.Unselect();
        }
    }

    /// <summary>
    /// ENTER ends the editing and unselects the field, BACK removes the last character, and any
    /// other key is typed as it is. With no field selected the key is ignored.
    /// </summary>
    public void HandleInput(string key)
    {
        PelrafenInputField field = fields.Find(f => f != null && f.IsSelected);
        if (field == null || key == null)
        {
            return;
        }
        if (key == ENTER_KEY)
        {
            field.Unselect();
        }
        else if (key == BACKSPACE_KEY)
        {
            string text = field.text;
            if (text.Length > 0)
            {
                field.SetTextValue(text.Substring(0, text.Length - 1));
            }
        }
        else
        {
            field.SetTextValue(field.text + key);
        }
    }

    /// <summary>
    /// Called by a field when it is clicked: every other field of this panel is unselected.
    /// </summary>
    public void SetSelectedField(PelrafenInputField selected)
    {
        foreach (PelrafenInputField field in fields)
        {
            if (field != selected)
            {
                field.Unselect();
            }
        }
    }

    /// <summary>
    /// Switches a password field between hidden and shown characters.
    /// </summary>
    protected void TogglePassword(PelrafenInputField field)
    {
        field.inputField.contentType = field.inputField.contentType == TMP_InputField.ContentType.Password
            ? TMP_InputField.ContentType.Standard
            : TMP_InputField.ContentType.Password;
    }

    /// <summary>
    /// Finds the PelrafenInputField on the direct child with that name and adds it to fields.
    /// </summary>
    protected PelrafenInputField AddField(string childName)
    {
        PelrafenInputField field = transform.Find(childName).GetComponent<PelrafenInputField>();
        fields.Add(field);
        return field;
    }

    protected bool CheckNotEmpty(PelrafenInputField field, string message)
    {
        if (string.IsNullOrEmpty(field.text.Trim()))
        {
            field.SetErrorState(message);
            return false;
        }
        return true;
    }
}
