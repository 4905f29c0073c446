using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One text field of a settings panel. Clicking it, or selecting its TMP_InputField, makes it the
/// panel's selected field, which then receives the VR keyboard's keys through
/// PelrafenBaseSettings.HandleInput. A click also selects the TMP_InputField, so its onSelect
/// event (wired to the scene script's SelectHandler) opens the keyboard.
/// </summary>
public class PelrafenInputField : MonoBehaviour, IPointerClickHandler
{
    [Tooltip("will be taken from this object or its children, if not specified")]
    public TMP_InputField inputField;
    [Tooltip("optional; shows the message of SetErrorState")]
    public TextMeshProUGUI errorText;

    private bool selected;

    public string text
    {
        get { return inputField.text; }
    }

    public bool IsSelected
    {
        get { return selected; }
    }

    void Awake()
    {
        if (inputField == null)
        {
            inputField = GetComponentInChildren<TMP_InputField>();
        }
        inputField.onSelect.AddListener(value => MarkSelected());
        ClearErrorState();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        MarkSelected();
        inputField.Select();
    }

    /// <summary>
    /// Tells the panel above that this is now its selected field.
    /// </summary>
    private void MarkSelected()
    {
        PelrafenBaseSettings settings = GetComponentInParent<PelrafenBaseSettings>();
        if (settings != null)
        {
            settings.SetSelectedField(this);
        }
        selected = true;
    }

    public void Unselect()
    {
        selected = false;
    }

    public void SetTextValue(string value)
    {
        inputField.text = value ?? "";
        ClearErrorState();
    }

    public void OnClearButton()
    {
        SetTextValue("");
    }

    public void SetErrorState(string message)
    {
        if (errorText != null)
        {
            errorText.text = message;
            errorText.gameObject.SetActive(true);
        }
    }

    private void ClearErrorState()
    {
        if (errorText != null)
        {
            errorText.gameObject.SetActive(false);
        }
    }
}
