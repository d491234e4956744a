/*
 * Plain data holders for a user's profile and session fields and for friend entries.
 */
using UnityEngine;

public class BaseUserInfo
{
    public string userId;
    public string userName;
    public string email;
    public string locale;
}

public class UserInfo : BaseUserInfo
{
    public string userToken;
    public int status = 0;
    public string[] userPermissions;
}

public class FriendInfo : BaseUserInfo
{
    /// <summary>
    /// These redeclare the base fields and hide them. A FriendInfo read through a BaseUserInfo
    /// reference sees the base copies.
    /// </summary>
    public string userId;
    public string avatarURL;
    public string userName;
    public string email;
    public string locale;
}
