/*
 * Drives the bonus-level popup. It places the reward-threshold labels along a star slider and
 * shows one of two phases: an open phase with the play button and an end countdown, or a cooling
 * phase with the refresh button and a refresh countdown. It also animates stars gained and reward
 * boxes claimed. OnOpened positions the labels once and calls Refresh, which reads the star count
 * from storage, picks the phase and swaps in a new nested state object through ChangeState. Update
 * forwards each frame to the current state, whose countdown calls Refresh again at zero. If the
 * open phase is active after opening, the TryOpenBonusBox coroutine plays the star gain and claims
 * claimable boxes in order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

public class ActivityBonusLevelController : UIPopWindow {
    public Text m_DescText;
    public Text m_TimeText;
    public Text m_TimeDescText;
    public GameObject m_CountdownNode;
    public GameObject m_RefreshNode;
    public Text[] m_BonusRules;
    public Animator[] m_BonusRuleFlags;
    public Button m_PlayButton;
    public Button m_RefreshButton;
    public Text m_CostText;
    public Text m_StarText;
    public Slider m_StarSlider;
    public Animator[] m_BoxAnimators;

    public float m_BoxDuration = 2;
    public float m_StarDuration = 0.4f;
    public float m_OpenDuration = 1;
    public float m_StarGapDuration = 0.1f;
    public float m_SliderDuration = 0.3f;

    private ActivityBonusLevel activity;
    private int cost;

    /// <summary>
    /// Star count of the last reward threshold. It is the divisor for slider values and label
    /// positions, so it is kept at least 1.
    /// </summary>
    private float totalStars = 1;

    /// <summary>
    /// Base phase with empty hooks. ChangeState calls OnExit on the old phase and OnEnter on the
    /// new one, and Update calls OnUpdate on the current phase each frame.
    /// </summary>
    private class ControllerState {
        public virtual void OnEnter(ActivityBonusLevelController controller) {
        }

        public virtual void OnExit(ActivityBonusLevelController controller) {
        }

        public virtual void OnUpdate(ActivityBonusLevelController controller) {
        }

        public virtual bool IsOpenState() {
            return false;
        }
    }

    private class ControllerOpenState : ControllerState {
        public override void OnEnter(ActivityBonusLevelController controller) {
            controller.m_PlayButton.gameObject.SetActive(true);
            controller.m_RefreshButton.gameObject.SetActive(false);
            controller.m_CountdownNode.SetActive(true);
            controller.m_RefreshNode.SetActive(false);
            controller.m_TimeDescText.text = JALDATIX.Localization.L(EnumTextKey.UI_starlevel_endin);
            controller.m_DescText.text = JALDATIX.Localization.L(EnumTextKey.UI_starlevel_title1);
            // Claimed boxes go to animator state 2 and all others to 0, so reopening after claims
            // shows the boxes already opened.
            for (int i = 0; i < controller.m_BoxAnimators.Length; ++i) {
                if (controller.activity.IsBonusBoxClaimed(i)) {
                    controller.m_BoxAnimators[i].SetInteger("state", 2);
                } else {
                    controller.m_BoxAnimators[i].SetInteger("state", 0);
                }
            }
        }

        public override void OnUpdate(ActivityBonusLevelController controller) {
            if (controller.activity != null) {
                int sec = controller.activity.GetEndCountdown();
                controller.m_TimeText.text = Utils.GetTimeString2(sec);
                // At zero the activity gets a chance to roll over. Refresh then re-enters the open
                // phase, switches to cooling, or closes the window if the activity is no longer
                // open.
                if (sec == 0) {
                    controller.activity.TryRefreshActivity();
                    controller.Refresh();
                }
            }
        }

        public override bool IsOpenState() {
            return true;
        }
    }

    /// <summary>
    /// Phase shown once the open phase is over and every box is claimed. The refresh button
    /// replaces play, all boxes show state 0, and the timer counts down to the next refresh.
    /// </summary>
    private class ControllerCoolingState : ControllerState {
        public override void OnEnter(ActivityBonusLevelController controller) {
            controller.m_PlayButton.gameObject.SetActive(false);
            controller.m_RefreshButton.gameObject.SetActive(true);
            controller.m_CountdownNode.SetActive(false);
            controller.m_RefreshNode.SetActive(true);
            controller.m_TimeDescText.text = JALDATIX.Localization.L(EnumTextKey.UI_starlevel_refreshin);
            controller.m_DescText.text = JALDATIX.Localization.L(EnumTextKey.UI_starlevel_title2);
            for (int i = 0; i < controller.m_BoxAnimators.Length; ++i) {
                controller.m_BoxAnimators[i].SetInteger("state", 0);
            }
        }

        public override void OnUpdate(ActivityBonusLevelController controller) {
            if (controller.activity != null) {
                int sec = controller.activity.GetRefreshCountdown();
                controller.m_TimeText.text = Utils.GetTimeString2(sec);
                if (sec == 0) {
                    controller.activity.TryRefreshActivity();
                    controller.Refresh();
                }
            }
        }
    }

    protected override void OnOpened(object arg) {
        if (arg == null) {
            return;
        }
        activity = arg as ActivityBonusLevel;
        m_TimeText.text = "";

        // Every label except the last one in m_BonusRules is moved so its x equals its threshold's
        // share of the slider width, measured from the slider's centre. Example: thresholds 5, 10,
        // 20 on a 400-wide slider give totalStars 20, so 5 sits at (0.25 − 0.5) × 400 = −100 and
        // 10 sits at 0.
        var boardWidth = m_StarSlider.GetComponent<RectTransform>().rect.width;
        var barValues = activity.GetBonusRule();
        totalStars = Mathf.Max(1, barValues[barValues.Count - 1]);
        for (var i = 0; i < m_BonusRules.Length; ++i) {
            if (i < barValues.Count) {
                m_BonusRules[i].text = barValues[i].ToString();
                if (i < m_BonusRules.Length - 1) {
                    var offset = (barValues[i] / totalStars - 0.5f) * boardWidth;
                    var localPosition = m_BonusRules[i].transform.localPosition;
                    localPosition.x = Mathf.RoundToInt(offset);
                    m_BonusRules[i].transform.localPosition = localPosition;

                    localPosition = m_BonusRuleFlags[i].transform.localPosition;
                    localPosition.x = Mathf.RoundToInt(offset);
                    m_BonusRuleFlags[i].transform.localPosition = localPosition;
                }
            }
        }

        m_StarSlider.value = 0;

        Refresh();

        // The star and box animation only runs in the open phase, since Refresh may already have
        // closed the window or chosen cooling.
        if (m_State != null && m_State.IsOpenState()) {
            StartCoroutine(TryOpenBonusBox());
        }
    }

    /// <summary>
    /// lastStars is the count currently displayed and curStars is the count in storage. A
    /// difference between them is what TryOpenBonusBox animates.
    /// </summary>
    private int lastStars = 0;
    private int curStars = 0;
    public void OnOK() {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // The pending callback is taken off the window and cleared before Close, then handed to
        // OpenNextLevel. The log records "auto" when such a callback existed and "click"
        // otherwise.
        var callback = m_CallBack;
        m_CallBack = null;
        Close();
        activity.OpenNextLevel(callback);
        Singleton<LogMan>.Instance.EventRecord("level", "bonuslevel", "eventEnter", callback != null ? "auto" : "click");
    }

    public void OnRefresh() {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // If not every regular level stage is passed, the button only closes the popup.
        if (!Singleton<MainDataManager>.Instance.IsAllLevelStagePassed()) {
            Close();
            return;
        }
        
        // While the activity is still open or has unclaimed boxes, refreshing is free and just
        // returns to the open phase. Otherwise it costs the diamond price read by the last
        // Refresh.
        if (activity.IsAlreadyOpen() || !activity.IsAllBonusClaimed()) {
            ChangeState(new ControllerOpenState());
        } else {
            if (Singleton<DiamondManager>.Instance.GetDiamond(false) < cost) {
                GameUtils.PopWindowWhenGemNotEnough();
                return;
            }
            // Diamonds are spent before RefreshByDiamond, and the currency event lets other views
            // update their diamond display.
            Singleton<DiamondManager>.Instance.CostDiamond(cost, "bonus_level_refresh", "-1");
            EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Diamond).Trigger();
            activity.RefreshByDiamond();
            Refresh();
        }
    }
    
    private ControllerState m_State;

    private void Update() {
        if (m_State != null) {
            m_State.OnUpdate(this);
        }
    }
    
    /// <summary>
    /// Rebuilds the whole view from the activity and storage. Callers rely on it to close the
    /// window once the activity has ended.
    /// </summary>
    private void Refresh() {
        if (!activity.IsOpen()) {
            Close();
            return;
        }

        var storageBonusLevel = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        curStars = storageBonusLevel.GetStars();
        lastStars = curStars;
        // After returning from a won bonus level, the displayed count starts one star below
        // storage so TryOpenBonusBox can animate the gain. Clearing PreLevelResult makes this
        // happen only once per result. Example: storage holds 4 after a win, so 3 is shown and
        // then animated to 4.
        if (Singleton<BackgroundDataManager>.Instance.IsBonusLevel) {
            var levelResult = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
            if (levelResult != null && levelResult.IsSuccess) {
                --lastStars;
                Singleton<BackgroundDataManager>.Instance.PreLevelResult = null;
            }
        }

        cost = activity.GetCost();
        m_CostText.text = cost.ToString();

        // A new state object is entered on every call, so OnEnter resets buttons, texts and box
        // animators even when the phase is unchanged.
        if (activity.IsAlreadyOpen() || !activity.IsAllBonusClaimed()) {
            ChangeState(new ControllerOpenState());
        } else {
            // Cooling shows no progress, so both counts are zeroed and the slider empties.
            lastStars = 0;
            curStars = 0;
            ChangeState(new ControllerCoolingState());
        }
        
        m_StarText.text = lastStars.ToString();
        m_StarSlider.value = lastStars / totalStars;
        RefreshBonusFlag();
    }

    /// <summary>
    /// Thresholds already reached show their flag instead of their number. Only as many entries as
    /// both the label array and the rule list hold are touched.
    /// </summary>
    private void RefreshBonusFlag() {
        var barValues = activity.GetBonusRule();
        int totalCount = Mathf.Min(m_BonusRules.Length, barValues.Count);
        for (var i = 0; i < totalCount; ++i) {
            int barVal = barValues[i];
            m_BonusRules[i].gameObject.SetActive(lastStars < barVal);
            m_BonusRuleFlags[i].gameObject.SetActive(lastStars >= barVal);
        }
    }

    /// <summary>
    /// The refreshed event fires only when an existing phase is replaced, not on the first entry
    /// from OnOpened.
    /// </summary>
    private void ChangeState(ControllerState state) {
        if (m_State != null) {
            m_State.OnExit(this);
            EventManager.Instance.Trigger<BonusLevelRefreshedEvent>().Data().Trigger();
        }

        m_State = state;

        if (m_State != null) {
            m_State.OnEnter(this);
        }
    }

    /// <summary>
    /// The play and close buttons stay disabled for the whole sequence and are re-enabled at the
    /// end.
    /// </summary>
    private IEnumerator TryOpenBonusBox() {
        int idx = 0;
        bool isAnyBoxOpen = false;
        m_PlayButton.interactable = false;
        BtnClose.interactable = false;
        if (lastStars != curStars) {
            var startSliderValue = m_StarSlider.value;
            // The slider gain is the star difference divided by totalStars. lastStars takes the
            // new count before the waits, so later steps compare against it.
            var sliderUppenValue = (curStars - lastStars) / totalStars;
            lastStars = curStars;
            
            yield return new WaitForSeconds(m_OpenDuration);

            m_StarText.text = lastStars.ToString();
            
            yield return new WaitForSeconds(m_StarGapDuration);

            var duration = 0f;
            // On the last frame percent stays 1, so the slider ends exactly at the target despite
            // uneven frame times.
            while (duration < m_SliderDuration) {
                yield return null;
                duration += Time.deltaTime;
                var percent = 1f;
                if (duration < m_SliderDuration) {
                    percent = duration / m_SliderDuration;
                }
                m_StarSlider.value = startSliderValue + sliderUppenValue * percent;
            }

            yield return new WaitForSeconds(m_StarGapDuration);
            
            var barValues = activity.GetBonusRule();
            for (int j = 0; j < m_BonusRules.Length; j++) {
                if (j >= barValues.Count) {
                    break;
                }
                // Each threshold equal to the new count flips from label to animated flag, with a
                // wait of m_StarDuration for each one.
                if (barValues[j] == lastStars) {
                    m_BonusRules[j].gameObject.SetActive(false);
                    m_BonusRuleFlags[j].gameObject.SetActive(true);
                    m_BonusRuleFlags[j].SetInteger("state", 1);
                    yield return new WaitForSeconds(m_StarDuration);
                }
            }
        }

        // Boxes are walked in order. Claimed ones are skipped, and each claimable one plays its
        // opening animation and is claimed. The walk stops at the first box that is neither
        // claimed nor claimable.
        while (idx < m_BoxAnimators.Length) {
            if (activity.IsBonusBoxClaimed(idx)) {
                ++idx;
                continue;
            }
            
            if (activity.CanClaimBonusBox(idx)) {
                isAnyBoxOpen = true;
                m_BoxAnimators[idx].SetInteger("state", 1);
                yield return new WaitForSeconds(m_BoxDuration);
                bool isClaiming = true;
                activity.ClaimBonusBox(idx, () => {
                    isClaiming = false;
                });
                var idxString = (idx + 1).ToString();
                var countdownString = activity.GetEndCountdown().ToString();
                Singleton<LogMan>.Instance.EventRecord("level", "bonuslevel", "eventReward", m_CallBack != null ? "auto" : "click", idxString, countdownString);
                // Waits frame by frame until ClaimBonusBox calls back, so boxes are claimed one at
                // a time.
                while (isClaiming) {
                    yield return null;
                }
                ++idx;
                continue;
            }
            
            break;
        }

        m_PlayButton.interactable = true;
        BtnClose.interactable = true;
        // Refresh re-enters the phase so opened boxes show as claimed. If no box opened, the view
        // is left as it was.
        if (isAnyBoxOpen) {
            Refresh();
        }
    }
}
