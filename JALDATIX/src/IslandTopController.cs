/*
 * Drives the island screen's top bar: a network indicator, buttons that open store, mail,
 * promotion, challenge and level popups, and a next-level label built from saved map progress.
 * Start subscribes to two event types and does the first refresh of each part; OnDestroy removes
 * the same two subscriptions. Offline-state events re-run the network indicator check, and top-UI
 * animation events go to SetAnimation with the flag inverted. The _show flag gates the animator so
 * each show or hide trigger fires only on an actual change of state. ForceRefresh lets other code
 * re-sync the delivery, select-island, activity and avatar entries at any time.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using System;

public class IslandTopController : UITopWindow, IEventHandler<OfflineStateChangeEvent>, IEventHandler<TopUIAnimationEvent>
{
    public Button m_RewardVideoButton;

    [Header("Icon")]
    public TopEnergyController m_EnergyController;
    [Header("Avatar")]
    public RedPointEntryBtn m_AvatarButton;

    [Header("Wifi")]
    public GameObject m_WifiOnObject;
    public GameObject m_WifiOffObject;

    [Header("Delivery")]
    public JALDATIX.Delivery.DeliveryEntryBtnCtr deliveryBtn;

    [Header("Activity")]
    public ActivityMainIconController m_ActivityBtn;

    [Header("Select Island")]
    public Button selectIslandBtn;

    public GameObject levelBtn;
    public Text levelText;
    
    [Header("Layout")]
    public IslandTopEntranceController islandTopEntranceController;
    [Header("Debug")]
    public GameObject m_DebuggerObject;
    
    /// <summary>
    /// Subscriptions are made before the first refreshes. The entrance controller is optional: when
    /// it is not assigned, no pack or activity icons are built.
    /// </summary>
    void Start()
    {
        EventManager.Instance.Subscribe<OfflineStateChangeEvent>(this);
        EventManager.Instance.Subscribe<TopUIAnimationEvent>(this);
        
        OnWifiChanged();
        RefreshAvataIcon();
        RefreshSelectIslandBtn();
        m_EnergyController.Refresh();
        
        if (islandTopEntranceController != null)
        {
            islandTopEntranceController.Init();
        }

        ShowLevelBtn();
        Singleton<PromotionManager>.Instance.CanOpenPromotion();
    }

    /// <summary>
    /// Removes the same two subscriptions that Start added.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<OfflineStateChangeEvent>(this);
        EventManager.Instance.Unsubscribe<TopUIAnimationEvent>(this);
    }

    public void OnNotify(OfflineStateChangeEvent message)
    {
        OnWifiChanged();
    }

    void OnWifiChanged()
    {
        // The two indicator objects are always set to opposite states, so exactly one of them is
        // visible.
        bool isOffline = !Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online, false);
        m_WifiOnObject.SetActive(!isOffline);
        m_WifiOffObject.SetActive(isOffline);
    }

    public void OnBuyEnergy()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        EnergyManager instance = Singleton<EnergyManager>.Instance;
        // FitEnergy runs before the full and unlimited checks, so those checks read the state
        // after that call.
        instance.FitEnergy();

        // When energy is full or unlimited, a message box is shown instead of the energy store.
        if (instance.IsEnergyFull() || instance.IsEnergyUnlimit())
        {
            Singleton<UIManager>.Instance.ShowMsgBox(JALDATIX.Localization.L("ui_energy_flowtips_fill"), JALDATIX.Localization.L(EnumTextKey.common_ok));
        }
        else
        {
            // Same as "no top popup, or the top popup is not Buy_life". If Buy_life is already on
            // top, a second press does nothing.
            if (Singleton<UIManager>.Instance.GetTopPopWindow() == null ||
                (Singleton<UIManager>.Instance.GetTopPopWindow() != null && Singleton<UIManager>.Instance.GetTopPopWindow().name != "store/Prefabs/Buy_life"))
            {
                Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_ENERGY_STORE_OPEN);
                Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life");
            }

        }
    }

    public void OnBuyDiamond(int place)
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        if (Singleton<UIManager>.Instance.GetTopPopWindow() == null ||
                (Singleton<UIManager>.Instance.GetTopPopWindow() != null && Singleton<UIManager>.Instance.GetTopPopWindow().name != "store/Prefabs/store"))
        {
            // A place of 0 logs the first click id and opens the Diamond tab. Any other value,
            // such as 1, logs the navigation id and opens the Fans tab. As with energy, nothing
            // opens if the store is already the top popup.
            Singleton<LogMan>.Instance.UIClickRecord(place == 0 ? UIClick.UI_CLICK_ADD_DIAMOND_750 : UIClick.UI_CLICK_ADD_DIAMOND_NAVIGATION);
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, place == 0 ? StoreTableType.Diamond : StoreTableType.Fans, null, false);
        }
    }

    public void OnFullscreen()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
    }

    public void OnMailBoxOpen()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // The inbox opens only when this check returns true.
        if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online, true))
        {
            Singleton<UIManager>.Instance.OpenPopWindow("Facebook/Prefabs/inbox");
        }
    }

    public void OnFriend()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
    }

    public void OnFacebook()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Singleton<UIManager>.Instance.OpenPopWindow("Facebook/Prefabs/facebook_login");
    }

    public void OnAvatar()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        AvatarController.Create();
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_ENTRANCE);
    }

    public void OnPromotion()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // Without a current promotion the button only plays its sound.
        if (Singleton<PromotionManager>.Instance.GetCurrentPromotion() != null)
        {
            Singleton<PromotionManager>.Instance.OpenPromotion();
        }
    }

    public void OnSelectIsland()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Singleton<UIManager>.Instance.OpenPopWindow("IslandSelect/Prefabs/IslandSelect");
    }

    public void OnChallenge()
    {
        // Does nothing when no Challenge activity is registered.
        ActivityBase activity = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Challenge);
        if (activity != null)
        {
            (activity as JALDATIX.Challenge.ActivityChallenge).PopByClick();
        }
    }
    
    public void OnDebugger()
    {
        Singleton<UIManager>.Instance.OpenPopWindow("Debugger/Prefabs/DebuggerFrame");
    }

    void RefreshAvataIcon()
    {
        bool show = false;
        MapLevel unlockLevel = Singleton<Globals>.Instance.V.avatarUnlock;
        if (unlockLevel != null)
        {
            if (SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(unlockLevel.mapId) != null)
            {
                WorldLevelData worldLevelData = Singleton<MainDataManager>.Instance.GetNewestLevel(unlockLevel.mapId);
                if (worldLevelData == null || worldLevelData.CompareLevel(unlockLevel.levelId) == 1)
                {
                    show = true;
                }
            }
            else
            {
                show = true;
            }
        }
        show = true;
        m_AvatarButton.gameObject.SetActive(!show);
        m_AvatarButton.RefreshRedPoint();
    }

    /// <summary>
    /// A value of 0 or less is never locked. Example: an unlock level of 10 is locked at current
    /// level 7 and unlocked at 10 or above.
    /// </summary>
    public bool IsLocked(int unlockChefLevel)
    {
        return unlockChefLevel > 0 && GameUtils.CurrentLevel < unlockChefLevel;
    }

    /// <summary>
    /// Any infinite-energy grant is applied before WorldController checks its UI list.
    /// </summary>
    public void OnShowEnd()
    {
        Debug.Log("QA-DEBUG: OnShowEnd");
        SetInfiniteEnergyIfNeed();
        WorldController.Instance.CheckUIList();
    }
    
    /// <summary>
    /// Grants timed unlimited energy only when all three hold: energy is not already unlimited,
    /// energy is below globals.energyCost, and the giveInfiniteEnergyLevelLimit level is not yet
    /// passed. Example: with a cost of 5, an energy of 3 and the limit level not passed,
    /// giveInfiniteEnergySeconds of unlimited energy are granted.
    /// </summary>
    void SetInfiniteEnergyIfNeed()
    {
        TableGlobals globals = Singleton<Globals>.Instance.V;
        EnergyManager instance = Singleton<EnergyManager>.Instance;
        if (!instance.IsEnergyUnlimit() && instance.GetEnergy() < globals.energyCost)
        {
            if (!GameUtils.IsPassLevel(globals.giveInfiniteEnergyLevelLimit))
            {
                instance.SetEnergyUnlimit(globals.giveInfiniteEnergySeconds, "add_special_energy");
            }
        }
    }
    
    #region Top UI 动画
    public void OnNotify(TopUIAnimationEvent message)
    {
        // The flag is inverted: an event with isActive true hides the bar, and one with false
        // shows it.
        SetAnimation(!message.isActive);
    }

    /// <summary>
    /// Starts false, so a first hide request fires no trigger and a first show request fires
    /// top_ui_show.
    /// </summary>
    private bool _show = false;

    /// <summary>
    /// A trigger is set only when the request changes _show, so repeated show or hide calls do not
    /// queue extra animator triggers.
    /// </summary>
    public void SetAnimation(bool isActive)
    {
        if (isActive)
        {
            if (_show == false)
            {
                _show = true;
                m_Animator.SetTrigger("top_ui_show");
            }
        }
        else
        {
            if (_show)
            {
                _show = false;
                m_Animator.SetTrigger("top_ui_hide");
            }
        }
    }
    #endregion

    /// <summary>
    /// Delivery, select-island, activity red point and avatar entry are refreshed in this order.
    /// </summary>
    public void ForceRefresh()
    {
        deliveryBtn.Refresh();
        RefreshSelectIslandBtn();
        m_ActivityBtn.RefreshRedPoint();
        RefreshAvataIcon();
    }

    public void RefreshSelectIslandBtn()
    {
        // In world 1 the button is visible only when a next world exists and is unlocked. In any
        // other world it is always visible.
        if (WorldController.Instance.worldId == 1)
        {
            var nextWorldDda = Singleton<MainDataManager>.Instance.GetNextWorld(1);
            if (nextWorldDda != null)
            {
                selectIslandBtn.gameObject.SetActive(nextWorldDda.Unlocked);
            }
            else
            {
                selectIslandBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            selectIslandBtn.gameObject.SetActive(true);
        }
    }

    #region Next level
    /// <summary>
    /// Hides the button when there is no next level. Otherwise the label names the first stage of
    /// that level with no passing record in the saved map.
    /// </summary>
    public void ShowLevelBtn()
    {
        var levelData = GameUtils.GetNextLevel();
        if (levelData != null)
        {
            levelBtn.SetActive(true);
            var map = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(levelData.mapId);

            for (int index = 0; index < levelData.stages.Count; index++)
            {
                var level = levelData.stages[index];
                var key = level.id.ToString();
                var isPass = false;
                // A stage counts as passed only if its id, as a string key, is in map.levs with a
                // p value above 0.
                if (map.levs.ContainsKey(key) && map.levs[key].p > 0)
                {
                    isPass = true;
                }
                if (!isPass)
                {
                    // Uses the stage's display value and its 1-based position. Example: if stages
                    // 0 and 1 are passed and stage 2 is not, the text is "display-3". If every
                    // stage is passed, the text is left unchanged.
                    levelText.text = string.Format("{0}-{1}", level.display, index + 1);
                    break;
                }
            }
        }
        else
        {
            levelBtn.SetActive(false);
        }
    }
    public void OnLevelBtn()
    {
        var mapId = GameUtils.GetCurrentMapId();
        // A map id of 0 or less does nothing. Otherwise the view jumps to the map first, and the
        // level popup is decided in the jump callback.
        if (mapId > 0)
        {
            WorldController.Instance.JumpToMap(mapId, (move) =>
            {
                var state = SingletonPersistent<GameBundleUtils>.Instance.GetMapBundleState(mapId);
                // A map bundle still waiting to download starts its download instead of opening
                // the level popup.
                if (state == JALDATIX.Framework.BundleChecker.BundleState.WaitDownLoad)
                {
                    OnDownload(mapId);
                    return;
                }
                // While the bundle is downloading, the press only moves the view.
                if (state == JALDATIX.Framework.BundleChecker.BundleState.Downloading)
                {
                    return;
                }
                // The start popup is opened with the map's data and the Normal open type.
                LevelBeginAndUpgradeController.LevelBeginAndUpgradeControllerArg param = new LevelBeginAndUpgradeController.LevelBeginAndUpgradeControllerArg()
                {
                    MapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId),
                    OpenType = LevelBeginGroupController.OpenType.Normal
                };
                Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/start_group", null, param);
            });
        }
    }
    private void OnDownload(int mapId)
    {
        // The second argument is derived from the map id. Example: map 3 gives 100 + (100 - 3) =
        // 197, so lower map ids pass larger values. The world is refreshed right after the
        // download starts.
        SingletonPersistent<GameBundleUtils>.Instance.StartDownloadMap(mapId, (int)(100 + (100 - mapId)));
        WorldController.Instance.Refresh();
    }
    #endregion


}
