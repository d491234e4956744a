/*
 * Defines the server URL slots, HTTP verbs, GM panel control kinds, login status, interop
 * commands, and the social login contract with its result codes.
 */
using UnityEngine;

public enum ServerURLType
{
    LOGIN_SERVER_URL = 0,
    RESOURCES_SERVER_URL = 1,
    NOTICE_SERVER_URL = 2,
    FB_CDN_RESOURCE_URL = 3,
    LOG_SERVER_URL = 4,
    LOG_SERVER_URL_2 = 5,
    PURCHASE_URL = 6,
    SHARE_URL = 7,
    ECPM_URL = 8,
}

public enum HttpType
{
    GET = 0,
    POST = 1,
}

public enum GMUIType
{
    BUTTON,
    INPUT_FIELD
}

public enum LoginStatus
{
    /// <summary>
    /// The values are 1, 2 and 4, so 0 matches no status and an unset field is none of them.
    /// </summary>
    Online          = 1,
    OfflineHasNet   = 2,
    OfflineNoNet    = 4,
}

/// <summary>
/// The byte base type stores each command in a single byte, and the commands use 0 to 3.
/// </summary>
public enum InterOpCommand : byte
{
    RunOnOtherThread    = 0,
    GetAppVersion       = 1,
    CallTest1           = 2,
    CallTest2           = 3,
}

/// <summary>
/// Social
/// </summary>
namespace Social
{
    using System;
    public enum ActionResult
    {
        Success = 0,
        Fail = 1,
        Cancel = 2,
    }

    public enum ErrorCode
    {
        SUCCESS = 0,
        ERROR = 1,
        CANCEL = 2,
    }

    /// <summary>
    /// Count is 3, the number of entries before it including None, so it can size an array indexed
    /// by platform.
    /// </summary>
    public enum SocialPlatformType
    {
        None = 0,
        Facebook = 1,
        Apple = 2,
        Count = 3
    }

    /// <summary>
    /// LogIn and FetchUserInfo report through callbacks with an ActionResult rather than by return
    /// value.
    /// </summary>
    public interface ISocialPlatform
    {
        // 平台类别
        SocialPlatformType platformType { get; }
        // 是否支持
        bool IsSupport { get; }
        bool IsInitialized { get; }
        void Init();
        // 判断是否登录
        bool IsLoggedIn();
        // 登录
        void LogIn(Action<ActionResult> callback);
        // 退出授权
        void LogOut();
        // FetchUserInfo
        void FetchUserInfo(Action<ActionResult, UserInfo> callback);
        // GetAuth Token
        string GetAuthToken();
    }
}
