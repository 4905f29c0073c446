/*
 * Backs the registration form: Awake binds the four named children into the base panel's field
 * list, so keyboard keys and selection reach them, and CheckFields validates them all before
 * callers read them through the getters.
 */
using Services;

/// <summary>
/// The registration form: children EmailBlock, PasswordBlock, FirstNameBlock and LastNameBlock.
/// </summary>
public class PelrafenJoinSettings : PelrafenBaseSettings
{
    PelrafenInputField emailField;
    PelrafenInputField passwordField;
    PelrafenInputField firstField;
    PelrafenInputField lastField;

    /// <summary>
    /// Runs before the base Start, which then unselects the fields added here; a missing child
    /// makes AddField fail on transform.Find's null.
    /// </summary>
    void Awake()
    {
        emailField = AddField("EmailBlock");
        passwordField = AddField("PasswordBlock");
        firstField = AddField("FirstNameBlock");
        lastField = AddField("LastNameBlock");
    }

    /// <summary>
    /// Every field is checked, so each shows its own error.
    /// </summary>
    public bool CheckFields()
    {
        bool valid = true;
        // The email is checked as typed, without trimming.
        if (!Validation.IsValidEmail(emailField.text))
        {
            emailField.SetErrorState("Enter a valid email");
            valid = false;
        }
        // The &= operator does not short-circuit, so each CheckNotEmpty still runs after an
        // earlier failure.
        valid &= CheckNotEmpty(passwordField, "Enter a password");
        valid &= CheckNotEmpty(firstField, "Enter your first name");
        valid &= CheckNotEmpty(lastField, "Enter your last name");
        return valid;
    }

    public PelrafenInputField GetEmailField()
    {
        return emailField;
    }

    public PelrafenInputField GetPasswordField()
    {
        return passwordField;
    }

    public PelrafenInputField GetFirstField()
    {
        return firstField;
    }

    public PelrafenInputField GetLastField()
    {
        return lastField;
    }

    public void ShowHidePassword()
    {
        TogglePassword(passwordField);
    }
}
