/*
 * Drives a popup that switches between a level-start panel and a food or cooker upgrade panel,
 * with one tab per view. OnOpened sets things up once per instance. It passes the map data and
 * level result to the level-start group and initialises every tab so its recommend badge is set.
 * When the result says upgrade was clicked, it also picks a tab and opens the matching upgrade
 * view. Tab clicks go through OnClickTab to ShowLevel, ShowFood or ShowCooker, which share
 * _showingStatus to skip reselecting the current view and switch which currency bars are visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelBeginAndUpgradeController : UIPopWindow
{
    public Text title;
    public LevelBeginGroupController levelBeginGroupController;
    public UpgradeController upgradeGroupController;
    public GameObject levelTabObj;
    public GameObject foodTabObj;
    public GameObject cookerTabObj;
    public LevelBeginAndUpgradeTabController[] tabControllers;
    public GameObject coinBar;
    public GameObject energyBar;
    public GameObject medalBar;
    public GameObject diamondBar;

    /// <summary>
    /// Starts at Level so a first ShowLevel call returns early; OnOpened itself only hides the
    /// upgrade group.
    /// </summary>
    private ShowingStatus _showingStatus = ShowingStatus.Level;
    private WorldMapData _mapData;

    private bool _inited;

    public class LevelBeginAndUpgradeControllerArg {
        public WorldMapData MapData { set; get; }
        public LevelResult Result { set; get; }
        public LevelBeginGroupController.OpenType OpenType { set; get; }
    }

    protected override void OnOpened(System.Object arg)
    {
        base.OnOpened(arg);
        // Later opens of the same instance keep the earlier map data and view; only the base
        // handling runs again.
        if (_inited) return;
        _inited = true;

        LevelBeginAndUpgradeControllerArg ARG = arg as LevelBeginAndUpgradeControllerArg;
        _mapData = ARG.MapData;
        Utils.SetTextByKey(title, _mapData.Table.name);
        levelBeginGroupController.Init(_mapData, ARG.Result, this ,ARG.OpenType);

        upgradeGroupController.gameObject.SetActive(false);

        coinBar.SetActive(false);
        medalBar.SetActive(false);
        energyBar.SetActive(true);
        diamondBar.SetActive(false);

        if (ARG.Result != null && ARG.Result.clickedUpgrade) {
			int levelId = ARG.Result.LevelId;
            TableLevel tableLevel = ARG.MapData.tableManager.GetLevelByID(levelId);
            LevelBeginAndUpgradeTabController tabController = null;
            if (tabControllers != null) {
                foreach (LevelBeginAndUpgradeTabController controller in tabControllers) {
                    controller.Init(_mapData.MapId);
                    // A level whose goal is 1 prefers a recommended Food tab, and any other level
                    // prefers a recommended Cook tab. The loop has no break, so the last matching
                    // tab in the array wins. recommendObj is read right after Init has refreshed
                    // it.
                    if (tableLevel != null && tableLevel.goal == 1) {
                        if (controller.recommendObj.activeSelf && controller.upgradeType == UpgradeType.Food) {
                            tabController = controller;
                        }
                    } else if (controller.recommendObj.activeSelf && controller.upgradeType == UpgradeType.Cook) {
                        tabController = controller;
                    }
                }

                // With no recommended tab, the first tab whose upgrade is not maxed is used, and
                // failing that the first tab in the array.
                if (!tabController) {
                    foreach (LevelBeginAndUpgradeTabController controller in tabControllers) {
                        if (!UpgradeUtil.IsUpgradeMax(_mapData.MapId, controller.upgradeType)) {
                            tabController = controller;
                            break;
                        }
                    }
                    if (!tabController) {
                        tabController = tabControllers[0];
                    }
                }

                if (tabController) {
                    // Any type other than Cook opens the food view.
                    if (tabController.upgradeType == UpgradeType.Cook) {
                        ShowCooker();
                    } else {
                        ShowFood();
                    }

                    // Sets the chosen tab's toggle so the tab strip matches the view opened just
                    // above.
                    tabController.GetComponent<Toggle>().isOn = true;
                    return;
                }
            }

        } else {
            // Without an upgrade click the popup stays on the level view, but tabs still need Init
            // so their badges reflect this map.
            if (tabControllers != null) {
                foreach (LevelBeginAndUpgradeTabController controller in tabControllers) {
                    controller.Init(_mapData.MapId);
                }
            }
        }
    }

    /// <summary>
    /// Forwards the show and hide transitions to both child groups, whether or not they are active.
    /// </summary>
    public override void OnShowOver()
    {
        base.OnShowOver();

        levelBeginGroupController.OnShowOver();
        upgradeGroupController.OnShowOver();
    }

    public override void OnHideBack()
    {
        base.OnHideBack();

        levelBeginGroupController.OnHideBack();
        upgradeGroupController.OnHideBack();
    }

    /// <summary>
    /// Index 0 is the level tab and 1 the food tab; every other value, including negatives, opens
    /// the cooker view.
    /// </summary>
    public void OnClickTab(int idx) {
        if (idx == 0) {
            ShowLevel();
        } else if (idx == 1) {
            ShowFood();
        } else {
            ShowCooker();
        }
    }

    public bool userClickUpgrade = false;

    void ShowLevel() {
        if (_showingStatus == ShowingStatus.Level) return;

        // The level view shows only the energy bar; the upgrade views show the coin, medal and
        // diamond bars instead.
        coinBar.SetActive(false);
        medalBar.SetActive(false);
        energyBar.SetActive(true);
        diamondBar.SetActive(false);

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null, 0.0f, true);
        _showingStatus = ShowingStatus.Level;
        levelBeginGroupController.gameObject.SetActive(true);
        upgradeGroupController.gameObject.SetActive(false);

        // Moving the tab object last among its siblings draws it above the other tabs.
        levelTabObj.transform.SetAsLastSibling();
    }

    void ShowFood() {
        if (_showingStatus == ShowingStatus.Food) return;

        coinBar.SetActive(true);
        medalBar.SetActive(true);
        energyBar.SetActive(false);
        diamondBar.SetActive(true);

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null, 0.0f, true);
        _showingStatus = ShowingStatus.Food;
        // The level group is hidden only in the callback, so the level panel stays up until the
        // upgrade panel has loaded and been shown.
        ShowUpgrade(true, () => {
            levelBeginGroupController.gameObject.SetActive(false);
        });

        foodTabObj.transform.SetAsLastSibling();
    }

    void ShowCooker() {
        if (_showingStatus == ShowingStatus.Cooker) return;

        coinBar.SetActive(true);
        medalBar.SetActive(true);
        energyBar.SetActive(false);
        diamondBar.SetActive(true);

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null, 0.0f, true);
        _showingStatus = ShowingStatus.Cooker;
        ShowUpgrade(false, () => {
            levelBeginGroupController.gameObject.SetActive(false);
        });

        cookerTabObj.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Loads the map's upgrade atlas, then builds an UpgradeArg for this map and type and hands it
    /// to the upgrade group. If the atlas comes back null, nothing happens, including onFinish.
    /// </summary>
    void ShowUpgrade(bool isFood, Action onFinish) {
        ResourceManager.LoadAtlas(_mapData.Table.upgradeAtlas, _mapData.Table.upgradeGroup, _mapData.Table.upgradeBundle, (atlas) => {
            if (atlas != null) {
                UpgradeController.UpgradeArg arg = new UpgradeController.UpgradeArg();
                arg.mapId = _mapData.MapId;
                arg.type = UpgradeController.OpenType.Normal;
                arg.upgradeType = isFood ? UpgradeType.Food : UpgradeType.Cook;
                arg.m_MapAtlas = atlas;
                arg.rootController = this;

                // The group is activated before Init is called on it.
                upgradeGroupController.gameObject.SetActive(true);

                upgradeGroupController.Init(arg);
                onFinish?.Invoke();
            }
        });
    }

    public void SetUserClickedUpgrade(bool v)
    {
        userClickUpgrade = v;
    }

    private enum ShowingStatus {
        Level,
        Food,
        Cooker
    }
}
