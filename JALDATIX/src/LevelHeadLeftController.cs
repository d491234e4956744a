/*
 * Drives the top-left level HUD: the time or customer-count display, the goal progress bar, the
 * combo counter with its countdown bar, goal icon animations, buffs and the closed sign. Reset
 * reads the level table passed on open and initialises each child widget, and the game then pushes
 * state in through UpdateUI, OnProgressChanged, RefreshCombo and ComboTick. Coins earned during a
 * combo wait in LevelResult.DelayComboCoin until the streak breaks, RefreshCombo is told to pay
 * them, or the level ends. They move into ComboCoinLogic at once and into ComboCoin only when the
 * fly-in ends. A manual pause stops the looping clock sound, and UpdateUI restarts it while time
 * is still in the warning range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALDATIX.LevelBuff;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.U2D;

/// <summary>
/// 关卡界面左上方控制类，负责管理里面的组件
/// </summary>
public class LevelHeadLeftController : UITopWindow, IEventHandler<ManualGamePauseEvent>
{
    /// <summary>
    /// Seconds the progress bar takes to tween from the old score to the new one.
    /// </summary>
    private readonly float m_TimeDuration = 0.5f;
    /// <summary>
    /// Remaining seconds at or below which the time display switches to its warning state and the
    /// looping clock sound starts.
    /// </summary>
    public int m_TimeWarning = 10;
    public float m_ComboDuration = 0.15f;
    /// <summary>
    /// Delay in seconds between a combo breaking and its stored coins being shown and flown.
    /// </summary>
    public float m_ComboResetDuration = 0.3f;
    /// <summary>
    /// Sorting order of the parent Canvas, read in Start when one exists; otherwise 2000 stays.
    /// </summary>
    private int m_CanvsOrder = 2000;
    /// <summary>
    /// 收集进度超过0.965的时候，不会显示金币/收藏/爱心飘向进度条的特效
    /// </summary>
    public float DoNotShowProgressParticleEffectIfValueMoreThan = 0.965f;

    #region 生命周期相关函数

    private void Start()
    {
        var canvas = this.gameObject.transform.parent.GetComponent<Canvas>();
        if (canvas != null)
            m_CanvsOrder = canvas.sortingOrder;
        EventManager.Instance.Subscribe<ManualGamePauseEvent>(this);
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<ManualGamePauseEvent>(this);
    }

    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);
        // arg must be the level's TableLevel, because Reset casts it and reads its fields
        // directly.
        Reset(arg);
    }

    #endregion

    #region 组件

    public Text m_ComboText;
    public Slider m_ComboCountdown;
    public Image m_ComboCountdownFg;
    public SpriteAtlas m_ComboCountdownFgAtlas;
    protected float comboTarget;
    public LevelComboCoinController m_ComboCoin;
    public LevelTargetAnimator m_TargetAnimator;
    public LevelPrimaryTarget m_PrimaryController;
    public LevelModeController m_ModeController;
    public Slider m_ProgressSlider;
    public Text m_ProgressText;
    public Animator m_ClosedAnimator;
    public List<BuffController> m_Buff; // 关卡中的Buff控制类
    #endregion

    #region 数据相关

    /// <summary>
    /// isWarningPlayed marks that the clock loop is running for the current warning period;
    /// isWarningEnded makes the stop at zero happen only once.
    /// </summary>
    private bool isWarningPlayed;
    private bool isWarningEnded;
    private TableLevel m_LevelData;
    private GameMode m_Mode;
    private int m_ModeValue;
    private GoalMode m_Goal;
    private float m_TotalTime;
    private LevelResult m_LevelResult;
    private int m_LastGoalValue;
    private float comboTime;
    private TableCombo combo;
    private bool _closedShown;
    #endregion


    #region 事件和接口

    /// <summary>
    /// 重置信息
    /// </summary>
    /// <param name="arg">Level Data</param>
    public void Reset(object arg = null)
    {
        // 1 初始化数据
        m_LevelData = (TableLevel) arg;
        m_LevelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
        // Baseline that OnProgressChanged compares each new score against to decide whether to
        // animate.
        m_LastGoalValue = m_LevelResult.Score;
        // 2 初始化组件
        Utils.JumpToAnimation(m_ClosedAnimator, "closed_end", 1f);
        m_TargetAnimator.ShowTarget(m_LevelData.target);
        m_Mode = (GameMode) m_LevelData.mode;
        if (m_LevelData.mode == (int) GameMode.TimeLimit)
        {
            // The table timeout is extended by a buff chosen by goal type, then rounded for
            // display, so 62.6 seconds shows as 63.
            m_TotalTime = m_LevelData.timeout;

            if (m_LevelData.goal == (int) GoalMode.Dish)
                m_TotalTime = Singleton<LevelBuffManager>.Instance.GetDishMoreTimeBuffedValue((int) m_TotalTime);
            else if (m_LevelData.goal == (int) GoalMode.Like)
                m_TotalTime = Singleton<LevelBuffManager>.Instance.GetLikeMoreTimeBuffedValue((int) m_TotalTime);
            m_ModeValue = Mathf.RoundToInt(m_TotalTime);
        }
        else if (m_LevelData.mode == (int) GameMode.CountLimit)
            m_ModeValue = LevelManager.Instance.GetGameBehaviour().GetCustomerManager().GetTotalCustomerCount();
        // needFormat false shows the time as plain seconds rather than mm:ss; UpdateTimeText
        // passes false as well.
        m_ModeController.Init(m_Mode, m_ModeValue, false);
        //顶部金币
        m_Goal = (GoalMode) m_LevelData.goal;
        m_PrimaryController.Init(m_Goal, m_LevelData.goalValue);
        m_ProgressSlider.value = 0;
        m_ProgressText.text = string.Format("0/{0}", m_LevelData.goalValue);
        // With a null combo the count and the countdown bar both go to 0.
        RefreshCombo(0, null, 0);
        m_Buff.ForEach(obj => obj.Refresh());
        // Lets ShowClosedFlag fire again in this level.
        _closedShown = false;
    }

    public BuffController GetBuff(BuffController.BufferType type)
    {
        // List.Find returns null when no buff has this type.
        return m_Buff.Find(item => item.Type == type);
    }

    public void OnNotify(ManualGamePauseEvent msg)
    {
        // Clearing isWarningPlayed lets UpdateUI start the clock loop again after the pause if
        // time is still within the warning range.
        if (msg.isPaused && isWarningPlayed)
        {
            isWarningPlayed = false;
            SingletonPersistent<SoundManager>.Instance.StopMusic(false, EnumAudioKey.snd_TimeClock.ToString());
        }
    }
    #endregion

    #region 界面刷新

    /// <summary>
    /// 刷新时间或者数量
    /// </summary>
    public void UpdateUI()
    {
        // Nothing refreshes while paused, so the display and the clock sound keep their state.
        if (LevelManager.Instance.IsPauseGame())
            return;
        GameBehaviour gameBehaviour = LevelManager.Instance.GetGameBehaviour();
        // 时间模式
        if (m_Mode == GameMode.TimeLimit)
        {
            // Time mode assumes the customer manager is a CustomerManagerTimeLimit.
            float timeRemain = (gameBehaviour.GetCustomerManager() as CustomerManagerTimeLimit).GetRemainTime();
            // Negative time shows as 0 and raises the closed sign; ShowClosedFlag ignores repeats,
            // so calling it on every update plays it once.
            if (timeRemain >= 0)
            {
                UpdateTimeText(timeRemain);
            }
            else
            {
                UpdateTimeText(0);
                ShowClosedFlag();
            }

            // 进入警告时间
            if (timeRemain <= m_TimeWarning)
            {
                // 在进入警告时间的时候播警告音乐
                if (!isWarningPlayed)
                {
                    isWarningPlayed = true;
                    isWarningEnded = false;
                    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_TimeClock,
                        loop: true);
                }

                // 在结束的时候停止音乐
                if (timeRemain <= 0 && !isWarningEnded)
                {
                    isWarningEnded = true;
                    SingletonPersistent<SoundManager>.Instance.StopMusic(false, EnumAudioKey.snd_TimeClock.ToString());
                }
            }
            // 未到警告时间
            else
            {
                isWarningPlayed = false;
            }
        }
        // 数量模式
        else
        {
            // Count mode assumes a CustomerManagerCountLimit; zero customers left raises the
            // closed sign.
            var countRemain = (gameBehaviour.GetCustomerManager() as CustomerManagerCountLimit).GetRemainCount();
            m_ModeController.Refresh(countRemain, false, false);
            if (countRemain == 0)
                ShowClosedFlag();
        }
    }

    /// <summary>
    /// 刷新时间文字的显示，根据比例刷新相关显示
    /// </summary>
    /// <param name="time">剩余时间</param>
    private void UpdateTimeText(float time)
    {
        // Rounds up, so 0.3 seconds still shows as 1; the warning state uses the unrounded time.
        m_ModeController.Refresh(Mathf.CeilToInt(time), time <= m_TimeWarning, false);
    }

    /// <summary>
    /// 更新进度条的通知方法
    /// </summary>
    /// <param name="showPrimaryAnim">是否需要播动画，飞行道具飞入进度条的时候使用。总进度条不需要播动画</param>
    public void OnProgressChanged(bool showPrimaryAnim = false)
    {
        var prevGoalValue = m_LastGoalValue; // 上一次进度
        // ScoreForView is what the bar and text show, against the table's goal value.
        m_LastGoalValue = m_LevelResult.ScoreForView;
        m_ProgressText.text = string.Format("{0}/{1}", m_LastGoalValue, m_LevelData.goalValue);
        if (m_LastGoalValue != prevGoalValue)
        {
            // Example: 20 to 35 with a goal of 100 tweens the bar from 0.2 to 0.35; a lower score
            // still moves the bar but plays no animation.
            RefreshProgress(prevGoalValue, m_LastGoalValue);
            if (m_LastGoalValue > prevGoalValue)
            {
                m_PrimaryController.ShowAnim();
                // GameMode中在进度大于0.965的时候，会出现一个特效，避免和这里重复
                if (m_LastGoalValue / m_LevelResult.GoalValue < DoNotShowProgressParticleEffectIfValueMoreThan)
                {
                    var progressAnimator = m_ProgressSlider.GetComponent<Animator>();
                    progressAnimator.ResetTrigger("show");
                    progressAnimator.SetTrigger("show");
                }
            }
        }
    }


    /// <summary>
    /// 刷新进度条显示
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    private void RefreshProgress(float from, float to)
    {
        var itweenId = "itween_coin_refresh";
        // Stops any running progress tween so two tweens never drive the slider at once; the new
        // one starts from the previous score, not the slider's position.
        iTween.StopByName(this.gameObject, itweenId);
        // iTween calls OnRefreshProgressCallBack by name on this object at each step, so renaming
        // that method stops the bar updating.
        iTween.ValueTo(this.gameObject,
            iTween.Hash("name", itweenId, "from", from, "to", to, "time", m_TimeDuration, "onupdatetarget",
                this.gameObject, "onupdate", "OnRefreshProgressCallBack"));
    }

    private void OnRefreshProgressCallBack(float newValue)
    {
        // Clamps at full: 150 against a goal of 100 gives 1.
        m_ProgressSlider.value = Mathf.Min(1.0f, newValue / m_LevelResult.GoalValue);
    }

    #endregion

    #region target状态变化

    /// <summary>
    /// 通知Target变化
    /// </summary>
    /// <param name="state">改变的状态</param>
    /// <param name="onAnimationEnded">结束时候调用的方法</param>
    public void PlayTargetAnimation(int state, Action<int> onAnimationEnded)
    {
        // State values 3 and 4 are the ones the fly-in and fly-out helpers below use.
        m_TargetAnimator.ChangeState(state, onAnimationEnded);
    }

    public void PlayTargetFlyInAnim(Action<int> onAnimationEnded)
    {
        m_TargetAnimator.ChangeState(3, onAnimationEnded);
    }

    public void PlayTargetFlyOutAnim(Action<int> onAnimationEnded)
    {
        m_TargetAnimator.ChangeState(4, onAnimationEnded);
    }

    /// <summary>
    /// combo刷新
    /// </summary>
    /// <param name="comboLevel">combo等级</param>
    /// <param name="combo">当前等级对应的连击表</param>
    /// <param name="comboTime">combo计时</param>
    /// <param name="addDelayCoinImmediately">立即飘金币</param>
    public void RefreshCombo(int comboLevel, TableCombo combo, float comboTime, bool addDelayCoinImmediately = false)
    {
        // Later ComboTick calls read this field; null means no streak is active.
        this.combo = combo;
        SetComboText(comboLevel);
        // 刷新倒计时图片
        if (combo != null)
        {
            // The current countdown sprite stays if the atlas has no sprite of that name.
            var sprite = m_ComboCountdownFgAtlas.GetSprite(combo.spriteName);
            if (sprite)
                m_ComboCountdownFg.sprite = sprite;
        }

        ComboTick(comboTime);
        // The logic total grows now and the visible ComboCoin only when the fly effect ends;
        // zeroing the store keeps the coins from being paid twice.
        if (addDelayCoinImmediately && m_LevelResult.DelayComboCoin > 0)
        {
            m_LevelResult.ComboCoinLogic += m_LevelResult.DelayComboCoin;
            m_ComboCoin.ShowCoin(m_LevelResult.DelayComboCoin);
            FlyComboCoin(m_LevelResult.DelayComboCoin);
            m_LevelResult.DelayComboCoin = 0;
        }

        // At comboMax (5) the combo is dropped after 0.2 s, so the next ComboTick ends the streak
        // and pays out stored coins.
        if (this.combo != null && this.combo.comboCount == comboMax)
        {
            StartCoroutine(DelayResetCombo());
        }
    }

    private static readonly int comboMax = 5;

    /// <summary>
    /// combo 文字显示
    /// </summary>
    /// <param name="comboLevel"></param>
    private void SetComboText(int comboLevel)
    {
        // comboTarget is the value ComboTick checks; setting 0 here makes its end-of-streak
        // handling run only once.
        comboTarget = comboLevel;
        m_ComboText.text = comboLevel.ToString();
    }

    IEnumerator DelayResetCombo()
    {

        yield return new WaitForSeconds(0.2f);

        // Clears the combo only if it is still at the maximum after the wait.
        if (combo != null && combo.comboCount == comboMax)
        {
            combo = null;
        }
    }
    /// <summary>
    /// combo倒计时
    /// </summary>
    /// <param name="v"></param>
    /// <param name="duration"></param>
    private void SetComboCountdown(float v, float duration)
    {
        // Tweens the countdown slider from its current value to v; the callback is found by name,
        // like the progress one.
        iTween.ValueTo(m_ComboCountdown.gameObject,
            iTween.Hash("from", m_ComboCountdown.value, "to", v, "time", duration, "onupdatetarget", this.gameObject,
                "onupdate", "OnComboCountDownRefreshed"));
    }

    private void OnComboCountDownRefreshed(float v)
    {
        m_ComboCountdown.value = v;
    }

    /// <summary>
    /// 变量连击倒计时信息
    /// </summary>
    public void ComboTick(float comboTime)
    {
        // 刷新倒计时
        float remaintimepercent = 0f;

        bool needStop = false;
        // Example: combo.time 3 and comboTime 1.2 leave (3 - 1.2) / 3 = 0.6 of the bar; comboTime
        // 3.5 ends the streak; a negative combo.time leaves the bar at 0 without ending it.
        if (combo != null)
        {
            if (combo.time >= 0)
            {
                if (comboTime > combo.time)
                {
                    needStop = true;
                }
                else
                {
                    remaintimepercent = (combo.time - comboTime) / combo.time;
                }
            }
        }
        else
        {
            needStop = true;
        }

        m_ComboCountdown.value = remaintimepercent;
        // 如果行动已经不连续了，那终止倒计时
        // 刷新combo文字
        if (needStop && comboTarget > 0)
        {
            SetComboText(0);
            if (m_LevelResult.DelayComboCoin > 0)
            {
                m_LevelResult.ComboCoinLogic += m_LevelResult.DelayComboCoin;
                StartCoroutine(ShowAddComboCoin(m_LevelResult.DelayComboCoin));
                m_LevelResult.DelayComboCoin = 0;
            }
        }
    }

    private IEnumerator ShowAddComboCoin(int delayComboCoin)
    {
        yield return new WaitForSeconds(m_ComboResetDuration);
        m_ComboCoin.ShowCoin(delayComboCoin);
        FlyComboCoin(delayComboCoin);
    }

    private void AddDelayComboCoin(int delayComboCoin)
    {
        // Adds to the visible combo coin count, then refreshes the progress bar and text.
        m_LevelResult.ComboCoin += delayComboCoin;
        OnProgressChanged();
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_AimArrive);
    }

    private void FlyComboCoin(int delayComboCoin)
    {
        // Only the coin goal gets a flying-money effect; other goals add the coins at once.
        if (m_Goal != GoalMode.Coin)
        {
            AddDelayComboCoin(delayComboCoin);
            return;
        }

        // If loading returns null the coins are added without the effect, so they still count.
        ResourceManager.LoadLevelUI("effect_money", (obj) =>
        {
            if (obj != null)
            {
                var endObjPosition = GetFlyEndPosition();
                var moneyPosition = m_ComboCountdown.transform.position;
                obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
                obj.transform.position = moneyPosition;
                // Gives the effect the sorting order of the effect layer's Canvas so it draws with
                // that layer.
                obj.GetOrCreateComponent<SortingGroup>().sortingOrder = UIRoot.Instance.m_Effect.GetComponentInParent<Canvas>().sortingOrder;
                EffectMoney effectMoney = obj.GetComponent<EffectMoney>();
                effectMoney.m_Duration = 0.6f;
                effectMoney.FlyWithPosition(moneyPosition, endObjPosition);
                // The coins are added only when the flight ends.
                effectMoney.CallBack += () => AddDelayComboCoin(delayComboCoin);
                return;
            }

            AddDelayComboCoin(delayComboCoin);
        });
    }

    /// <summary>
    /// 关卡结束的时候，结算是否还有暂存的Combo金币，是否需要显示
    /// </summary>
    public void AddDelayComboCoinWhenLevelEnd()
    {
        // Clears the combo display and pays out any stored coins with no delay.
        m_ComboText.text = "0";
        m_ComboCountdown.value = 0;

        if (m_LevelResult.DelayComboCoin > 0)
        {
            m_LevelResult.ComboCoinLogic += m_LevelResult.DelayComboCoin;
            m_ComboCoin.ShowCoin(m_LevelResult.DelayComboCoin);
            FlyComboCoin(m_LevelResult.DelayComboCoin);
            m_LevelResult.DelayComboCoin = 0;
        }
    }

    public Vector3 GetFlyEndPosition()
    {
        // Goals other than coin, like and dish return Vector3.zero.
        Vector3 endObjPosition = Vector3.zero;
        switch (m_Goal)
        {
            case GoalMode.Coin:
                endObjPosition = m_PrimaryController.m_CoinObject.transform.position;
                break;
            case GoalMode.Like:
                endObjPosition = m_PrimaryController.m_LikeObject.transform.position;
                break;
            case GoalMode.Dish:
                endObjPosition = m_PrimaryController.m_DishObject.transform.position;
                break;
            default:
                break;
        }

        return endObjPosition;
    }

    public void HideClosedFlag()
    {
        // Clearing the flag lets ShowClosedFlag trigger show again.
        _closedShown = false;
        m_ClosedAnimator.SetTrigger("hide");
    }
    public void ShowClosedFlag()
    {
        if (_closedShown)
        {
            return;
        }
        m_ClosedAnimator.SetTrigger("show");
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_Closed);
        _closedShown = true;
    }
    #endregion
}
