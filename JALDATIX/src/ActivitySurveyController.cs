/*
 * Fills the survey tab from SurveyManager's current survey and keeps its countdown running on a
 * one-second timer that is started in Start and stopped in OnDestroy. Both OnShow and the timer
 * can switch the tab to the time-end state: OnShow does so when the manager says no survey can be
 * shown, and the timer does so when less than one second is left.
 */
using JALDATIX.Framework.TimerUtil;
using JALDATIX.Survey;
using UnityEngine;
using UnityEngine.UI;

public class ActivitySurveyController : ActivityMainSubController
{
    public Text leftTimeText;
    public Text subjectText;
    public Text rewardDspText;
    public Text rewardNumText;
    public Button surveyBtn;
    public GameObject rewardObj;
    public Text finishedOrTimeOutText;

    private TableSurvey _data;
    private int _questionNum;
    private Timer _timer;
    /// <summary>
    /// Limits the show event to one log per controller instance, however often the tab is shown.
    /// </summary>
    private bool _recorded;

    private void Start()
    {
        surveyBtn.onClick.AddListener(OnBeginSurvey);
        
        InitData();
        UpdateUi();
        _timer = Timer.Start(1f, UpdateLeftTime);
    }

    private void OnDestroy()
    {
        _timer.Stop();
        surveyBtn.onClick.RemoveAllListeners();
    }

    public override void OnShow()
    {
        base.OnShow();
        if (!_recorded)
        {
            _recorded = true;
            Debug.Log("Recored ActivitySurveyShow");
            Singleton<LogMan>.Instance.SurveyRecord(SurveyManager.LogAction.ActivitySurveyShow);
        }
        
        InitCanShowSurvey();
    }

    private void InitCanShowSurvey()
    {
        if (Singleton<SurveyManager>.Instance.CanShowSurvey)
        {
            rewardObj.SetActive(true);
            finishedOrTimeOutText.enabled = false;
            surveyBtn.gameObject.SetActive(true);
        }
        else
        {
            rewardObj.SetActive(false);
            finishedOrTimeOutText.enabled = true;
            finishedOrTimeOutText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_survey_timeend);
            surveyBtn.gameObject.SetActive(false);
        }
    }

    private void InitData()
    {
        _data = Singleton<SurveyManager>.Instance.CurrSurvey;
        _questionNum = Singleton<SurveyManager>.Instance.QuestionNum;
    }

    private void UpdateUi()
    {
        if (_data == null)
            return;
        subjectText.text = Singleton<LanguageManager>.Instance.GetStringByKey(_data.subjectKey);
        rewardDspText.text = string.Format(
            Singleton<LanguageManager>.Instance.GetStringByKey(_data.rewardDescKey), _questionNum);
        var reward = TableManager.GetRewardByID(_data.rewardId);
        if (reward != null && reward.rewards != null && reward.rewards.Count > 0)
        {
            // Only the first reward entry's RandomValue is shown; with no entries the text keeps
            // its previous value.
            rewardNumText.text = reward.rewards[0].RandomValue.ToString();
        }
        UpdateLeftTime();
    }

    private void UpdateLeftTime()
    {
        // With no current survey, neither the time text nor the time-end switch is updated.
        if (_data == null)
            return;
        if (leftTimeText)
        {
            var leftTime = Singleton<SurveyManager>.Instance.GetLeftTime();
            leftTimeText.text =
                Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_common_endsin) + " " + Utils.GetTimeString2((int) leftTime.TotalSeconds);
            
            // Repeats the unavailable branch of InitCanShowSurvey, so the tab changes state
            // without waiting for the next OnShow.
            if (leftTime.TotalSeconds < 1)
            {
                rewardObj.SetActive(false);
                finishedOrTimeOutText.enabled = true;
                finishedOrTimeOutText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_survey_timeend);
                surveyBtn.gameObject.SetActive(false);
            }
        }
    }

    private void OnBeginSurvey()
    {
        Singleton<UIManager>.Instance.OpenPopWindow("Survey/Prefabs/Survey");
    }
}
