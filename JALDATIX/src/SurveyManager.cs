using System;
using System.Collections.Generic;

/// <summary>
/// The player survey: which survey of the survey table runs now (by server time), its questions,
/// the time left, and whether this player has finished it (the finished survey's id is in the
/// save).
/// </summary>
public class SurveyManager
{
    /// <summary>
    /// Event ids the survey screens log.
    /// </summary>
    public static class LogAction
    {
        public const string ActivitySurveyShow = "activity_survey_show";
        public const string SurveyDialogShow = "survey_dialog_show";
        public const string ChooseAnswer = "choose_answer";
        public const string GetReward = "get_reward";
    }

    private const int SECONDS_PER_DAY = 24 * 60 * 60;

    /// <summary>
    /// The time window of each survey row, parsed once.
    /// </summary>
    private readonly Dictionary<TableSurvey, ActivityTimeProprty> m_Windows = new Dictionary<TableSurvey, ActivityTimeProprty>();

    /// <summary>
    /// The survey whose window holds the server time now; null when none runs or the server time is unknown.
    /// </summary>
    public TableSurvey CurrSurvey
    {
        get
        {
            List<TableSurvey> list = TableManager.GetSurveyList();
            if (list == null)
            {
                return null;
            }
            for (int i = 0; i < list.Count; i++)
            {
                ActivityTimeProprty window = GetWindow(list[i]);
                if (window != null && window.IsOpen())
                {
                    return list[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The current survey's questions in table order; empty when no survey runs.
    /// </summary>
    public List<TableSurveyQuestion> Qustions
    {
        get
        {
            List<TableSurveyQuestion> result = new List<TableSurveyQuestion>();
            TableSurvey survey = CurrSurvey;
            List<TableSurveyQuestion> all = TableManager.GetSurveyQuestionList();
            if (survey == null || all == null)
            {
                return result;
            }
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i].surveyId == survey.id)
                {
                    result.Add(all[i]);
                }
            }
            return result;
        }
    }

    public int QuestionNum
    {
        get { return Qustions.Count; }
    }

    /// <summary>
    /// Whole days since the current survey began: the index into each question's per-day answer ratios and
    /// answer counts, so it stops at the last day those lists hold.
    /// </summary>
    public int PassedDays
    {
        get
        {
            TableSurvey survey = CurrSurvey;
            if (survey == null)
            {
                return 0;
            }

            long now = GameUtils.GetServerTimeInSecond();
            int days = (int)((now - GetWindow(survey).BeginTime) / SECONDS_PER_DAY);
            int lastDay = int.MaxValue;
            foreach (TableSurveyQuestion q in Qustions)
            {
                int ratios = q.selectFirstRatio != null ? q.selectFirstRatio.Length : 0;
                int people = q.peopleNum != null ? q.peopleNum.Length : 0;
                lastDay = Math.Min(lastDay, Math.Min(ratios, people) - 1);
            }
            return Math.Max(0, Math.Min(days, lastDay));
        }
    }

    /// <summary>
    /// True while a survey with questions runs, has time left and this player has not finished it.
    /// </summary>
    public bool CanShowSurvey
    {
        get
        {
            TableSurvey survey = CurrSurvey;
            if (survey == null || QuestionNum == 0)
            {
                return false;
            }
            if (SingletonPersistent<StorageManager>.Instance.GetStorage().survey.finishId == survey.id)
            {
                return false;
            }
            return GetLeftTime().TotalSeconds >= 1;
        }
    }

    /// <summary>
    /// Time until the current survey ends; zero when none runs.
    /// </summary>
    public TimeSpan GetLeftTime()
    {
        TableSurvey survey = CurrSurvey;
        if (survey == null)
        {
            return TimeSpan.Zero;
        }
        return TimeSpan.FromSeconds(GetWindow(survey).GetCountDown());
    }

    /// <summary>
    /// Marks the current survey done for this player, so it is not offered again.
    /// </summary>
    public void FinishSurvey()
    {
        TableSurvey survey = CurrSurvey;
        if (survey != null)
        {
            SingletonPersistent<StorageManager>.Instance.GetStorage().survey.finishId = survey.id;
        }
    }

    private ActivityTimeProprty GetWindow(TableSurvey survey)
    {
        ActivityTimeProprty window;
        if (!m_Windows.TryGetValue(survey, out window))
        {
            window = new ActivityTimeProprty(survey.beginTime, survey.endTime, null);
            m_Windows.Add(survey, window);
        }
        return window;
    }
}
