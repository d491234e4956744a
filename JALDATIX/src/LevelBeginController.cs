/*
 * Drives the panel shown before a level starts or restarts. Init stores the root controller and
 * data, then RefreshUI fills the title, mode, goal, target layout, the four buffer controllers and
 * the three stage markers. ProcessGuid may then start a guide coroutine, which keeps
 * m_IsLoadingGuide true until the guide begins. OnStart checks energy and either loads the level
 * scene with each buffer's prop cost or restarts the current level, sometimes after an upgrade
 * prompt. m_Props is created in RefreshUI and is later indexed by the guide code and read on
 * start, so Init's call order matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelBeginController : MonoBehaviour, IEventHandler<GuideSkipEvent>
{
    /// <summary>
    /// Carries what Init needs: the map and timeline to show, whether this is a restart of a level
    /// already in play, and a callback that the restart path invokes.
    /// </summary>
    public class LevelBeginControllerData
    {
        public TableMap map;

        public TableTimeline timeLine;

        public bool isRestart;

        public event CloseEvent OnCallBack;

        /// <summary>
        /// Invokes the handlers only when at least one is subscribed, so data built without a
        /// handler never throws here.
        /// </summary>
        public void CallBack(object arg = null)
        {
            if (this.OnCallBack != null)
            {
                this.OnCallBack(arg);
            }
        }

        public delegate void CloseEvent(object arg = null);
    }

    public Text m_Title;

    public LevelStageController[] m_StageControllers;

    public LevelModeController m_ModeController;

    public RectTransform node;

    public RectTransform targetRoot;

    public LevelTarget m_TargetController;

    public LevelPrimaryTarget m_PrimaryController;

    public Button m_StartButton;

    /// <summary>
    /// Holds the buffer controllers made by CreateBuffers. Index i was cast to BufferType i, and
    /// DoGuideProps relies on that order: index 0 for SuperCooker, 1 for DoubleCoins, 2 for
    /// InstanceCook and 3 for MagicalShoes.
    /// </summary>
    [Header("Buffer")]
    protected List<LevelBeginBufferController> m_Props;

    public LevelBeginBufferController BufferController;

    public GameObject BufferRoot;

    protected LevelBeginControllerData m_BeginData;

    protected bool m_IsStart;

    /// <summary>
    /// True from the moment a guide coroutine is scheduled until the guide actually starts.
    /// OnUpgrade ignores clicks during that window.
    /// </summary>
    protected bool m_IsLoadingGuide;

    /// <summary>
    /// Copied into BackgroundDataManager.IsBonusLevel when a level is started.
    /// </summary>
    protected bool m_IsBonusLevel;

    private LevelBeginAndUpgradeController _rootController;

    private TableLevel _tableLevel;

    public void Init(LevelBeginAndUpgradeController rootController, LevelBeginControllerData data)
    {
        this._rootController = rootController;
        this.m_BeginData = data;
        // RefreshUI must run before ProcessGuid, because it creates m_Props, which ProcessGuid
        // refreshes and DoGuideProps indexes.
        this.RefreshUI();
        this.ProcessGuid();
        this._rootController.SetUserClickedUpgrade(false);
    }

    protected virtual void RefreshUI()
    {
        int mapId = this.m_BeginData.map.id;
        // The timeline id is used as the level id for the table lookup, for the buffers and for
        // the step logging in OnStart.
        int levelId = this.m_BeginData.timeLine.id;
        TableLevel levelByID = Singleton<MainDataManager>.Instance.GetMapDataById(mapId).tableManager.GetLevelByID(levelId);
        this._tableLevel = levelByID;
        bool isHard = levelByID.IsHard();
        EnumTextKey enumKey = (!isHard) ? EnumTextKey.level_rank_start_easy : EnumTextKey.level_rank_start_hard;
        // Builds a "display-stage" label; for example, display 3 with stage id 2 gives "3-2",
        // which is then prefixed by the easy or hard text chosen above.
        string text = string.Format("{0}-{1}", levelByID.display, GameUtils.GetLevelStageId(levelByID.id));
        this.m_Title.text = string.Format("{0} {1}", Singleton<LanguageManager>.Instance.GetStringByKey(enumKey, string.Empty), text);
        int modeValue = levelByID.timeout;
        // In mode 0 the mode controller receives the number of timeline items instead of the
        // timeout; for example, a timeline with 12 items passes 12.
        if (levelByID.mode == 0)
        {
            modeValue = this.m_BeginData.timeLine.leveltimelineitems.Count;
        }
        this.m_ModeController.Init((GameMode)levelByID.mode, modeValue, true);
        this.m_PrimaryController.Init((GoalMode)levelByID.goal, levelByID.goalValue);
        if (this.m_TargetController != null)
        {
            this.m_TargetController.ShowTarget(levelByID.target, false);
        }
        // A target of -1 enlarges the node to 1.25 and moves it left, with targetRoot placed to
        // its right. Any other target shrinks the node to 0.9 and stacks it above targetRoot.
        if (levelByID.target == -1)
        {
            this.node.anchoredPosition = new Vector2(-80f, -2f);
            this.node.localScale = new Vector3(1.25f, 1.25f, 1.25f);
            this.targetRoot.anchoredPosition = new Vector2(75f, 6.5f);
        }
        else
        {
            this.node.anchoredPosition = new Vector2(0f, 35.9f);
            this.node.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            this.targetRoot.anchoredPosition = new Vector2(0f, -11.5f);
        }
        StorageMapExtension.GetLevel(SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId, true), levelId);
        this.CreateBuffers(isHard);
        this.UpdateStageControllers(levelByID);
    }

    protected void CreateBuffers(bool isHard)
    {
        // Buffers are built only on the first call. A later call reuses them, so the timeline id
        // and hard flag given at creation stay in place and only Refresh runs.
        if (this.m_Props == null)
        {
            int bufferCount = 4;
            this.m_Props = new List<LevelBeginBufferController>();
            for (int i = 0; i < bufferCount; i++)
            {
                LevelBeginBufferController levelBeginBufferController = UnityEngine.Object.Instantiate<LevelBeginBufferController>(this.BufferController);
                levelBeginBufferController.transform.SetParent(this.BufferRoot.transform, false);
                levelBeginBufferController.m_Type = (LevelBeginBufferController.BufferType)i;
                levelBeginBufferController.Init(this.m_BeginData.timeLine.id);
                levelBeginBufferController.SetIsHard(isHard);
                this.m_Props.Add(levelBeginBufferController);
            }
        }
        // By this point m_Props is always set, so every buffer is refreshed on each call.
        if (this.m_Props != null)
        {
            this.m_Props.ForEach(delegate (LevelBeginBufferController obj)
            {
                obj.Refresh(false);
            });
        }
    }

    /// <summary>
    /// Looks up the three levels of the current stage group by consecutive ids, using the stage id
    /// to find where the current level sits. For example, id 1052 with stage id 2 fills the slots
    /// with 1051, 1052 and 1053.
    /// </summary>
    private void UpdateStageControllers(TableLevel levelData)
    {
        int levelStageId = GameUtils.GetLevelStageId(levelData.id);
        TableLevel[] stageLevels = new TableLevel[3];
        MapTableManager tableManager = Singleton<MainDataManager>.Instance.GetMapDataById(this.m_BeginData.map.id).tableManager;
        switch (levelStageId)
        {
            case 1:
                stageLevels[0] = levelData;
                stageLevels[1] = tableManager.GetLevelByID(levelData.id + 1);
                stageLevels[2] = tableManager.GetLevelByID(levelData.id + 2);
                break;
            case 2:
                stageLevels[0] = tableManager.GetLevelByID(levelData.id - 1);
                stageLevels[1] = levelData;
                stageLevels[2] = tableManager.GetLevelByID(levelData.id + 1);
                break;
            case 3:
                stageLevels[0] = tableManager.GetLevelByID(levelData.id - 2);
                stageLevels[1] = tableManager.GetLevelByID(levelData.id - 1);
                stageLevels[2] = levelData;
                break;
        }
        // A marker counts as passed when its position is before the current stage; with stage id
        // 3, markers 0 and 1 are passed. An unpassed marker shows a reward when its level has an
        // opener key. Otherwise it shows a diamond flag when bonusDiamond is above zero, so at
        // most one of the two flags is set.
        for (int i = 0; i < this.m_StageControllers.Length; i++)
        {
            LevelStageController levelStageController = this.m_StageControllers[i];
            bool isPassed = i + 1 < levelStageId;
            levelStageController.IsPassed = isPassed;
            bool hasReward = !isPassed && stageLevels[i].HasOpenerKey();
            levelStageController.SetRewardFlag(hasReward);
            levelStageController.SetDiamondFlag(!isPassed && !hasReward && stageLevels[i].bonusDiamond > 0, stageLevels[i].bonusDiamond);
        }
    }

    private void ProcessGuid()
    {
        // The upgrade guide takes priority over the prop guides. Subscribing here means a skipped
        // guide reaches OnNotify, which logs it.
        if (GuideUtils.IsGuideTrigged(UIGuideStep.Upgrade))
        {
            this.m_IsLoadingGuide = true;
            base.StartCoroutine(this.DoUpgradeGuide(UIGuideStep.Upgrade));
            EventManager.Instance.Subscribe<GuideSkipEvent>(this);
        }
        else if (this.DoGuideProps())
        {
            this.m_IsLoadingGuide = true;
        }
        // Refreshes again so that a buffer placed in guide mode by DoGuideProps redraws in that
        // state.
        this.m_Props.ForEach(delegate (LevelBeginBufferController obj)
        {
            obj.Refresh(false);
        });
    }

    protected virtual void OnDestroy()
    {
        // Runs even if ProcessGuid never subscribed this handler.
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
    }

    public virtual void OnStart()
    {
        // Holds the real start logic so it can run at once or later from the message-box callback
        // below.
        Action startLevel = delegate
        {
            this.m_IsStart = true;
            Singleton<BackgroundDataManager>.Instance.IsBonusLevel = this.m_IsBonusLevel;
            // A fresh start loads the level scene. A restart resets the current level in place and
            // reports back through the data callback.
            if (!this.m_BeginData.isRestart)
            {
                int energyCost = Singleton<PlayerBuffManager>.Instance.GetEnergyCost();
                Singleton<EnergyManager>.Instance.GetEnergy();
                if (Singleton<EnergyManager>.Instance.CheckEnergy(energyCost))
                {
                    Singleton<BackgroundDataManager>.Instance.UseAvataInfo().CalculateAvataInfo();
                    LevelBeginParam param = new LevelBeginParam();
                    param.mapId = this.m_BeginData.map.id;
                    param.levelId = this.m_BeginData.timeLine.id;
                    // Each buffer adds the result of CheckUse in m_Props order, so position i in
                    // costPropList matches BufferType i. The props info is reset first so that
                    // these uses start from a clean record.
                    param.costPropList = new List<int>();
                    Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().Reset();
                    this.m_Props.ForEach(delegate (LevelBeginBufferController obj)
                    {
                        int propCost = obj.CheckUse(false);
                        param.costPropList.Add(propCost);
                    });
                    SingletonPersistent<SceneMan>.Instance.ChangeToLevelScene(param);
                    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelStart, false, false, null, 0f, true);
                    Singleton<PiggyBankMan>.Instance.onLevelStart();
                    // Records a user step the first time each of these specific timeline ids is
                    // started from this panel.
                    switch (this.m_BeginData.timeLine.id)
                    {
                        case 1021:
                            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartSecondLevel, true);
                            break;
                        case 1031:
                            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartThirdLevel, true);
                            FBUserStep.FBSetp("Level_BtnPlay_Lv3");
                            break;
                        case 1041:
                            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartFourthLevel, true);
                            FBUserStep.FBSetp("Level_BtnPlay_Lv4");
                            break;
                        case 1051:
                            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartFifthLevel, true);
                            FBUserStep.FBSetp("Level_BtnPlay_Lv5");
                            break;
                    }
                    StorageExtension.Validate(SingletonPersistent<StorageManager>.Instance.GetStorage().avatar);
                }
                else
                {
                    // When the energy check fails, the buy-life popup opens and no level is
                    // loaded.
                    Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life", null, null, null, false);
                }
            }
            else
            {
                int energyCost = Singleton<PlayerBuffManager>.Instance.GetEnergyCost();
                if (Singleton<EnergyManager>.Instance.CheckEnergy(energyCost))
                {
                    Singleton<BackgroundDataManager>.Instance.UseAvataInfo().CalculateAvataInfo();
                    Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().Reset();
                    // On restart the CheckUse(true) results are not collected. After RestartGame,
                    // the callback receives m_IsStart, which is already true at this point.
                    this.m_Props.ForEach(delegate (LevelBeginBufferController obj)
                    {
                        obj.CheckUse(true);
                    });
                    LevelManager.Instance.RestartGame();
                    this.m_BeginData.CallBack(this.m_IsStart);
                    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelStart, false, false, null, 0f, true);
                }
                else
                {
                    Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life", null, null, null, false);
                }
            }
        };

        int localNowTime = NewTimeUtils.GetLocalNowTime();
        int lastPopTime = LocalStorage.GetInt("popUpgrade", 0);
        // The upgrade prompt is considered only when no guide is running, more than 30 units of
        // GetLocalNowTime have passed since the time stored under "popUpgrade", and the level id
        // is strictly between 1053 and 2091.
        if ((SingletonOnce<UIGuider>.Instance == null || !SingletonOnce<UIGuider>.Instance.IsRunning) && localNowTime - lastPopTime > 30 && _tableLevel.id > 1053 && _tableLevel.id < 2091)
        {
            UpgradeType upgradeType = UpgradeType.None;
            // Among tabs whose recommend marker is active, goal 1 levels pick Food and any other
            // goal picks Cook.
            foreach (LevelBeginAndUpgradeTabController controller in _rootController.tabControllers)
            {
                if (controller.recommendObj.gameObject.activeSelf)
                {
                    if (_tableLevel.goal == 1 && controller.upgradeType == UpgradeType.Food)
                    {
                        upgradeType = UpgradeType.Food;
                    }
                    else if (_tableLevel.goal != 1 && controller.upgradeType == UpgradeType.Cook)
                    {
                        upgradeType = UpgradeType.Cook;
                    }
                }
            }
            upgradeType = UpgradeType.None;
            if (upgradeType != UpgradeType.None)
            {
                // The prompt is shown only if UpgradeUtil allows a recommendation for this map and
                // type. Otherwise the level starts directly.
                if (Singleton<UpgradeUtil>.Instance.CanRecommendForBtnTip(m_BeginData.map.id, upgradeType, true))
                {
                    string text = JALDATIX.Localization.L(EnumTextKey.UI_upgrade_tip2);
                    if (upgradeType == UpgradeType.Food)
                    {
                        text = JALDATIX.Localization.L(EnumTextKey.UI_upgrade_tip1);
                    }
                    // Stores the current time so the 30-unit gap above applies from this prompt
                    // onward.
                    LocalStorage.SetInt("popUpgrade", NewTimeUtils.GetLocalNowTime());
                    Singleton<UIManager>.Instance.ShowMsgBox(text, JALDATIX.Localization.L(EnumTextKey.common_upgrade), delegate (object btnIndex)
                    {
                        // Button index 0 marks the upgrade as user-clicked and opens the upgrade
                        // tab. Any other index starts the level.
                        if ((int)btnIndex == 0)
                        {
                            _rootController.SetUserClickedUpgrade(true);
                            this.OnUpgrade(upgradeType);
                        }
                        else
                        {
                            startLevel();
                        }
                    }, true, true, JALDATIX.Localization.L(EnumTextKey.common_upgrade));
                }
                else
                {
                    startLevel();
                }
            }
            else
            {
                startLevel();
            }
        }
        else
        {
            startLevel();
        }
    }

    /// <summary>
    /// Turns on the toggle of every tab whose upgradeType matches, then opens tab 2 for Cook and
    /// tab 1 for anything else. Calls that arrive while a guide is still loading are dropped.
    /// </summary>
    public void OnUpgrade(UpgradeType upgradeType)
    {
        if (this.m_IsLoadingGuide)
        {
            return;
        }
        foreach (LevelBeginAndUpgradeTabController controller in _rootController.tabControllers)
        {
            if (controller.upgradeType == upgradeType)
            {
                controller.GetComponent<Toggle>().isOn = true;
            }
        }
        if (upgradeType == UpgradeType.Cook)
        {
            _rootController.OnClickTab(2);
        }
        else
        {
            _rootController.OnClickTab(1);
        }
    }

    public void OnInviteFriend()
    {
    }

    public void OnArrowLeft()
    {
    }

    public void OnArrowRight()
    {
    }

    /// <summary>
    /// Blocks touches for 0.4 seconds and then starts the upgrade guide. Tapping the cooker tab
    /// clears the pointer, opens the Cook tab and records the step. m_IsLoadingGuide is cleared
    /// before that tap, so the OnUpgrade call inside the callback is not ignored.
    /// </summary>
    private System.Collections.IEnumerator DoUpgradeGuide(UIGuideStep step)
    {
        UIRoot.Instance.SetTouchBlock(true);
        yield return new WaitForSeconds(0.4f);
        UIRoot.Instance.SetTouchBlock(false);
        SingletonOnce<UIGuider>.Instance.StartGuide(step);
        this.m_IsLoadingGuide = false;
        if (SingletonOnce<UIGuider>.Instance != null)
        {
            RectTransform rect = _rootController.cookerTabObj.GetComponent<RectTransform>();
            SingletonOnce<UIGuider>.Instance.GuidePoint(rect, true, delegate
            {
                SingletonOnce<UIGuider>.Instance.GuidePoint(Vector2.zero, 0, false);
                this.OnUpgrade(UpgradeType.Cook);
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FifthUpgrade, true);
            });
        }
    }

    /// <summary>
    /// Checks the four prop guide steps in a fixed order and uses the first one that is triggered,
    /// along with its buffer by index. It starts that guide only if the buffer reports IsEnough,
    /// and returns true only then, so ProcessGuid sets the loading flag just when a coroutine was
    /// started.
    /// </summary>
    private bool DoGuideProps()
    {
        LevelBeginBufferController levelBeginBufferController = null;
        UIGuideStep step = UIGuideStep.Invalid;
        if (GuideUtils.IsGuideTrigged(UIGuideStep.SuperCooker))
        {
            levelBeginBufferController = this.m_Props[0];
            step = UIGuideStep.SuperCooker;
        }
        else if (GuideUtils.IsGuideTrigged(UIGuideStep.DoubleCoins))
        {
            levelBeginBufferController = this.m_Props[1];
            step = UIGuideStep.DoubleCoins;
        }
        else if (GuideUtils.IsGuideTrigged(UIGuideStep.InstanceCook))
        {
            levelBeginBufferController = this.m_Props[2];
            step = UIGuideStep.InstanceCook;
        }
        else if (GuideUtils.IsGuideTrigged(UIGuideStep.MagicalShoes))
        {
            levelBeginBufferController = this.m_Props[3];
            step = UIGuideStep.MagicalShoes;
        }
        if (levelBeginBufferController != null && step != UIGuideStep.Invalid && levelBeginBufferController.IsEnough())
        {
            levelBeginBufferController.SetInGuide(true);
            base.StartCoroutine(this.OnGuideProps(step, levelBeginBufferController));
            return true;
        }
        return false;
    }

    /// <summary>
    /// After a 0.7-second touch block, a dialog points at the buffer's button. Tapping it leaves
    /// guide mode and clicks the buffer, then the pointer moves to the start button. Tapping that
    /// calls OnStart, stops the guide and marks the step finished. If the start button has no
    /// Button child, the chain ends after the buffer click.
    /// </summary>
    private System.Collections.IEnumerator OnGuideProps(UIGuideStep step, LevelBeginBufferController controller)
    {
        UIRoot.Instance.SetTouchBlock(true);
        yield return new WaitForSeconds(0.7f);
        UIRoot.Instance.SetTouchBlock(false);
        SingletonOnce<UIGuider>.Instance.StartGuide(step);
        this.m_IsLoadingGuide = false;
        Button button = controller.GetComponentInChildren<Button>();
        RectTransform rect = button.GetComponent<RectTransform>();
        SingletonOnce<UIGuider>.Instance.GuideWithDialog((int)step, 0, rect, true, delegate
        {
            controller.SetInGuide(false);
            controller.OnClick();
            button = this.m_StartButton.GetComponentInChildren<Button>();
            if (button != null)
            {
                rect = button.GetComponent<RectTransform>();
                SingletonOnce<UIGuider>.Instance.GuideDialog.Hide();
                SingletonOnce<UIGuider>.Instance.GuidePoint(rect, true, delegate
                {
                    this.OnStart();
                    SingletonOnce<UIGuider>.Instance.StopGuide();
                    GuideUtils.FinishGuide(step);
                });
            }
        });
    }

    /// <summary>
    /// Waits 0.4 seconds with touches blocked. It then runs the guide directly, or first creates
    /// the guider when none exists and runs the guide from its creation callback.
    /// </summary>
    private System.Collections.IEnumerator DoSecondLevelGuide(UIGuideStep step)
    {
        UIRoot.Instance.SetTouchBlock(true);
        yield return new WaitForSeconds(0.4f);
        UIRoot.Instance.SetTouchBlock(false);
        if (SingletonOnce<UIGuider>.Instance != null)
        {
            this._DoSecondLevelGuide(step);
        }
        else
        {
            UIGuider.CreateGuide(delegate
            {
                this._DoSecondLevelGuide(step);
            });
        }
    }

    /// <summary>
    /// Starts the step and points at the start button. Tapping it starts the level and finishes the
    /// step, the same way the prop guide ends.
    /// </summary>
    private void _DoSecondLevelGuide(UIGuideStep step)
    {
        SingletonOnce<UIGuider>.Instance.StartGuide(step);
        this.m_IsLoadingGuide = false;
        Button button = this.m_StartButton.GetComponentInChildren<Button>();
        if (button != null)
        {
            RectTransform rect = button.GetComponent<RectTransform>();
            SingletonOnce<UIGuider>.Instance.GuidePoint(rect, true, delegate
            {
                this.OnStart();
                SingletonOnce<UIGuider>.Instance.StopGuide();
                GuideUtils.FinishGuide(step);
            });
        }
    }

    /// <summary>
    /// Logs the skipped upgrade guide and unsubscribes, so each subscription logs at most one skip.
    /// </summary>
    public void OnNotify(GuideSkipEvent message)
    {
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FifthUpgradeSkip, true);
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
    }
}
