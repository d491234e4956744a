/*
 * Records each user-progress step for analytics once per device. Each step name is checked against
 * a global local-storage flag keyed by that same string, and only the first call for a step writes
 * the flag and passes the step to the LogMan singleton. GetAppVersion builds a small JSON string
 * holding the app version on first use and caches it.
 */
using UnityEngine;
using SimpleJSON;

//KPI
public static class FBUserStep
{
    /// <summary>
    /// Step values double as local-storage keys, so changing a value makes a device that already
    /// recorded the old string report the step again.
    /// </summary>
    public const string AppLaunch = "App_Launch";
    public const string LoadingStart = "Loading_Start";
    public const string LoadingEnd = "Loading_End";
    public const string StartGame = "Start_Game";
    public const string DirectEnterLevel1 = "Direct_Enter_Lv1";
    public const string LoadingBeginLv1 = "Loading_Begin_Lv1";
    public const string LoadingErrorLv1 = "Loading_Error_Lv1";
    public const string LoadingFirstLevelCloseEnd = "Loading_End_Lv1";
    public const string StartFirstLevel = "Level_Start_Lv1";
    public const string FirstLevelGuideEnd = "Guide_End_Lv1";
    public const string CompleteOne = "Guest_1_Lv1";
    public const string CompleteTwo = "Guest_2_Lv1";
    public const string CompleteThree = "Guest_3_Lv1";
    public const string CompleteFour = "Guest_4_Lv1";
    public const string CompleteFive = "Guest_5_Lv1";
    public const string CompleteSix = "Guest_6_Lv1";
    public const string FirstLevelWin = "Level_Win_Lv1";
    public const string StartSecondLevel = "Level_Start_Lv2";
    public const string SecondLevelWin = "Level_Win_Lv2";
    public const string SecondLevelEnd = "Enter_Island_Lv2";
    public const string UnlockRegion1 = "Unlock_region_1";
    public const string StartThirdLevelBtn = "Level_BtnPlay_Lv3";
    public const string StartThirdLevel = "Level_Start_Lv3";
    public const string ThirdLevelWin = "Level_Win_Lv3";
    public const string ThirdLevelEnd = "Enter_Island_Lv3";
    public const string StartFourthLevelBtn = "Level_BtnPlay_Lv4";
    public const string StartFourthLevel = "Level_Start_Lv4";
    public const string FourthLevelWin = "Level_Win_Lv4";
    public const string FourthLevelEnd = "Enter_Island_Lv4";
    public const string StartFifthLevelBtn = "Level_BtnPlay_Lv5";
    public const string StartFifthLevel = "Level_Start_Lv5";
    public const string FifthLevelWin = "Level_Win_Lv5";
    public const string FifthLevelEnd = "Enter_Island_Lv5";
    public const string Panel_RateUs = "Panel_RateUs";
    public const string StartSixthLevel = "Level_Start_Lv6";
    public const string SixthLevelWin = "Level_Win_Lv6";
    public const string UnlockRegion2 = "Unlock_region_2";
    public const string StartTenthLevel = "Level_Start_lv10";
    public const string TenthLevelWin = "Level_Win_lv10";
    public const string StartTwentyLevel = "Level_Start_lv20";
    public const string TwentyLevelWin = "Level_Win_lv20";

    /// <summary>
    /// An empty string marks the cache as unfilled; the first GetAppVersion call fills it.
    /// </summary>
    private static string _appVersion = "";

    private static string GetAppVersion()
    {
        if (!string.IsNullOrEmpty(_appVersion))
        {
            return _appVersion;
        }

        // Serialises to an object with a single "appV" member taken from Config.
        var jsonObject = new JSONObject();
        jsonObject["appV"] = Config.GetAppVersion();

        _appVersion = jsonObject.ToString();
        return _appVersion;
    }

    public static void FBSetp(string step)
    {
        var existString = LocalStorage.GetGlobalString(step);
        // Only a null or empty stored value lets the step through, so any stored text at all
        // counts as already recorded.
        if (string.IsNullOrEmpty(existString))
        {
            var appVersion = GetAppVersion();
            // The flag is stored before the log call, so if UserStepRecordNew throws, the step
            // stays marked and is not retried on later calls.
            LocalStorage.SetGlobalString(step, "1");
            Singleton<LogMan>.Instance.UserStepRecordNew(step);

        }
    }
}
