/*
 * Shows an activity task in the level-lose view. Init picks the task icon and progress count, then
 * a one-second timer refreshes the remaining time for Challenge or WorldChef activities.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using JALDATIX.Framework.TimerUtil;

public class LoseModeSpriteCtrl: MonoBehaviour
{
    public Text numText;
    public Text leftTimeText;
    private Timer _leftTimer;

    public Sprite customerSprite;
    public Sprite coinSprite;
    public Sprite foodSprite;
    public Sprite levelSprite;
    public Image image;

    public Sprite challengeIcon;
    public Sprite worldchefIcon;
    public Image iconImage;

    private ActivityInLevelLoseInfo m_Info = null;
    private ActivityBase m_Activity = null;

    /// <summary>
    /// A null info returns before the timer starts, so the remaining time is never drawn.
    /// </summary>
    public void Init(ActivityInLevelLoseInfo info)
    {
        m_Info = info;
        if (info == null)
            return;
        m_Activity = Singleton<ActivityManager>.Instance.GetActivity(info.ActivityType);
        // Task types without a case keep whatever sprite the image already has.
        switch (info.Type)
        {
            case ActivityTaskType.ServeCustomer:
                image.sprite = customerSprite;
                break;
            case ActivityTaskType.GetCoin:
                image.sprite = coinSprite;
                break;
            case ActivityTaskType.ServeFood:
                image.sprite = foodSprite;
                break;
            case ActivityTaskType.PassLevel:
                image.sprite = levelSprite;
                break;
        }
        image.SetNativeSize();
        // For example, a ProgressNum of 5 shows as x5.
        numText.text = "x"+info.ProgressNum.ToString();
        UpdateLeftTime();
        _leftTimer = Timer.Start(1, UpdateLeftTime);
    }

    void OnDestroy()
    {
        if (_leftTimer != null)
            _leftTimer.Stop();
    }

    void UpdateLeftTime()
    {
        if (!leftTimeText)
            return;
        if (m_Info.ActivityType == EnumActivityType.Challenge)
        {
            if (m_Activity != null)
            {
                TimeSpan ts = (m_Activity as JALDATIX.Challenge.ActivityChallenge).CalcLeftTime();
                // Total seconds are rounded here, so 12.6 s becomes 13, while the WorldChef branch
                // uses the countdown value as it is returned.
                leftTimeText.text = Utils.GetTimeString2(Mathf.RoundToInt((float)ts.TotalSeconds));
                iconImage.sprite = challengeIcon;
            }
            return;
        }
        // Other activity types leave the time text and icon unchanged.
        if(m_Info.ActivityType == EnumActivityType.WorldChef)
        {
            if (m_Activity != null)
            {
                leftTimeText.text = Utils.GetTimeString2(m_Activity.ActivityTimeProprty.GetCountDown());
                iconImage.sprite = worldchefIcon;
            }
        }
    }
}
