/*
 * Entrance icon for the ranked event. It shows the last score gain as a short flying label and
 * then calls back, and it shows either a countdown or a result text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static JALDATIX.Localization;

public class ActivityWorldChefIcon : ActivityEntranceIcon
{
    public Text progressText;
    public GameObject flyObj;

    Action _onFlyOver;
    
    public override void FlyReward(int reward, Action callback)
    {
        progressText.text = "x" + reward;
        _onFlyOver = callback;
        flyObj.SetActive(true);
        // The callback fires from a 1.3 second timer, not from the animation itself.
        JALDATIX.Framework.TimerUtil.Timer.Start(1.3f, FlyProgressOver);
        Debug.Log("ActivityWorldChefIcon fly progress added : " + reward);
    }

    void FlyProgressOver()
    {
        // Unity's == reports a destroyed component as null, so a timer that outlives the icon does
        // nothing.
        if (this == null)
            return;
        
        _onFlyOver?.Invoke();
        flyObj.SetActive(false);
    }

    public override void OnClick()
    {
        if (!Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.OfflineNoNet, true))
        {
            base.OnClick();
        }
    }



    protected override void RefreshTimeText()
    {
        if (m_Activity != null && m_Activity.ActivityTimeProprty != null)
        {
            // In the display phase the countdown is replaced by a fixed result label.
            if (m_Activity.IsDisplay())
            {
                TimeText.text = L(EnumTextKey.UI_survey_result);
            }
            else
            {
                int sec = m_Activity.ActivityTimeProprty.GetCountDown();
                TimeText.text = Utils.GetTimeString2(sec);
            }        
        }
    }
}
