/*
 * Runs the daily bonus popup, which has a per-day reward row and an accumulated-reward track with
 * a slider and tier markers. Opening the window or a DayRefresh event calls refreshUI. It reads
 * the state from DailyBonusManager, fills the day patterns and markers, and starts a repeating
 * timer the first time. OnCollect records the collect day and shows the reward. The amounts are
 * doubled when the claim comes from the rewarded-ad callback in onWatchVideo, and the slider
 * animates once the reward display finishes. Markers call onClaimAccumulated to claim a tier.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALDATIX.Framework.TimerUtil;
using static JALDATIX.Localization;

/**
 * Daily Bonus 界面， 包括7D 和累计奖励
 */
public class DailyBonusController : UIPopWindow , IEventHandler<CheckRewardAdsEvent>,IEventHandler<DayRefresh>
{
    /// <summary>
    /// Each non-null slot i gets day i + 1 and list[i], so the manager's normal bonus list needs at
    /// least as many entries as this array.
    /// </summary>
    public DailyBonusDayPattern[] m_days;
    /// <summary>
    /// Slot i shows accumulated entry i, so the accumulated list needs at least this many entries.
    /// </summary>
    public DailyBonusGrandTotal[] m_grandTotals;
    public Slider m_Slider;
    public Text timeLabel;
    public Transform timeNode;
    public Transform videoNode;
    public Text claimLabel;
    
