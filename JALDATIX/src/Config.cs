/*
 * Holds the app's static build settings: display name, per-platform package ids, versions and
 * build numbers, supported languages and localized app names. The mutable IsDebug flag feeds
 * GetBuildStatus, and GetAppSecret and GetServerURL branch on that status on every call. Because
 * each getter reads the statics when called, changing IsDebug or a version field at runtime
 * changes what later calls return.
 */
using System.Collections.Generic;
using UnityEngine;

public class Config
{
    /// <summary>
    /// Read fresh by each GetBuildStatus call. Setting it to true switches GetAppSecret to its
    /// non-release result and GetServerURL into the DEBUG branch for every later call.
    /// </summary>
    public static bool IsDebug = false;
    public static string LogProjName = "Cooking7";

    public const string displayName = "Cooking Town";
    public const string ANDROID_PACKAGE_ID = "com.cooking.cookingdom";
    public const string IOS_PACKAGE_ID = "com.cooking.cookingdom";
    public const string OSX_PACKAGE_ID = "com.cooking.cookingdom";
    public const string WINDOWS_PACKAGE_ID = "com.cooking.cookingdom";
    public const bool isAlternate = true;
    public static int mgPayLevel = 1101;

    public static int AndroidBuildNumber = 1;
    public static int IosBuildNumber = 1;
    public static string AndroidVersion = "mg_1.0.1";
    public static string IosVersion = "1.0";

    public static int OSXBuildNumber = 1;
    public static string OSXVersion = "1.0.1";

    public static int WindowsBuildNumber = 1;
    public static string WindowsVersion = "1.0.1";

    /// <summary>
    /// Maps each supported system language to the name shown in its own language.
    /// </summary>
    public static Dictionary<SystemLanguage, string> SupportLanguages = new Dictionary<SystemLanguage, string>()
    {
        { SystemLanguage.English, "English" },
        { SystemLanguage.German, "Deutsch" },
        { SystemLanguage.French, "Français" },
        { SystemLanguage.Japanese, "日本語" },
        { SystemLanguage.Korean, "한국어" },
        { SystemLanguage.ChineseTraditional, "繁體中文" },
        { SystemLanguage.ChineseSimplified, "简体中文" },
        { SystemLanguage.Indonesian, "Bahasa Indonesia" },
        { SystemLanguage.Thai, "ไทย" },
    };

    /// <summary>
    /// Pairs of locale code and localized app name.
    /// </summary>
    public static readonly List<string[]> appNames = new List<string[]>()
    {
        new string[] { "en", displayName },
        new string[] { "zh", "环球美食家" },
        new string[] { "zh_CN", "環球美食家" },
        new string[] { "zh_TW", "環球美食家" },
        new string[] { "zh_HK", "環球美食家" }
    };

    public static string GetAppSecret()
    {
        // GetBuildStatus never returns TEST, so a debug build falls through to the final else
        // branch.
        BuildStatus status = GetBuildStatus();
        if (status == BuildStatus.RELEASE)
        {
            return "YOUR_APP_SECRET";
        }
        else if (status == BuildStatus.TEST)
        {
            return "foobar";
        }
        else
        {
            return "foobar";
        }
    }

    /// <summary>
    /// Only DEBUG or RELEASE comes back here, so the TEST and LOG branches elsewhere are not
    /// reached through this method.
    /// </summary>
    public static BuildStatus GetBuildStatus()
    {
        // With IsDebug false, the result is always RELEASE, whatever the platform or version
        // fields hold.
        if (IsDebug)
        {
            return BuildStatus.DEBUG;
        }

        return BuildStatus.RELEASE;
    }

    /// <summary>
    /// Returns a constant that does not depend on the build status or the platform.
    /// </summary>
    public static string GetLoadType()
    {
        return "bundle";
    }

    /// <summary>
    /// Returns a constant that does not depend on IsDebug, unlike GetBuildStatus.
    /// </summary>
    public static string GetDebugDefine()
    {
        return "none";
    }

    /// <summary>
    /// Gives the Android version string on every platform.
    /// </summary>
    public static string GetAppVersion()
    {
        // Interpolating a null string yields "", so a null AndroidVersion returns an empty string
        // rather than null.
        return $"{AndroidVersion}";
    }

    /// <summary>
    /// Server types with no address set return an empty string, so callers need to handle "".
    /// </summary>
    public static string GetServerURL(ServerURLType urlType)
    {
        // Starting from "" means any enum value without a case keeps the empty string.
        string url = "";
        BuildStatus status = GetBuildStatus();
        // The status is a single value, so at most one of the two switch blocks runs on a given
        // call.
        if (status == BuildStatus.RELEASE)
        {
            switch (urlType)
            {
                case ServerURLType.LOGIN_SERVER_URL:
                    url = "http://203.0.113.10:8080";
                    break;
                case ServerURLType.RESOURCES_SERVER_URL:
                    url = "";
                    break;
                case ServerURLType.NOTICE_SERVER_URL:
                    url = "";
                    break;
                case ServerURLType.FB_CDN_RESOURCE_URL:
                    url = "";
                    break;
                case ServerURLType.LOG_SERVER_URL:
                    url = "";
                    break;
                case ServerURLType.LOG_SERVER_URL_2:
                    url = "";
                    break;
                case ServerURLType.PURCHASE_URL:
                    url = "";
                    break;
                case ServerURLType.SHARE_URL:
                    url = "";
                    break;
                case ServerURLType.ECPM_URL:
                    url = "";
                    break;
            }
        }

        // The LOG status shares the debug server addresses.
        if (status == BuildStatus.DEBUG || status == BuildStatus.LOG)
        {
            // Only two types get a non-empty address in this block, and every other case sets "".
            switch (urlType)
            {
                case ServerURLType.LOGIN_SERVER_URL:
                    url = "http://203.0.113.11:9487";
                    break;
                case ServerURLType.RESOURCES_SERVER_URL:
                    url = "http://203.0.113.12/cookingdom_res";
                    break;
                case ServerURLType.NOTICE_SERVER_URL:
                    url = "";
                    break;
                case ServerURLType.FB_CDN_RESOURCE_URL:
                    url = "";
                    break;
                case ServerURLType.LOG_SERVER_URL:
                    url = "";
                    break;
                case ServerURLType.LOG_SERVER_URL_2:
                    url = "";
                    break;
                case ServerURLType.PURCHASE_URL:
                    url = "";
                    break;
                case ServerURLType.SHARE_URL:
                    url = "";
                    break;
                case ServerURLType.ECPM_URL:
                    url = "";
                    break;
            }
        }

        // Each address is a setting, the environment variable GAME_<type> (e.g. GAME_LOGIN_SERVER_URL);
        // the fixed addresses above are not called.
        url = System.Environment.GetEnvironmentVariable("GAME_" + urlType) ?? "";
        return url;
    }
}
