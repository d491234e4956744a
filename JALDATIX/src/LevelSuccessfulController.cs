/*
 * Runs the level-success screen: on open it reads the finished level's result, credits its coins,
 * combo coins, medals and, when allowed, diamonds, then shows the rewards and the double-coins
 * button. ShowCombo plays the combo bonus effect, and ShowComboOver counts the coin label up.
 * _showingCombo blocks the double-coins button until that count-up ends. A rewarded ad can grant
 * the coins a second time and animates the label to twice the total. Closing decides between a
 * rate-us popup and an interstitial ad, records user steps for a few level ids, and then loads
 * either a set next level or the world map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALDATIX;

public class LevelSuccessfulController : LevelResultController, IEventHandler<CheckAdsFinishEvent>
{
    public Text m_Title;
    public Text m_RewardCoins;
    public Text m_RewardDiamond;
    public Text m_RewardMedal;
    public GameObject m_CoinNode;
    public GameObject m_DiamondNode;
    public GameObject m_MedalNode;
    public Button m_Continue;
    public Button m_DoubleCoins;
    public Text m_DoubleCoinLeftTimesText;
    // 额外分值：
    public LevelSuccessCoinEffectController coinEffectCtr;
    /// <summary>
    /// Guards OnClosed so its ads, logging and scene change run at most once.
    /// </summary>
    bool m_IsClosed = false;
    protected TableLevel _levelData;
    protected bool debuging = false;
    bool _canPopRateUs;
    /// <summary>
    /// Subclasses may read these fields: the level result and table row are cached in OnOpened.
    /// </summary>
    private List<int> chefLevelUpList = new List<int>();

    /// <summary>
    /// Set by OnDoubleCoins and read by RrefreshDoubleButton, so the button stays hidden after a
    /// tap.
    /// </summary>
    bool _DoubleCoinAdPlayed;
    protected LevelResult _levelResult;
    /// <summary>
    /// True from the start of the combo effect until the coin count-up reports completion. While it
    /// is true, OnDoubleCoins ignores taps.
    /// </summary>
    bool _showingCombo;

    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);
        _levelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
        // _levelData is looked up by map id and stage id. OnClosed later passes it to the rate-us
        // check.
        _levelData = Singleton<MainDataManager>.Instance.GetMapDataById(_levelResult.MapId).GetTableLevelByStageId(_levelResult.LevelId);
        EnumTextKey hardLevelTitleKey = _levelData.flagHard == 1 ? EnumTextKey.ui_hardlevel : EnumTextKey.ui_normal;
        // The title reads as the localized difficulty word followed by "display-stage". For
        // example, display 3 and stage 5 give "3-5".
        string num = string.Format("{0}-{1}", _levelData.display, GameUtils.GetLevelStageId(_levelData.id));
        m_Title.text = string.Format("{0} {1}", Singleton<LanguageManager>.Instance.GetStringByKey(hardLevelTitleKey), num);

        // Coins are credited here, before any animation runs, so the later combo and double-coin
        // effects only change the label text.
        Calculate(_levelResult);
        m_CoinNode.SetActive(_levelResult.Coin > 0);
        m_RewardCoins.text = _levelResult.Coin.ToString();
        m_DiamondNode.SetActive(_levelResult.Diamond > 0);
        m_RewardDiamond.text = _levelResult.Diamond.ToString();
        m_MedalNode.SetActive(_levelResult.Medal > 0);
        m_RewardMedal.text = _levelResult.Medal.ToString();
        RrefreshDoubleButton();//需要放在m_RewardMedal.text = _levelResult.Medal.ToString();之后

        coinEffectCtr.gameObject.SetActive(false);
        // Both flags are reset on every open, so a reused instance starts without a pending combo
        // or rate-us popup.
        _showingCombo = false;
        _canPopRateUs = false;

        EventManager.Instance.Trigger<LevelSuccessEvent>().Data(_levelResult, LevelManager.Instance.StatisticData).Trigger();
    }

    public virtual void ShowCombo()
    {
        // This reads the result fresh from the game behaviour, while ShowComboOver uses the
        // _levelResult cached at open. When debuging is true, both use 11.
        int combo = LevelManager.Instance.GetGameBehaviour().GetLevelResult().ComboCoin;
        if (debuging)
        {
            combo = 11;
        }
        if (combo > 0)
        {
            _showingCombo = true;
            coinEffectCtr.gameObject.SetActive(true);
            coinEffectCtr.Play(combo, EnumTextKey.ui_combo_bonus, ShowComboOver);
        }
        else
        {
           // With no combo the effect is skipped. ShowComboOver then does nothing in the base
           // class, but a subclass can still react to it.
           ShowComboOver();
        }
    }

    public virtual void ShowComboOver()
    {
        int combo = _levelResult.ComboCoin;
        if (debuging)
        {
            combo = 11;
        }
        if (combo > 0)
        {
            // 显示combo加入的额外的coin
            iTween.ValueTo(gameObject, iTween.Hash("from", _levelResult.Coin, "to", _levelResult.Coin + combo, "time", 0.3f, "onupdatetarget", gameObject, "onupdate", "CoinTextUpdateCallBack", "oncomplete", "CoinTextUpdateOver"));
            // 播放闪烁
            PlayCombFx();
        }
    }

    void PlayCombFx()
    {
        m_CoinNode.GetComponent<Animation>().Play("coin_add");
        // The sequence shrinks the bonus effect to scale 0 over 0.15 s. ShowDoubleCoinEffect
        // restores its scale to one before reusing it.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(coinEffectCtr.transform.DOScale(0, 0.15f));
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ResCoinAdd);
    }

    protected virtual void CoinTextUpdateOver()
    {
        _showingCombo = false;
    }

    /// <summary>
    /// iTween calls this by name with each interpolated value, so the name and int signature must
    /// stay as they are.
    /// </summary>
    protected virtual void CoinTextUpdateCallBack(int value)
    {
        m_RewardCoins.text = value.ToString();
    }


    void Start()
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger("open");
        }
        // Subscribing here refreshes the double button whenever an ads check finishes. OnDestroy
        // removes the subscription.
        EventManager.Instance.Subscribe<CheckAdsFinishEvent>((IEventHandler<CheckAdsFinishEvent>)this);

        int logicLevelId = GameUtils.GetLogicLevelId(LevelManager.m_LevelId);
        List<int> winLevelIds = new List<int>();
        // Collects up to three ids, logicLevelId * 10 + 1..3, that exist in the map table and are
        // at most 2203. It stops after the first id that has an opener key. For example, logic id
        // 102 tries 1021, 1022 and 1023.
        for (int i = 1; i <= 3; i++)
        {
            int levelId = logicLevelId * 10 + i;
            TableLevel tableLevel = LevelManager.Instance.CurrentWorlMap.tableManager.GetLevelByID(levelId);
            if (tableLevel != null && levelId <= 2203)
            {
                winLevelIds.Add(levelId);
                if (TableExtension.HasOpenerKey(tableLevel))
                    break;
            }
        }

        if (winLevelIds.Contains(LevelManager.m_LevelId))
        {
            // Ids ending in 1 up to 1061, plus 1101 and 2101, also log a numbered step. The number
            // is id / 10 - 100, so 1031 gives 3. Id 2101 is forced to 20.
            if ((LevelManager.m_LevelId <= 1061 && LevelManager.m_LevelId % 10 == 1) || LevelManager.m_LevelId == 1101 || LevelManager.m_LevelId == 2101)
            {
                int levelNumber = LevelManager.m_LevelId / 10 - 100;
                if (LevelManager.m_LevelId == 2101)
                    levelNumber = 20;
                FBUserStep.FBSetp("Level_Win_Lv" + levelNumber.ToString());
                Debug.LogError("Level_Win_Lv" + levelNumber.ToString());
            }
            FBUserStep.FBSetp("Level_Win_" + LevelManager.m_LevelId.ToString());
            Debug.LogError("Level_Win_" + LevelManager.m_LevelId.ToString());
        }
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<CheckAdsFinishEvent>(this);
    }

    public override void Calculate(LevelResult levelResult, bool sendRecord = true)
    {
        base.Calculate(levelResult, sendRecord);



        // Diamonds are credited only when the result has no key. Coins and medals are credited
        // whatever the key state.
        if (levelResult.Diamond > 0 && !levelResult.HasKey)
        {
            Singleton<DiamondManager>.Instance.AddDiamond(levelResult.Diamond, "level_reward");
            Singleton<PiggyBankMan>.Instance.onLevelSuccess(levelResult.Diamond);
        }

        // Combo coins are added together with the base coins.
        Singleton<CoinManager>.Instance.AddCoin(levelResult.Coin + levelResult.ComboCoin, "level_reward");
        Singleton<MedalManager>.Instance.AddMedal(levelResult.Medal, "level_reward");
    }

    void RrefreshDoubleButton()
    {
        Debug.Log("LevelSuccessfulController RrefreshDoubleButton enter");
        int num = SingletonPersistent<AdManager>.Instance.GetRewardAdsWatchTimesLeft(AdDefine.GameRewardVideoAdsPlace.Level_double);
        // The button shows only when the level limit allows reward videos, at least one watch
        // remains, and no double-coin tap has happened on this screen.
        m_DoubleCoins.gameObject.SetActive((SingletonPersistent<AdManager>.Instance.CanShowRewardVideoByLevelLimit() && num > 0 && !_DoubleCoinAdPlayed));
        if (num > 0)
        {
            if (m_DoubleCoinLeftTimesText)
            {
                m_DoubleCoinLeftTimesText.text = num.ToString();
            }
           // The show steps are recorded only when a watch remains for level ids 1011, 1021 and
           // 1031. Every button refresh records them again.
           switch (LevelManager.m_LevelId)
            {
                case 1011:
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FirstShowDoubleCoin);
                    break;
                case 1021:
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SecondShowDoubleCoin);
                    break;
                case 1031:
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ThirdShowDoubleCoin);
                    break;
                default:
                    break;
            }
        }
    }

    void OnNextStep(Action onFinished)
    {
        // _canPopRateUs is only set in OnClosed, which runs before this method. The popup gets
        // onFinished as its argument and opens after a 0.2 s delay.
        if (_canPopRateUs)
        {
            this.Delay(0.2f, delegate {
                Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/rate_us", null, (object)onFinished);
            });
        }
        else
        {
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    public virtual void OnContinue()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Close();
    }

    bool CanOpenUpgrade()
    {
        bool result = false;
        LevelResult levelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
        UpgradeTableData upgradeTable = Singleton<MainDataManager>.Instance.GetMapDataById(levelResult.MapId).upgradeTable;
        // The storage map returned here is discarded.
        StorageMapExtension.GetStorageMap(SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy, levelResult.MapId, true);
        WorldLevelData newestLevel = Singleton<MainDataManager>.Instance.GetNewestLevel(levelResult.MapId, true);
        foreach (KeyValuePair<int, UpgradeData> keyValuePair in upgradeTable.GetUpgradeDic())
        {
            // An upgrade counts when it can be shown, the newest level compares as -1 against its
            // unlock level, and its current level is below its max. The first match ends the loop.
            if (keyValuePair.Value.m_CanShow && ((newestLevel != null && newestLevel.CompareLevel(keyValuePair.Value.m_UnlockLevel) == -1 && upgradeTable.GetCurrentLevel(keyValuePair.Value.m_Type, keyValuePair.Value.m_TargetId) < keyValuePair.Value.m_MaxLevel)))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 双倍收益
    /// </summary>
    public void OnDoubleCoins()
    {
        // Taps are ignored while the combo coin count-up is still running.
        if (_showingCombo)
        {
            return;
        }
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.OfflineNoNet, false, null))
        {
          Singleton<UIManager>.Instance.ShowNetworkMsgBox(EnumTextKey.ui_energyads_offline, EnumTextKey.common_ok, EnumTextKey.UI_connection_title1, null);
        } 
        else if (!SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Level_double))
        {
          Singleton<UIManager>.Instance.ShowMsgBox(EnumTextKey.ui_energyadsprepare.L(), EnumTextKey.common_ok.L(), null, true, true);
        }
        else
        {
          // The callback credits Coin + ComboCoin again, which doubles the credit made in
          // Calculate.
          SingletonPersistent<AdManager>.Instance.ShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Level_double, delegate (int rewardId) {
          Debug.Log("LevelSuccessfulController RrefreshDoubleButton OnPlayAdsEnd");
          LevelResult levelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();

          Singleton<CoinManager>.Instance.AddCoin((levelResult.Coin + levelResult.ComboCoin), "level_reward_video");


          // Unity's overloaded bool is false once this component is destroyed, so the UI is only
          // touched if the screen still exists when the ad ends.
          if (this)
          {
            ShowDoubleCoinEffect(levelResult.Coin + levelResult.ComboCoin);
            m_DoubleCoins.gameObject.SetActive(false);
          }
        });
        }

        // This runs on every path past the combo guard, including offline and ad-not-ready, so a
        // later refresh keeps the button hidden.
        _DoubleCoinAdPlayed = true;

        switch (LevelManager.m_LevelId)
        {
            case 1011:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FirstDoubleCoin);
                break;
            case 1021:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SecondDoubleCoin);
                break;
            case 1031:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ThirdDoubleCoin);
                break;
            default:
                break;
        }
    }

    void ShowDoubleCoinEffect(int extraCoin)
    {
        coinEffectCtr.gameObject.SetActive(true);
        coinEffectCtr.transform.localScale = Vector3.one;
        coinEffectCtr.GetComponent<Animation>().Play("combo_font_bonus_show");
        // When the effect finishes, ShowDoubleCoinOver animates the label.
        coinEffectCtr.Play(extraCoin, EnumTextKey.ui_doublecoin_bonus, ShowDoubleCoinOver);
    }

    void ShowDoubleCoinOver()
    {
        LevelResult levelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();

        int combo = levelResult.ComboCoin + levelResult.Coin;
        if (debuging)
        {
            combo = 11;
        }
        if ((combo > 0))
        {
            // Counts the label from the total to twice the total. For example, 20 coins with combo
            // 5 run from 25 to 50. This tween has no completion callback, so _showingCombo is not
            // changed.
            iTween.ValueTo(gameObject, iTween.Hash("from", combo, "to", 2 * combo, "time", 0.3f, "onupdatetarget", gameObject, "onupdate", "CoinTextUpdateCallBack"));
            PlayCombFx();
        }
    }

    public void OnNotify(CheckAdsFinishEvent message)
    {
        RrefreshDoubleButton();
    }

    protected override void OnClosed()
    {
        if (m_IsClosed)
            return;
        m_IsClosed = true;

        // When rate-us can pop, the interstitial is skipped. The stored flag records whether an
        // interstitial was shown here.
        _canPopRateUs = Singleton<BackgroundDataManager>.Instance.CanPopRateUs(_levelData);
        if (!_canPopRateUs)
        {
            Singleton<BackgroundDataManager>.Instance.InternitialAdsShownInLevelSuccess = ShowInterstitalAds();
        }

        switch (LevelManager.m_LevelId)
        {
            case 1011:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FirstBackLobby);
                break;
            case 1021:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SecondBackLobby);
                break;
            case 1031:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ThirdBackLobby);
                break;
            case 1041:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FourthBackLobby);
                break;
            default:
                break;
        }
       
        // After level 1011, the screen goes straight into the level that timeline 1021 points to,
        // with no props spent, and skips the rate-us/world-map path.
        if (LevelManager.m_LevelId == 1011)
        {
            TableMap mapByID = TableManager.GetMapByID(LevelManager.m_MapId);
            var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(LevelManager.m_MapId);
            var timelineID = mapData.tableManager.GetTimelineByID(1021);
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartSecondLevel);
            LevelBeginParam levelBeginParam = new LevelBeginParam();
            levelBeginParam.mapId = mapByID.id;
            levelBeginParam.levelId = timelineID.id;
            levelBeginParam.costPropList = new List<int>();
            SingletonPersistent<SceneMan>.Instance.ChangeToLevelScene(levelBeginParam);
        }
        else
        {
            OnNextStep(delegate
            {
                WorldLoader.ChangeToWorldByMap(LevelManager.m_MapId);
            });
        }

        LevelManager.Instance.StopCelebrateEffect();
    }

    bool TryOpenMapFinish()
    {
        LevelResult levelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
        List<TableLevel> levelList = Singleton<MainDataManager>.Instance.GetMapDataById(levelResult.MapId).tableManager.GetLevelList();
        // The level list must not be empty. Only the last listed level opens the chapter
        // achievement popup.
        if (levelResult.LevelId == levelList[levelList.Count - 1].id)
        {
            Singleton<UIManager>.Instance.OpenPopWindow("level_up/Prefabs/chapter_achievement", null, (object)levelResult.MapId);
            return true;
        }
        return false;
    }

    void DoGuide()
    {
    }

    #region Guide

    void StartGuideUpgrade()
    {
    }

    void StartGuideAvatar()
    {
    }

    #endregion

    #region Flip cards
    public virtual void ShowHardRewardAnim()
    {
    }

    public virtual void ShowHardRewardDlg()
    {
    }
    #endregion

    bool ShowInterstitalAds()
    {
        // The returned flag is logged and passed back to OnClosed.
        bool ret = SingletonPersistent<AdManager>.Instance.ShowInterstitalAdsWithConfirm(AdDefine.GameInterstitialAdsPlace.Play_level_success);
        Debug.Log("ShowInterstitalAds: " + ret.ToString());
        return ret;
    }
}