    void Start()
    {
        // Paired with the Unsubscribe calls in OnDestroy.
        EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);
        EventManager.Instance.Subscribe<DayRefresh>(this);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
        EventManager.Instance.Unsubscribe<DayRefresh>(this);
    }
    /// <summary>
    /// Updates only the video button when ad availability changes, and only while today's bonus can
    /// still be claimed; otherwise UpdateHandle keeps it hidden.
    /// </summary>
    public void OnNotify(CheckRewardAdsEvent message)
    {
        if (Singleton<DailyBonusManager>.Instance.CanShowDailyBonus())
        {
            videoNode.gameObject.SetActive(SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.DoubleDailyBonus));
        }
    }
    public void OnNotify(DayRefresh message)
    {
        refreshUI();
    }
    /// <summary>
    /// Set in refreshUI; OnCollect and OnEffectEnd store m_RewardDay + 1 as the collect day.
    /// </summary>
    private int m_RewardDay;
    
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        refreshUI();
    }

    /// <summary>
    /// Makes refreshUI start the timer only once, although it runs on open, on each day change and
    /// after each collect.
    /// </summary>
    private bool _isInited;
    private void refreshUI()
    {
        bool canShowDaily = Singleton<DailyBonusManager>.Instance.CanShowDailyBonus();
        m_RewardDay = Singleton<DailyBonusManager>.Instance.GetBounsDay();
        int m_CurrentDay = Singleton<DailyBonusManager>.Instance.getCurrentDay();
        var list =  Singleton<DailyBonusManager>.Instance.getNormalBonus();
        for (int i = 0; i < m_days.Length; i++)
        {
            if (m_days[i] != null)
            {
                m_days[i].SetCurrentDay(m_RewardDay, m_CurrentDay, i + 1, list[i], this);
            }
        }
        
        // 累计活动相关
        var grantTotalBonus =  Singleton<DailyBonusManager>.Instance.getAccumulatedBonus();
        // The last entry's day is the end of the track, which assumes the list is in ascending day
        // order; an empty list throws here.
        int maxDay = grantTotalBonus[grantTotalBonus.Count - 1].day;
        int accumulatedDay =  Singleton<DailyBonusManager>.Instance.getAccumulatedDay();
        // Clamped so the slider stops at full: maxDay 28 with accumulatedDay 30 gives a value of
        // 1.
        accumulatedDay = Math.Min(maxDay,accumulatedDay);
        float value = (float)accumulatedDay / (float)maxDay;
        m_Slider.value = value;
        
        // 修正x坐标
        float sliderLength = m_Slider.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
        
        for (int i = 0; i < m_grandTotals.Length; i++)
        {
            TableDailyBonus item = grantTotalBonus[i];
            if (m_grandTotals[i] != null)
            {
                m_grandTotals[i].setDay(accumulatedDay, item.day,this);
                float percent = (float)item.day / (float)maxDay;
                // Maps percent 0..1 to -length/2..+length/2: with sliderLength 600 and a tier at
                // day 7 of 28, percent 0.25 gives x = 600 * (0.25 - 0.5) = -150.
                var d = sliderLength * (percent - 0.5f);
                UIUtils.SetLocalPositionX(m_grandTotals[i].transform, d);
            }
        }
        // Runs at once so the labels are correct before the first timer tick.
        UpdateHandle();
        if (!_isInited)
        {
            _isInited = true;
            startTimer(1, UpdateHandle, true);
        }
    }
    
    /// <summary>
    /// Each tick checks whether today's bonus can be claimed. If it can, the countdown is hidden
    /// and the label reads claim. If not, the countdown is shown, the video button is hidden and
    /// the label reads OK. Because this runs on every tick, the window switches to claim mode when
    /// the refresh time passes.
    /// </summary>
    private void UpdateHandle()
    {
        if (Singleton<DailyBonusManager>.Instance.CanShowDailyBonus())
        {
            timeNode.gameObject.SetActive(false);
            videoNode.gameObject.SetActive(SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.DoubleDailyBonus));
            claimLabel.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_claim);
        }
        else
        {
            timeNode.gameObject.SetActive(true);
            refreshTime();
            videoNode.gameObject.SetActive(false);
            claimLabel.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_ok);
        }
    }

    /// <summary>
    /// Compares the stored date int with the current refresh date and saves the new one when they
    /// differ, so it returns true once per refresh day and each call uses up the change.
    /// </summary>
    private bool IsRefreshDayChange()
    {
        var key = "ck_last_refresh_time_int";
        var time = LocalStorage.GetInt(key);
        var newTime = NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime());
        if (time != newTime)
        {
            LocalStorage.SetInt(key,newTime);
            return true;
        }

        return false;
    }

    private void refreshTime()
    {
        int countDown = Singleton<DailyBonusManager>.Instance.getNextDayTimeLeft();
        timeLabel.text = Utils.GetLetterTime(countDown, true);
    }

    public void ShowCollectEffect()
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger("effect");
        }
    }
    
    /* 播完effect 之后才处理数据逻辑 */
    public void OnEffectEnd()
    {
        Singleton<DailyBonusManager>.Instance.SetCollectDay(m_RewardDay + 1);
        // Clamps the reward day to the maximum and makes it 0-based: reward day 9 with a maximum
        // of 7 gives index 6. Close is passed on, so the window shuts when the pack is dismissed.
        int day =Mathf.Min(m_RewardDay, Singleton<DailyBonusManager>.Instance.MaxDailyBonusDay) - 1;
        string desc = L("ui_common_reward_desc");
        GameUtils.ShowRewardPack(RewardPackType.DailyBonus, day,"daily_Bonus",desc, Close);
    }

    #region 按钮相应

    /// <summary>
    /// The close button does nothing while today's bonus is unclaimed, so the player has to collect
    /// first.
    /// </summary>
    protected override void OnBtnClose()
    {
        if (!Singleton<DailyBonusManager>.Instance.CanShowDailyBonus())
        {
            base.OnBtnClose();
        }
    }

    public void OnCollect()
    {
        // Once the bonus is claimed, the collect button acts as OK.
        if (!Singleton<DailyBonusManager>.Instance.CanShowDailyBonus())
        {
            Close();
            return;
        }
        
        // Ignores taps while a rewarded ad is playing, so the day isn't collected before the
        // doubled claim arrives.
        if(_isWatching)
            return;
        // Runs before refreshUI so the refreshed row and track show the collected state.
        Singleton<DailyBonusManager>.Instance.SetCollectDay(m_RewardDay + 1);
        var props=  Singleton<DailyBonusManager>.Instance.getPropsByDay(m_RewardDay, 1);
        // Set only by the ad callback in onWatchVideo.
        if (_douleReward)
        {
            foreach (var prop in props)
            {
                prop.amount *= 2;
            }
        }
        // accumulatedAddAnim is the callback, so the slider tween starts after the reward display.
        GameUtils.ShowReward(props, "daily_Bonus","", accumulatedAddAnim,false,"-1");
        refreshUI();
    }

    private void accumulatedAddAnim()
    {
        // Recomputes the same clamped ratio as refreshUI and tweens the slider to it over 0.5.
        var grantTotalBonus =  Singleton<DailyBonusManager>.Instance.getAccumulatedBonus();
        int maxDay = grantTotalBonus[grantTotalBonus.Count - 1].day;
        int accumulatedDay =  Singleton<DailyBonusManager>.Instance.getAccumulatedDay();
        accumulatedDay = Math.Min(maxDay,accumulatedDay);
        float value = (float)accumulatedDay / (float)maxDay;
        m_Slider.DOValue(value, 0.5f);
    }

    /* 领取累计积分之后 */
    public void onClaimAccumulated(int day)
    {
        // Records the claimed tier, then shows its rewards and closes the window when they are
        // dismissed.
        var props = Singleton<DailyBonusManager>.Instance.getPropsByDay(day, 2);
        Singleton<DailyBonusManager>.Instance.setAccumulatedClaimDay(day);
        var desc = L("ui_common_reward_desc");

        GameUtils.ShowReward(props,"daily_Bonus_Accumulated",desc,Close,false,"-1");
    }
    
    bool _isWatching = false;
    bool _douleReward = false;
    /// <summary>
    /// Acts only when an ad can be shown. The callback clears _isWatching, turns on doubling and
    /// calls OnCollect again, so the doubled claim goes through the same checks.
    /// </summary>
    public void onWatchVideo()
    {
        var place = AdDefine.GameRewardVideoAdsPlace.DoubleDailyBonus;
        if (SingletonPersistent<AdManager>.Instance.CanShowRewardAds(place))
        {
            _isWatching = true;
            SingletonPersistent<AdManager>.Instance.ShowRewardAds(place, (rewardId) =>
            {
                _isWatching = false;
                _douleReward = true;
                OnCollect();
            });
        }
    }

    #endregion
    
    static public void createAndPopup (Action<UIPopWindow> onLoaded = null, System.Object args = null , System.Action callBack = null,bool forceOpen  = false)
    {
        Singleton<UIManager>.Instance.OpenPopWindow ("daily_bonus/Prefabs/daily_bonus", onLoaded, args, callBack, forceOpen);
    }
}
