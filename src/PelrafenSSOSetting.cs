/// <summary>
/// The SSO organisation form: child OrgBlock.
/// </summary>
public class PelrafenSSOSetting : PelrafenBaseSettings
{
    PelrafenInputField orgField;

    // In Awake, so SSOScript.Start can already prefill the organisation.
    void Awake()
    {
        orgField = AddField("OrgBlock");
    }

    public void SetOrgFieldValue(string value)
    {
        orgField.SetTextValue(value);
    }

    public bool CheckFields()
    {
        return CheckNotEmpty(orgField, "Enter your organization name");
    }

    public PelrafenInputField GetOrgField()
    {
        return orgField;
    }
}
