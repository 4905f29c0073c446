/*
 * Yes/no dialog whose click handlers raise confirm or cancel events; Setup fills message and
 * labels and installs callbacks.
 */
using TMPro;
using UnityEngine;

public class CVRUI_ConfirmDialog : MonoBehaviour
{
    public TextMeshProUGUI text;
    public TextMeshProUGUI txtPositiveButton;
    public TextMeshProUGUI txtNegativeButton;
    public event System.Action OnConfirmation;
    public event System.Action OnCancel;

    public void OnPositiveClick()
    {
        OnConfirmation?.Invoke();
    }

    public void OnNegativeClick()
    {
        OnCancel?.Invoke();
    }

    /// <summary>
    /// Assignment replaces earlier subscribers of both events; a null or empty message keeps the
    /// current text, while labels are always overwritten.
    /// </summary>
    public void Setup(string text, System.Action OnConfirm, System.Action OnCancel, string strPositiveButton = "Yes", string strNegativeButton = "No")
    {

        if(!string.IsNullOrEmpty(text))
        {
            this.text.text = text;
        }
        
        this.OnConfirmation = OnConfirm;
        this.OnCancel = OnCancel;   

        txtPositiveButton.text = strPositiveButton;
        txtNegativeButton.text = strNegativeButton;
    }
}
