/*
 * Looks up the input field under the "SearchBlock" child at startup, adds it to the inherited
 * fields list, and exposes getting, setting and clearing its text to other code.
 */
using UnityEngine;
using UnityEngine.Video;

public class PelrafenSearchSettings : PelrafenBaseSettings
{
    PelrafenInputField searchField;
    protected override void Start() {
        this.searchField = this.transform.Find("SearchBlock").GetComponent<PelrafenInputField>();
        // Added before base.Start() so the field is already in fields when the base setup runs.
        this.fields.Add(this.searchField);
        base.Start();
    }

    /// <summary>
    /// Accepts any search input; it always returns true.
    /// </summary>
    public bool CheckFields(){
        return true;
    }

    public PelrafenInputField GetSearchField(){
        return this.searchField;
    }

    public void SetSearchFieldValue(string value) {
        this.searchField.SetTextValue(value);
    }

    public void ClearField() {
        this.searchField.OnClearButton();
        this.searchField.Unselect();
    }
}
