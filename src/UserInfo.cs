using System;

/// <summary>
/// The user's details kept inside UserData. Nothing in this version reads or writes any of them.
/// </summary>
[Serializable]
public class UserInfo
{
}
