/*
 * A debug popup for reading and overwriting saved game state: currency, per-map upgrade levels,
 * unlocked levels, props, a few Globals limits, the A/B test group and assorted reset switches.
 * Start fills the inputs and dropdowns from the managers and tables. It then calls InitMap, which
 * wires the map and upgrade dropdowns so that choosing a map rebuilds the shared upgrades list and
 * upgradesMaxLevel table that the stage handlers read. Most button handlers write straight into
 * the StorageManager storage object, then set a dirty flag or fire UpgradeEvent. OnOpened records
 * whether the popup came from a level scene, and the level success and failure actions depend on
 * that flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using JALDATIX;

#pragma warning disable 0414

public class DebuggerController : UIPopWindow
{
    /// <summary>
    /// Slot indexes match the type argument of OnCurrencySave; this class only fills and reads
    /// slots 0 to 2.
    /// </summary>
    [Header("currency: 0-coin 1-diamond 2-energy 3-medal")]
    public InputField[] m_CurrencyInputs = new InputField[4];

    public InputField m_GMInput;
    public InputField m_LevelInput;
    public InputField m_TaskInput;
    public InputField m_GameSpeed;
    public Dropdown m_MapDropdown;
    public Dropdown m_UpgradeDropdown;
    public Dropdown m_UpgradeStageDropdown;
    public Dropdown m_UpgradeAllStageDropdown;
    public GameObject m_LevelStarObject;
    public InputField m_AchievementInput;
    public Dropdown m_AchieveDropdown;
    public Dropdown m_Propsdown;
    public InputField m_PropsInput;
    public Dropdown m_Globaldown;
    public InputField m_GlobalInput;
    public Button m_AdsButton;
    public Button m_SocialTestButton;
    public Text m_RobotTester;
    public Text m_UploadWhole;
    public Text m_FPSTIME;
    public Dropdown m_CleanDropdown;

    public Text m_ABTestText;
    public InputField m_ABTestInput;

    /// <summary>
    /// Only the level-1, shown rows of the selected map's upgrade table, in the same order as the
    /// m_UpgradeDropdown options, so a dropdown index is also an index into this list.
    /// </summary>
    private List<TableUpgrade> upgrades = new List<TableUpgrade>();
    /// <summary>
    /// Highest table Level seen per itemId, used by OnUpgradeAllStage as a per-item cap. Entries
    /// are only added or raised here and never removed, so values gathered for a previously
    /// selected map stay when another map is picked.
    /// </summary>
    private Dictionary<int, int> upgradesMaxLevel = new Dictionary<int, int>();

    [Header("SubPanel")]
    public GameObject m_SubPanel;

	[Header("GMPanel")]
	public DebuggerGMController m_GMPanel;
	

	[Header("AdsPanel")]
    public GameObject m_AdsPanel;
    public Text m_AdsInfo;

    /// <summary>
    /// Starts false and changes only when OnOpened gets a non-null argument, so opening with null
    /// keeps the previous value.
    /// </summary>
    bool m_IsInLevelScene;

    /// <summary>
    /// Id of the map picked in m_MapDropdown; while it is 0 or less the single-upgrade handlers
    /// return without touching storage.
    /// </summary>
    private int upgradeMap = 0;

    protected override void OnOpened(System.Object arg)
    {
        base.OnOpened(arg);
        // A non-null argument must be a boxed bool; any other type makes the cast throw
        // InvalidCastException.
        if (arg != null)
        {
            m_IsInLevelScene = (bool)arg;
        }
        m_LevelStarObject.SetActive(m_IsInLevelScene);
        // The null checks let the ads and social buttons be left unassigned in the prefab; the
        // label reflects the current toggle state each time the popup opens.
        if (m_AdsButton != null)
        {
            UIUtils.SetButtonText(m_AdsButton, SingletonPersistent<AdManager>.Instance.LogState ? "Ads Log Open" : "Ads Log Close");
        }
        if (m_SocialTestButton != null)
        {
            UIUtils.SetButtonText(m_SocialTestButton, Singleton<BackgroundDataManager>.Instance.IsTestSocial ? "Social Test Open" : "Social Test Close");
        }
    }

    /// <summary>
    /// Start runs once per component lifetime, so the currency, speed and A/B inputs show values
    /// from that moment and are not refreshed on later OnOpened calls.
    /// </summary>
    void Start()
    {
        m_CurrencyInputs[0].text = Singleton<CoinManager>.Instance.GetCoin(false).ToString();
        m_CurrencyInputs[1].text = Singleton<DiamondManager>.Instance.GetDiamond(false).ToString();
        m_CurrencyInputs[2].text = Singleton<EnergyManager>.Instance.GetEnergy().ToString();
        m_GameSpeed.text = Time.timeScale.ToString();
        m_TaskInput.text = "-1";
        m_AchievementInput.text = "1";
        var storageABTestData = SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo;
        m_ABTestText.text = storageABTestData != null ? storageABTestData.ToJson().ToString() : "";

        // InitMap must run before anything reads upgrades. The Build*Dropdown methods append to
        // whatever options the prefab already holds rather than clearing them first.
        InitMap();
        m_Propsdown.value = 0;
        BuildGlobalDropdown();
        BuildPropsDropdown();
        BuildAchieveDropdown();
        OnSelectProps();
        OnRobotChanged();

        RefreshClean();

        ShowSubPanel(false);
    }

    /// <summary>
    /// Labels each map as "id:notes", e.g. id 3 with notes "Beach" gives "3:Beach". All four
    /// dropdown listeners are registered here. Setting a Dropdown value to the index it already
    /// holds raises no onValueChanged, so the first map is loaded by calling OnMapSelected
    /// directly.
    /// </summary>
    void InitMap()
    {
        var mapList = TableManager.GetMapList();
        if (m_MapDropdown != null)
        {
            m_MapDropdown.ClearOptions();
            int idx = 0;
            for (int i = 0; i < mapList.Count; i++)
            {
                m_MapDropdown.options.Add(new Dropdown.OptionData(string.Format("{0}:{1}", mapList[i].id, mapList[i].notes)));
            }
            m_MapDropdown.RefreshShownValue();
            m_MapDropdown.onValueChanged.AddListener(OnMapSelected);
            m_UpgradeDropdown.onValueChanged.AddListener(OnUpgradeSelected);
            m_UpgradeStageDropdown.onValueChanged.AddListener(OnUpgradeStageSelected);
            m_UpgradeAllStageDropdown.onValueChanged.AddListener(OnUpgradeAllStage);
            m_MapDropdown.value = idx;
            if (mapList.Count > 0)
            {
                OnMapSelected(idx);
            }
        }
    }

    /// <summary>
    /// Rebuilds upgrades and m_UpgradeDropdown from the chosen map's upgrade table. A row is listed
    /// only if show is true and Level is 1, so each item appears once, while every row, listed or
    /// not, feeds upgradesMaxLevel. Example: rows for itemId 7 at Levels 1, 2 and 3 give one
    /// dropdown entry and upgradesMaxLevel[7] = 3.
    /// </summary>
    void OnMapSelected(int idx)
    {
        var mapList = TableManager.GetMapList();
        // Returns for an out-of-range index, which covers an empty map list.
        if (idx < 0 || idx >= mapList.Count)
        {
            return;
        }
        upgradeMap = mapList[idx].id;
        WorldMapData worldMapData = Singleton<MainDataManager>.Instance.GetMapDataById(upgradeMap);
        var upgradeTables = worldMapData.tableManager.GetUpgradeList();
        upgrades.Clear();
        m_UpgradeDropdown.ClearOptions();
        int upIdx = 0;
        for (int i = 0; i < upgradeTables.Count; i++)
        {
            var itemId = upgradeTables[i].itemId;
            if (upgradeTables[i].show && upgradeTables[i].Level == 1)
            {
                upgrades.Add(upgradeTables[i]);
                // Format "{1}:{0}" puts the localized name first and the notes second.
                m_UpgradeDropdown.options.Add(new Dropdown.OptionData(
                    string.Format("{1}:{0}", upgradeTables[i].Notes, upgradeTables[i].Name.L())));
            }

            int maxLevel = 0;
            // Keeps the largest Level per itemId whatever order the rows come in.
            if (upgradesMaxLevel.TryGetValue(itemId, out maxLevel))
            {
                if (maxLevel < upgradeTables[i].Level)
                    upgradesMaxLevel[itemId] = upgradeTables[i].Level;
            }
            else
            {
                upgradesMaxLevel.Add(itemId, upgradeTables[i].Level);
            }
        }
        m_UpgradeDropdown.RefreshShownValue();
        // Selects the first upgrade and loads its stage directly, for the same no-event reason as
        // in InitMap.
        m_UpgradeDropdown.value = upIdx;
        if (upgradeTables.Count > 0)
        {
            OnUpgradeSelected(upIdx);
        }
    }

    /// <summary>
    /// Shows the saved level of the chosen upgrade's target in m_UpgradeStageDropdown, where option
    /// index = level − 1. Stored level 4 selects option 3, and a stored 0 is clamped to option 0.
    /// Type 0 reads the content level; any other type reads the food level. When this changes the
    /// dropdown index, its listener OnUpgradeStageSelected runs and writes that level back to the
    /// target and its linked cooks and foods.
    /// </summary>
    void OnUpgradeSelected(int idx)
    {
        if (idx < 0 || idx >= upgrades.Count || upgradeMap <= 0)
        {
            return;
        }
        var mapStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(upgradeMap, true);
        if (mapStorage == null)
        {
            return;
        }
        var data = upgrades[idx];
        var localId = data.target;
        int lv = 1;
        if (data.type == 0)
        {
            lv = mapStorage.GetContentLevel(localId);
        }
        else
        {
            lv = mapStorage.GetFoodLevel(localId);
        }
        m_UpgradeStageDropdown.value = Mathf.Max(0, lv - 1);
    }

    /// <summary>
    /// Writes level idx + 1 for the upgrade currently selected in m_UpgradeDropdown. The level goes
    /// to its target, to each targetCooks id as a content level and to each targetFoods id as a
    /// food level. Unlike OnUpgradeAllStage it is not capped by upgradesMaxLevel: option 5 writes
    /// level 6 whatever the item's top table level is.
    /// </summary>
    void OnUpgradeStageSelected(int idx)
    {
        var upgradeIdx = m_UpgradeDropdown.value;
        if (upgradeIdx < 0 || upgradeIdx >= upgrades.Count || upgradeMap <= 0)
        {
            return;
        }
        var mapStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(upgradeMap, true);
        if (mapStorage == null)
        {
            return;
        }
        var data = upgrades[upgradeIdx];
        var level = idx + 1;
        if (data.type == 0)
        {
            mapStorage.SetContentLevel(data.target, level);
        }
        else
        {
            mapStorage.SetFoodLevel(data.target, level);
        }
        if (data.targetCooks != null)
        {
            for (int i = 0; i < data.targetCooks.Length; i++)
            {
                mapStorage.SetContentLevel(data.targetCooks[i], level);
            }
        }
        if (data.targetFoods != null)
        {
            for (int i = 0; i < data.targetFoods.Length; i++)
            {
                mapStorage.SetFoodLevel(data.targetFoods[i], level);
            }
        }
    }

    /// <summary>
    /// Applies one level to every listed upgrade of the selected map, capped per item by
    /// upgradesMaxLevel. Example: option 4 asks for level 5, so an item whose highest table Level
    /// is 3 gets 3 and one whose highest is 8 gets 5. An item with no entry in the table keeps the
    /// requested level.
    /// </summary>
    void OnUpgradeAllStage(int idx)
    {
        var level = idx + 1;
        var mapStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(upgradeMap, true);
        if (mapStorage == null)
        {
            return;
        }
        for (int i = 0; i < upgrades.Count; i++)
        {
            var data = upgrades[i];
            var itemLevel = level;
            int maxLevel = 0;
            if (upgradesMaxLevel.TryGetValue(data.itemId, out maxLevel))
            {
                if (itemLevel > maxLevel)
                    itemLevel = maxLevel;
            }
            if (data.type == 0)
            {
                mapStorage.SetContentLevel(data.target, itemLevel);
            }
            else
            {
                mapStorage.SetFoodLevel(data.target, itemLevel);
            }
            if (data.targetCooks != null)
            {
                for (int j = 0; j < data.targetCooks.Length; j++)
                {
                    mapStorage.SetContentLevel(data.targetCooks[j], itemLevel);
                }
            }
            if (data.targetFoods != null)
            {
                for (int j = 0; j < data.targetFoods.Length; j++)
                {
                    mapStorage.SetFoodLevel(data.targetFoods[j], itemLevel);
                }
            }
        }
    }

    /// <summary>
    /// Parses the input at slot type into the matching currency storage field. int.Parse throws on
    /// empty or non-numeric text, so then nothing is stored and no event fires. A type matching no
    /// case stores nothing but still fires UpgradeEvent.
    /// </summary>
    public void OnCurrencySave(int type)
    {
        var currencyStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        switch (type)
        {
        case 0:
                currencyStorage.sc.c = int.Parse(m_CurrencyInputs[type].text);
            break;
        case 1:
                currencyStorage.sc.d = int.Parse(m_CurrencyInputs[type].text);
            break;
        case 2:
                currencyStorage.sc.e = int.Parse(m_CurrencyInputs[type].text);
                break;
        }
        EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
    }
    public void OnGM()
    {
        GMParser.Parse(m_GMInput.text.Trim());
    }

    /// <summary>
    /// A code ending in '.' is treated as a template: it is placed in m_GMInput for the tester to
    /// complete and run through OnGM. Any other code is parsed at once. In both cases the GM list
    /// panel closes.
    /// </summary>
    public void OnGMFromCodeList(string code)
    {
		if (code.EndsWith(".", StringComparison.Ordinal))
		{
			m_GMInput.text = code;
		}
		else
		{
			GMParser.Parse(code);
		}

        m_GMPanel.OnClose();

    }
    /// <summary>
    /// Input is "num" or "num_cid", e.g. "12_2" gives num "12" and cid 2. Without '_' cid stays 1,
    /// and a non-numeric suffix makes TryParse set cid to 0. Stages are unlocked up to levelId, one
    /// below the id mapped from the display, so a display that maps to 25 unlocks stage ids up to
    /// 24. The method returns when that result is negative.
    /// </summary>
    public void OnUnlockLevel(int unlockType)
    {
        var splits = m_LevelInput.text.Split(new char[] { '_' });
        var num = splits[0];
        var cid = 1;
        if (splits.Length > 1)
        {
            int.TryParse(splits[1], out cid);
        }

        var levelId = GameUtils.GetLevelIdByDisplay(num, cid) - 1;
        if (levelId < 0)
        {
            return;
        }
        var roundsList = TableManager.GetRoundsList();
        // The replacement proxy keeps only each map's contents and foods, so all previous level
        // progress and stage values are dropped before the unlock list is rebuilt.
        var newProxy = new StorageMapProxy();
        var oldProxy = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy;
        //map info remain unchanged
        for (int i = 0; i < oldProxy.maps.Count; i++)
        {
            var mapInfo = newProxy.GetStorageMap(oldProxy.maps[i].mapId, true);
            mapInfo.contents = oldProxy.maps[i].contents;
            mapInfo.foods = oldProxy.maps[i].foods;
        }
        SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy = newProxy;
        //build new unlock list
        bool isInterrupt = false;
        Singleton<MainDataManager>.Instance.Visit(worldData => 
        {
            if (worldData == null)
            {
                return true;
            }
            worldData.Visit(mapData => 
            {
                if (mapData == null)
                {
                    return true;
                }
                var mapInfo = newProxy.GetStorageMap(mapData.MapId, true);
                mapData.Visit(levelData => 
                {
                    if (levelData == null)
                    {
                        return true;
                    }
                    // unlockType 1 unlocks every stage, 0 only the first stage (i == 0) of each
                    // level entry, and 2 only stages with an opener key. Reaching a stage id above
                    // levelId sets isInterrupt, but the rest of this level's stages are still
                    // checked, and from then on every Visit callback returns true.
                    for (int i = levelData.stages.Count - 1; i >= 0; i--)
                    {
                        var table = levelData.stages[i];
                        if (table.id > levelId)
                        {
                            isInterrupt = true;
                        }
                        else if (unlockType == 1 ||
                            i == 0 && unlockType == 0 ||
                            unlockType == 2 && table.HasOpenerKey())
                        {
                            var level = mapInfo.GetOrCreateLevel(table.id);
                            // Both p and t set to 1 are how a stage is marked here;
                            // GetOrCreateLevel adds the entry when the new proxy has none yet.
                            level.p = 1;
                            level.t = 1;
                        }
                    }
                    return isInterrupt;
                });
                //stage
                for (int i = 0; i < roundsList.Count; i++)
                {
                    var stageTable = roundsList[i];
                    if (stageTable.mapId == mapData.MapId &&
                        mapInfo.stage < stageTable.id &&
                        stageTable.levelRegion.max < levelId)
                    {
                        mapInfo.stage = stageTable.id;
                    }
                }
                return isInterrupt;
            });
            return isInterrupt;
        });
        // Flags the new proxy that was just installed as dirty.
        SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.IsDirty = true;
    }

    /// <summary>
    /// Expects a plain numeric level id; the "num_cid" form accepted by OnUnlockLevel makes
    /// int.Parse throw here. The start popup opens, and this panel closes, only when the stage is
    /// unlocked; otherwise only an error is logged.
    /// </summary>
    public void OnPlayLevel()
    {
        var lvId = int.Parse(m_LevelInput.text);
        var mapId = GameUtils.GetMapIdByLevelId(lvId);
        if (Singleton<MainDataManager>.Instance.IsLevelStageUnlocked(lvId, mapId))
        {
            WorldMapData mapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
            TableTimeline timeLineData = mapData.tableManager.GetTimelineByID(lvId);

            TableLevel levelData = mapData.GetTableLevelByStageId(lvId);
            LevelBeginController.LevelBeginControllerData data = new LevelBeginController.LevelBeginControllerData();
            data.map = mapData.Table;
            data.timeLine = timeLineData;
            string prefabName = levelData.IsHard() ? "Level/Prefabs/start" : "Level/Prefabs/start";
            Singleton<UIManager>.Instance.OpenPopWindow(prefabName, null, data);
            OnBtnClose();
        }
        else
        {
            Debug.LogErrorFormat("Error: level[{0}] is not unlocked.", lvId);
        }
    }

    /// <summary>
    /// Option 1 is the only entry OnClean acts on; "--" at index 0 does nothing.
    /// </summary>
    void RefreshClean()
    {
        m_CleanDropdown.ClearOptions();
        m_CleanDropdown.options.Add(new Dropdown.OptionData("--"));
        m_CleanDropdown.options.Add(new Dropdown.OptionData("1: vip-customer"));
        m_CleanDropdown.RefreshShownValue();
    }

    public void OnClean()
    {
        if (m_CleanDropdown.value == 1)
        {
            // Zeroes the VIP customer count and time fields when that storage exists;
            // RandomMapLevel is called even when it is null.
            var vipStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().vipc;
            if (vipStorage != null)
            {
                vipStorage.num = 0;
                vipStorage.dt = 0;
            }
            Singleton<VipCustomerManager>.Instance.RandomMapLevel();
        }
    }

    public void OnGameSpeedChanged()
    {
        // float.Parse throws on non-numeric text. Negative values are ignored, and 0 stops
        // time-scaled updates.
        float speed = float.Parse(m_GameSpeed.text);
        if (speed >= 0)
        {
            Time.timeScale = speed;
        }
    }

    public void OnAvatarClear()
    {
        // Replaces the avatar storage with a fresh object and flags that new object dirty.
        SingletonPersistent<StorageManager>.Instance.GetStorage().avatar = new StorageAvatar();
        SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.IsDirty = true;
    }

    public void OnFoodClear()
    {
        // Clears food levels on every map in the map table, restarts the running level when not on
        // the island, deletes the two cached item keys and fires UpgradeEvent. OnCookerClear does
        // the same for content levels.
        var table = TableManager.GetMapList();
        foreach (var kv in table)
        {
            var mapData = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(kv.id, true);
            if (mapData != null)
            {
                mapData.ClearFoodLevel();
            }
        }
        if (!Singleton<BackgroundDataManager>.Instance.IsInIsland)
        {
            LevelManager.Instance.RestarGameDebug();
        }
        LocalStorage.DeleteGlobalKey("__UnlockedItem__");
        LocalStorage.DeleteGlobalKey("__UpgradedItem__");
        EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
    }

    public void OnCookerClear()
    {
        var table = TableManager.GetMapList();
        foreach (var kv in table)
        {
            var mapData = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(kv.id, true);
            if (mapData != null)
            {
                mapData.ClearContentLevel();
            }
        }

        if (!Singleton<BackgroundDataManager>.Instance.IsInIsland)
        {
            LevelManager.Instance.RestarGameDebug();
        }
        LocalStorage.DeleteGlobalKey("__UnlockedItem__");
        LocalStorage.DeleteGlobalKey("__UpgradedItem__");
        EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
    }

    public void OnMapInfoClear()
    {
        SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.ClearAllMaps();
    }

    public void OnAchievementClear()
    {

    }

    public void OnTaskFinish()
    {

    }

    /// <summary>
    /// Options follow the achievement table order, plus a final "All Achievement" entry whose index
    /// equals the table count.
    /// </summary>
    void BuildAchieveDropdown()
    {
        var achievementList = TableManager.GetAchievementList();
        foreach (var item in achievementList)
        {
            Dropdown.OptionData op = new Dropdown.OptionData(Singleton<LanguageManager>.Instance.GetStringByKey(item.name, null));
            m_AchieveDropdown.options.Add(op);
        }
        m_AchieveDropdown.options.Add(new Dropdown.OptionData("All Achievement"));
        m_AchieveDropdown.value = 0;
    }

    public void OnChangeAchieve()
    {
    }

    public void OnSelectAchieve()
    {
    }

    public void OnLevelSuccess()
    {
        // Acts only when the popup was opened from a level scene. It records a GM success on the
        // level result, then moves LevelManager into LevelCheckExtraState and closes the popup.
        if (m_IsInLevelScene == true)
        {
            LevelManager.Instance.GetGameBehaviour().GetLevelResult().GMSuccess();
            LevelManager.Instance.ChangeState(new LevelCheckExtraState(LevelManager.Instance));
            OnBtnClose();
        }
    }

    public void OnLevelFailure()
    {
        if (m_IsInLevelScene == true)
        {
            // The failure path also notifies the customer manager before the same state change.
            LevelManager.Instance.GetGameBehaviour().GetLevelResult().GMFailure();
            LevelManager.Instance.GetGameBehaviour().GetCustomerManager().GMFailure();
            LevelManager.Instance.ChangeState(new LevelCheckExtraState(LevelManager.Instance));
            OnBtnClose();
        }
    }

    public void OnNetDebug()
    {
        Singleton<LoginManager>.Instance.Start();
    }

    public void OnLevelEnd()
    {

    }

    public void OnGuideReset()
    {
        // Clears recorded guide steps. If a WorldController exists, the loading indicator stays up
        // until its PreLoad callback hides it.
        SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Clear();
        SingletonPersistent<StorageManager>.Instance.GetStorage().guide.IsDirty = true;
        if (SingletonOnce<WorldController>.Instance != null)
        {
            Singleton<UIManager>.Instance.ShowIndicator();
            SingletonOnce<WorldController>.Instance.PreLoad(() => 
            {
                Singleton<UIManager>.Instance.HideIndicator();
            });
        }
    }

    public void OnResetDailyBonus()
    {
        Singleton<DailyBonusManager>.Instance.ResetDailyBonus(1);
        // The daily bonus window opens only if the manager reports it can be shown after the
        // reset.
        if (Singleton<DailyBonusManager>.Instance.CanShowDailyBonus())
        {
            Singleton<UIManager>.Instance.OpenPopWindow("daily_bonus/Prefabs/daily_bonus");
        }
    }

    public void OnClearStorage()
    {
        string udid = null;

        if (Singleton<NetworkManager>.Instance.playerId == 0)
        {
            udid = DeviceHelper.GetOpenUDID();
        }
        else
        {
            udid = Singleton<NetworkManager>.Instance.playerId.ToString();

        }
        // Captured before ResetStorage and written into the storage afterwards, so the A/B version
        // and group survive the wipe.
        int version = Singleton<ABTestManager>.Instance.GetABTestVersion();
        string group = Singleton<ABTestManager>.Instance.GetABTestGroup();
        SingletonPersistent<StorageManager>.Instance.ResetStorage();
        SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo.gv = version;
        SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo.g = group;
        // After the reset, the storage is marked for a whole upload and as dirty, three cached
        // LocalStorage keys are deleted and the delivery manager singleton is released.
        SingletonPersistent<StorageManager>.Instance.SetNextUploadWholeStorage();
        SingletonPersistent<StorageManager>.Instance.SetDirty(true);
        LocalStorage.DeleteGlobalKey("__UnlockedItem__");
        LocalStorage.DeleteGlobalKey("__UpgradedItem__");
        LocalStorage.DeleteGlobalKey("__LastShowDeliveryTime__");
        Singleton<JALDATIX.Delivery.DeliveryManager>.Release();
    }

    public void OnChangeProps()
    {
        // The loop matches list index to dropdown value, so an out-of-range value does nothing.
        // int.Parse throws on empty or non-numeric text.
        var PropsList = TableManager.GetPropsList();
        for (int i = 0; i < PropsList.Count; i++)
        {
            if (i == m_Propsdown.value)
            {
                int num = int.Parse(m_PropsInput.text);
                Singleton<CurrencyManager>.Instance.SetProps(PropsList[i].id, num);
                return;
            }
        }
    }

    public void OnSelectProps()
    {
        // Shows the current count of the selected prop; it uses the same index matching as
        // OnChangeProps.
        var PropsList = TableManager.GetPropsList();
        for (int i = 0; i < PropsList.Count; i++)
        {
            if (i == m_Propsdown.value)
            {
                m_PropsInput.text = Singleton<CurrencyManager>.Instance.GetPropsCount(PropsList[i].id).ToString();
                return;
            }
        }
    }
    void BuildPropsDropdown()
    {
        // Options follow props table order, so a dropdown index is the list index both prop
        // handlers use.
        var items = TableManager.GetPropsList();
        foreach (var item in items)
        {
            Dropdown.OptionData op = new Dropdown.OptionData(item.note);
            m_Propsdown.options.Add(op);
        }
        m_Propsdown.value = 0;
        OnSelectProps();
    }

    void BuildGlobalDropdown()
    {
        // Label order must match cases 0 to 4 in both OnChangeGlobal and OnSelectGlobal; adding or
        // reordering a label means changing both switches.
        string[] lists = new string[]
        {
            "每日可通过好友领取的能量上限",
			"每日可赠送能量的上限",
            "每日可邀请好友的上限",
            "发出邀请好友获取能量值",
            "发出邀请多少好友可获取能量值",
        };
        foreach (var item in lists)
        {
            Dropdown.OptionData op = new Dropdown.OptionData(item);
            m_Globaldown.options.Add(op);
        }
        m_Globaldown.value = 0;
        OnSelectGlobal();
    }

    public void OnChangeGlobal()
    {
        // Writes the parsed input into the Globals.V field for the selected label; int.Parse
        // throws on non-numeric text, and an index above 4 changes nothing.
        switch (m_Globaldown.value)
        {
            case 0:
                Singleton<Globals>.Instance.V.friendHelpEnergyLimit = int.Parse(m_GlobalInput.text);
                break;
            case 1:
                Singleton<Globals>.Instance.V.friendSendEnergyLimit = int.Parse(m_GlobalInput.text);
                break;
            case 2:
                Singleton<Globals>.Instance.V.friendInviteLimit = int.Parse(m_GlobalInput.text);
                break;
            case 3:
                Singleton<Globals>.Instance.V.friendInviteReward = int.Parse(m_GlobalInput.text);
                break;
            case 4:
                Singleton<Globals>.Instance.V.friendInviteMinCount = int.Parse(m_GlobalInput.text);
                break;
        }
    }

    public void OnSelectGlobal()
    {
        switch (m_Globaldown.value)
        {
            case 0:
                m_GlobalInput.text = Singleton<Globals>.Instance.V.friendHelpEnergyLimit.ToString();
                break;
            case 1:
				m_GlobalInput.text = Singleton<Globals>.Instance.V.friendSendEnergyLimit.ToString();
                break;
            case 2:
                m_GlobalInput.text = Singleton<Globals>.Instance.V.friendInviteLimit.ToString();
                break;
            case 3:
                m_GlobalInput.text = Singleton<Globals>.Instance.V.friendInviteReward.ToString();
                break;
            case 4:
                m_GlobalInput.text = Singleton<Globals>.Instance.V.friendInviteMinCount.ToString();
                break;
        }
    }

    public void OnUpgrade()
    {
        // Works only off the island: it opens the upgrade view for LevelManager.m_MapId in Debug
        // mode and closes this popup.
        if (!Singleton<BackgroundDataManager>.Instance.IsInIsland)
        {
            Singleton<UpgradeUtil>.Instance.ShowUpgrade(LevelManager.m_MapId, UpgradeController.OpenType.Debug);
            Close();
        }
    }

    public void OnAdsLogStateChangle()
    {
        // Flips the ad log state and relabels the button to match.
        var state = SingletonPersistent<AdManager>.Instance.LogState;
        SingletonPersistent<AdManager>.Instance.LogState = !state;
        UIUtils.SetButtonText(m_AdsButton, SingletonPersistent<AdManager>.Instance.LogState ? "Ads Log Open" : "Ads Log Close");
    }

    public void OnSocialTestChange()
    {
        var test = Singleton<BackgroundDataManager>.Instance.IsTestSocial;
        Singleton<BackgroundDataManager>.Instance.IsTestSocial = !test;
        UIUtils.SetButtonText(m_SocialTestButton, Singleton<BackgroundDataManager>.Instance.IsTestSocial ? "Social Test Open" : "Social Test Close");
    }

    public void OnClearRateUs()
    {
        // Resets the rate prompt state: liked and the rated version in storage, plus the RateUsDt
        // key set to 0.
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().rate;
        storage.liked = 0;
        storage.ratedVersion = "";
        LocalStorage.SetGlobalInt("RateUsDt", 0);
        Singleton<UIManager>.Instance.ShowMsgBox("Clear RateUs", "OK", null);
    }

    public void OnClearLikeUs()
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().like;
        storage.liked = 0;
        LocalStorage.SetGlobalInt("LikeUsDt", 0);
        Singleton<UIManager>.Instance.ShowMsgBox("Clear LikeUs", "OK", null);
    }

    public void OnClearFbBind()
    {
        // Clears the bind reward and its timestamp key, then blanks the stored account id, email
        // and name.
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().fbbind;
        storage.reward = 0;
        LocalStorage.SetGlobalInt("FbBindDt", 0);

       
        var basic = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
        basic.fbId = "";
        basic.fbEmail = "";
        basic.fbName = "";
        Singleton<UIManager>.Instance.ShowMsgBox("Clear FbBind", "OK", null);
    }

    public void ChangeRobot()
    {
        // Toggles the robot and sets the label to match; OnRobotChanged only syncs the label
        // without toggling.
        if (SingletonPersistent<JALDATIX.Robot.RobotManager>.Instance.IsRunning)
        {
            SingletonPersistent<JALDATIX.Robot.RobotManager>.Instance.StopRobot();
            m_RobotTester.text = "Robot Off";
        }
        else
        {
            SingletonPersistent<JALDATIX.Robot.RobotManager>.Instance.StartRobot();
            m_RobotTester.text = "Robot On";
        }
    }   

    void OnRobotChanged()
    {
        if (SingletonPersistent<JALDATIX.Robot.RobotManager>.Instance.IsRunning)
        {
            m_RobotTester.text = "Robot On";
        }
        else
        {
            m_RobotTester.text = "Robot Off";
        }
    }

    public void OnCleanPromotion()
    {
        Singleton<PromotionManager>.Instance.Clean();
        EventManager.Instance.Trigger<PromotionEvent>().Data().TriggerInMainThread();
        Singleton<UIManager>.Instance.ShowMsgBox("Clear Promotion", "OK", null);
    }


    public void OnClearEnergyBuyStorage()
    {
        // Overwrites the EnergyBuy key with JSON for count 1 and time 0.
        var buyEnergy = new EnergyBuy
        {
            count = 1,
            time = 0
        };
        LocalStorage.SetGlobalString("EnergyBuy", JsonUtility.ToJson(buyEnergy));
    }

    //  是否上传整个存档
    public void OnUploadWholeStorage()
    {
        // Toggles the HttpManager whole-upload flag and shows its new state.
        bool state = Singleton<HttpManager>.Instance.m_SetUploadWholeStorage;
        Singleton<HttpManager>.Instance.m_SetUploadWholeStorage = !state;
        m_UploadWhole.text = Singleton<HttpManager>.Instance.m_SetUploadWholeStorage ? "Upload Whole Open" : "Upload Whole Close";
    }


    public void OnShowFPSTime()
    {
     
    }
	 public void ShowSubPanel(bool visible)
	{

		m_SubPanel.SetActive(visible); 

    }
	
	/// <summary>
	/// Activates the GM panel and rebuilds its scroll view on each open.
	/// </summary>
	public void OnShowGMPanel()
	{
		m_GMPanel.gameObject.SetActive(true);
		m_GMPanel.CreateScrollView();
	}
	
	
	
	
    public void ShowAdsPanel(bool visible)
    {
        SingletonPersistent<AdManager>.Instance.showAdDebugView();
    }

    public void OnSetABTest()
    {
        string str = m_ABTestInput.text.Trim();
        // Matches a prefix: optional digits, '-', optional whitespace, then one lowercase letter.
        // "1-a" gives gv 1 and g "a"; "12-bc" gives 12 and "b"; "-a" leaves gv 0; "1- a" keeps the
        // space in g. On a match the stored group, version and testGroup are replaced with that
        // single pair, the display is refreshed and the common table is reloaded.
        var regex = new System.Text.RegularExpressions.Regex(@"^(\d*)-(\s*[a-z])");
        if (regex.IsMatch(str))
        {
            var match = regex.Match(str);
            var gv = 0;
            int.TryParse(match.Groups[1].Value, out gv);
            var g = match.Groups[2].Value;
            var storageAb = SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo;
            storageAb.g = g;
            storageAb.gv = gv;
            var testG = new Dictionary<int, string>();
            testG.Add(gv, g);
            storageAb.testGroup = testG;
            m_ABTestText.text = SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo.ToJson().ToString();
            Singleton<ABTestManager>.Instance.ReloadCommonTable();
        }
        else
        {
            Singleton<UIManager>.Instance.ShowMsgBox("input AB test as gv-g, eg: 1-a", "OK", null);
        }
    }

    public void onNativeShare()
    {
        new NativeShare().SetText("Test Share:").Share();
    }
}

#pragma warning restore 0414
