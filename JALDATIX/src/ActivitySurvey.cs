using System;
using UnityEngine;

/// <summary>
/// The survey activity: a tab of the main activity table that shows the running survey
/// (SurveyManager) and marks itself with a red point until the player has opened it for that
/// survey.
/// </summary>
public class ActivitySurvey : MainTableActivity
{
    public ActivitySurvey(EnumActivityType type, TableActivity activityData)
        : base(type, activityData)
    {
    }

    public override bool IsOpen()
    {
        return base.IsOpen() && Singleton<SurveyManager>.Instance.CurrSurvey != null;
    }

    public override bool CanShow()
    {
        return Singleton<SurveyManager>.Instance.CurrSurvey != null;
    }

    /// <summary>
    /// A dot while the survey can be taken and its tab has not been opened; the opened key holds the id of the
    /// survey last opened, so a new survey shows the dot again.
    /// </summary>
    public override RedPointData GetRedPointData()
    {
        SurveyManager surveys = Singleton<SurveyManager>.Instance;
        if (!surveys.CanShowSurvey)
        {
            return null;
        }

        if (LocalStorage.GetGlobalInt(LocalStorageKey.ActivitySurveyOpened, 0) != surveys.CurrSurvey.id)
        {
            return new RedPointData()
            {
                Type = RedPointType.Point,
            };
        }
        return null;
    }

    public override void TableSelect()
    {
        TableSurvey survey = Singleton<SurveyManager>.Instance.CurrSurvey;
        if (survey != null)
        {
            LocalStorage.SetGlobalInt(LocalStorageKey.ActivitySurveyOpened, survey.id);
        }

        base.TableSelect();
    }

    public override void LoadSubController(Action<ActivityMainSubController> onLoaded)
    {
        ResourceManager.LoadUI(UIDef.UIActivitySurvey, obj =>
        {
            onLoaded(obj != null ? obj.GetComponent<ActivitySurveyController>() : null);
        });
    }
}
