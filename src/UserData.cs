/*
 * Serializable user record that starts with an empty UserInfo and version 1.
 */
using System;

[Serializable]
public class UserData
{
    public UserInfo userInfo;
    public bool isFileAccessPromptDenied;
    public int version = 1;

    public UserData() 
    {
        userInfo = new UserInfo();
        version = 1;

    }
}
