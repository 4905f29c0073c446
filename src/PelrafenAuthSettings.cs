using Services;

/// <summary>
/// The sign-in form: children EmailBlock and PasswordBlock. An email typed with the prefix
/// "test:" (any case) signs in to the test backend; GetEmailText returns the email without it.
/// </summary>
public class PelrafenAuthSettings : PelrafenBaseSettings
{
    public const string TEST_PREFIX = "test:";

    PelrafenInputField emailField;
    PelrafenInputField passwordField;

    // In Awake, so Login.Start can already prefill the email.
    void Awake()
    {
        emailField = AddField("EmailBlock");
        passwordField = AddField("PasswordBlock");
    }

    public void SetEmailFieldValue(string value)
    {
        emailField.SetTextValue(value);
    }

    /// <summary>
    /// The trimmed email, without the test prefix.
    /// </summary>
    public string GetEmailText()
    {
        string email = emailField.text.Trim();
        if (ShouldPointToTest())
        {
            email = email.Substring(TEST_PREFIX.Length).Trim();
        }
        return email;
    }

    public bool ShouldPointToTest()
    {
        return emailField.text.Trim().StartsWith(TEST_PREFIX, System.StringComparison.OrdinalIgnoreCase);
    }

    public PelrafenInputField GetPasswordField()
    {
        return passwordField;
    }

    /// <summary>
    /// Both fields are checked, so each shows its own error.
    /// </summary>
    public bool CheckFields()
    {
        bool valid = true;
        if (!Validation.IsValidEmail(GetEmailText()))
        {
            emailField.SetErrorState("Enter a valid email");
            valid = false;
        }
        if (!CheckNotEmpty(passwordField, "Enter your password"))
        {
            valid = false;
        }
        return valid;
    }

    public void ClearEmail()
    {
        emailField.OnClearButton();
    }

    public void ShowHidePassword()
    {
        TogglePassword(passwordField);
    }
}
