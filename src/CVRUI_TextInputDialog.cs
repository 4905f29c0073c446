/*
 * Dialog returning typed text through a confirm event, blocking confirmation while an email-type
 * field holds an invalid address.
 */
using TMPro;
using UnityEngine;
using Services;

public class CVRUI_TextInputDialog : MonoBehaviour
{
    public TextMeshProUGUI text;
    public PelrafenInputField txtInputField;
    public event System.Action<string> OnConfirmation;
    public event System.Action OnCancel;

    public void OnPositiveClick()
    {
        var text = txtInputField.inputField.text;
        // some content types need extra validation
        if(txtInputField.inputField.contentType == TMP_InputField.ContentType.EmailAddress)
        {
            // On failure the field shows an error and OnConfirmation is not raised, so the dialog
            // waits for another click.
            if (!Validation.IsValidEmail(text))
            {
                txtInputField.SetErrorState("Enter a valid email");
                return;
            }
        }
        OnConfirmation?.Invoke(text);
    }

    public void OnNegativeClick()
    {
        OnCancel?.Invoke();
    }

    public void Setup(string text, System.Action<string> OnConfirm)
    {

        if (!string.IsNullOrEmpty(text))
        {
            this.text.text = text;
        }

        // Replaces earlier confirm subscribers; OnCancel is not set here and must be subscribed
        // separately.
        this.OnConfirmation = OnConfirm;
    }
}
