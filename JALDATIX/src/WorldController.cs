/*
 * Drives the world screen. On Start it subscribes to map-unlock events, opens the top UI
 * asynchronously, loads the world data and asks each WorldMapController for its state, remembering
 * the one in progress and scrolling the view to it. A later call to CheckUIList builds a chain of
 * startup popups in which each step receives the next as its continuation, ending in OnLastStep,
 * which starts a guide or reopens the level UI for the last played map. Map unlocks re-run
 * Refresh, and JumpToMap scrolls with a tween while touch input is blocked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Games.Scripts.MgSdk;
using JALDATIX.Delivery;

public class WorldController : SingletonOnce<WorldController>,  IEventHandler<MapUnlockedEvent>
{
    /// <summary>
    /// Key for the MainDataManager world data, and also passed to each map slot's Init.
    /// </summary>
    public int worldId;

    /// <summary>
    /// Slots in scene order; Refresh and JumpToMap scan all of them, so when several match, the
    /// later entry wins.
    /// </summary>
    public WorldMapController[] mapCtrls;

    public WorldNextOrBackController worldNextController;

    public ScrollRect scrollView;

    public GameObject debugObj;

    public WorldMapController CurrentMapCtrl { get { return _currentMapCtrl; } }

    public IslandTopController TopController
    {
        get
        {
            return _islandTopController;
        }
    }

    /// <summary>
    /// Set only when the asynchronously opened top UI window arrives, so it can still be null
    /// during Init; OnLoaded checks it before use.
    /// </summary>
    private IslandTopController _islandTopController;

    /// <summary>
    /// Read through IsInStoryGuide; while true, CheckDailyBonus leaves the daily bonus out of the
    /// popup chain.
    /// </summary>
    private bool m_IsInStoryGuide = false;

    /// <summary>
    /// Can be null when MainDataManager has no data for worldId; OnLoaded then skips the background
    /// music.
    /// </summary>
    private WorldData _data;

    /// <summary>
    /// The slot last reported as Doing; Init scrolls to it.
    /// </summary>
    private WorldMapController _currentMapCtrl;


	/// <summary>
	/// Order matters: Refresh must run before the scroll so _currentMapCtrl is set; if no slot is
	/// in the Doing state the view is not scrolled.
	/// </summary>
	public void Init()
    {
        _data = Singleton<MainDataManager>.Instance.GetWorldData(worldId);

        if (worldNextController)
        {
            worldNextController.Init(true);
        }

        Refresh();

        if (_currentMapCtrl)
        {
            // Jumps without a tween so the screen opens already centered on the current map.
            ScrollTo(_currentMapCtrl, true, null);
        }
        Singleton<PiggyBankMan>.Instance.tryToUnlock();
	}
		
	/// <summary>
	/// Re-initializes every slot, which recomputes its state from MainDataManager. _currentMapCtrl
	/// is only overwritten when a slot reports Doing, so if none does it keeps its earlier value,
	/// and if several do the last one wins.
	/// </summary>
	public void Refresh()
    {
        for (int i = 0; i < mapCtrls.Length; i++)
        {
            if (mapCtrls[i].Init(worldId) == WorldMapController.State.Doing)
                _currentMapCtrl = mapCtrls[i];
        }	
	}

    /// <summary>
    /// Returns whether a visible scroll animation runs; the callback gets the same answer when the
    /// scroll ends, or false at once if no slot has mapId.
    /// </summary>
    public bool JumpToMap(int mapId, Action<bool> callback)
    {
        WorldMapController ctrl = null;
        foreach (var worldCtrl in mapCtrls)
        {
            if (worldCtrl.mapId == mapId)
            {
                ctrl = worldCtrl;
            }
        }
        if (ctrl != null)
        {
            return ScrollTo(ctrl, false, callback);
        }
        else
        {
            callback?.Invoke(false);
            return false;
        }
    }

    /// <summary>
    /// 滚动到制定地图
    /// </summary>
    /// <param name="mapCtrl"></param>
    /// <param name="immediately"></param>
    /// <returns>是否有滚动效果</returns>
    private bool ScrollTo(WorldMapController mapCtrl, bool immediately, Action<bool> onFinished)
    {
        // Scroll extent is content width minus viewport width. Clamping to plus or minus half of
        // it keeps the content covering the viewport around its centered position, e.g. content
        // 3000 and viewport 1000 give range 2000, so positions stay within -1000..1000.
        float range = scrollView.content.rect.width - scrollView.GetComponent<RectTransform>().rect.width;
        float min = -range / 2;
        float max = range / 2;
        // Negating the slot's local x brings that slot to the centre; e.g. a slot at x = 1400
        // gives -1400, which the clamp above turns into -1000.
        float position = -mapCtrl.transform.localPosition.x;
        position = Mathf.Max(min, position);
        position = Mathf.Min(max, position);
        float distance = Mathf.Abs(position - scrollView.content.anchoredPosition.x);
        // Duration grows linearly with distance, reaching worldFindKeyScrollMaxDuration at 500
        // units and capped there; with a maximum of 1 s, a 250-unit move takes 0.5 s and an
        // 800-unit move takes 1 s.
        float duration = Mathf.Min(Singleton<Globals>.Instance.V.worldFindKeyScrollMaxDuration, distance / 500f * Singleton<Globals>.Instance.V.worldFindKeyScrollMaxDuration);

        if (!immediately)
        {
            // Touch stays blocked for the whole tween and is released in OnComplete, so taps are
            // held off until the move ends.
            UIRoot.Instance.SetTouchBlock(true);
            scrollView.content.DOLocalMoveX(position, duration).OnComplete(() => {
                UIRoot.Instance.SetTouchBlock(false);
                onFinished?.Invoke(duration > 0.1f);
            });
            // A move of 0.1 s or less counts as no scroll effect, both here and in the callback.
            return duration > 0.1f;
        }
        else
        {
            // The immediate path sets the position directly and reports false, as no animation
            // ran.
            Vector3 pos = scrollView.content.localPosition;
            pos.x = position;
            scrollView.content.localPosition = pos;
            onFinished?.Invoke(false);
            return false;
        }
    }

    /// <summary>
    /// Subscribing first lets MapUnlockedEvent reach OnNotify as soon as the screen is live.
    /// IslandShowCount is increased before Init, and the activity and pack checks read it later
    /// when the popup chain runs.
    /// </summary>
    private void Start()
    {
        EventManager.Instance.Subscribe(this);

        Singleton<PlayerBuffManager>.Instance.TryToActivateStoredProps();

        Singleton<UIManager>.Instance.OpenLevelWindow("Island/top_ui/Prefabs/top_ui", (window) => {
            if (window != null)
                _islandTopController = window.GetComponent<IslandTopController>();
        });

        Singleton<BackgroundDataManager>.Instance.IsInIsland = true;
        Singleton<BackgroundDataManager>.Instance.IslandShowCount++;
        Init();
        // The debug object is hidden here whatever its state in the scene; OnDebugger opens the
        // debugger window separately.
        debugObj.SetActive(false);

        CompensateStageGoalForeverClothes();
        SendFbUserStep();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribing stops the event manager from calling OnNotify on a destroyed controller.
        EventManager.Instance.Unsubscribe(this);
    }

    public void PreLoad(Action onLoaded)
    {
        // onLoaded fires only after CreateGuide calls back, so guide setup finishes before the
        // caller continues.
        UIGuider.CreateGuide(() => {
            onLoaded?.Invoke();
        });
    }

    public void OnLoaded()
    {
        if (null != _data)
            SingletonPersistent<SoundManager>.Instance.PlayBackgroundMusic(_data.table.bgm, true, true);

        if (_islandTopController)
        {
            _islandTopController.SetAnimation(true);
            // Touch stays blocked after the top UI animation starts; CheckUIList clears the block
            // as its first step.
            UIRoot.Instance.SetTouchBlock(true);
        }
        Singleton<StoreManager>.Instance.GetStoreDaily().CheckAndRefresh();
    }

    /// <summary>
    /// Grants avatar items the player has already earned. For each round with tasks, it collects
    /// the min field of every task reward entry whose id is 17, and if the stored stage of the
    /// round's map has reached the round id, it marks each collected id as owned. Running it again
    /// changes nothing for items already owned.
    /// </summary>
    private void CompensateStageGoalForeverClothes()
    {
        var avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        var list = TableManager.GetRoundsList();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].tasks != null)
            {
                var colthesIds = new List<int>();

                //  save all reward is avatar
                for (int j = 0; j < list[i].tasks.Length; j++)
                {
                    var worldTask = TableManager.GetWorldTaskByID(list[i].tasks[j]);
                    if (worldTask != null)
                    {
                        var reward = TableManager.GetRewardByID(worldTask.reward);
                        if (reward != null && reward.rewards != null)
                        {
                            for (int k = 0; k < reward.rewards.Count; k++)
                            {
                                if (reward.rewards[k].id == 17)
                                {
                                    colthesIds.Add(reward.rewards[k].min);
                                }
                            }
                        }
                    }
                }

                if (colthesIds.Count > 0)
                {
                    var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(list[i].mapId);
                    // A round counts as reached when the stage equals or exceeds its id, e.g.
                    // stage 12 covers round 12 but not round 13; no stored map means nothing is
                    // granted.
                    if (storageMap != null && storageMap.stage >= list[i].id)
                    {
                        for (int k = 0; k < colthesIds.Count; k++)
                        {
                            if (!avatar.IsOwned(colthesIds[k]))
                            {
                                avatar.SetOwned(colthesIds[k]);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the enter-game interstitial only when the ID_NOTIFICATION_LOCAL scheme parameter is
    /// null or empty and IsFirstEnterIsland is still true. The flag is cleared before the ad shows,
    /// so later calls skip it, and LogState is switched on only around the show call.
    /// </summary>
    private void CheckAds()
    {
        if (string.IsNullOrEmpty(Singleton<SchemeParams>.Instance.GetParam("ID_NOTIFICATION_LOCAL")))
        {
            if (Singleton<BackgroundDataManager>.Instance.IsFirstEnterIsland)
            {
                Singleton<BackgroundDataManager>.Instance.IsFirstEnterIsland = false;
                Debug.Log("show interstitial ads at enter game");
                SingletonPersistent<AdManager>.Instance.LogState = true;
                SingletonPersistent<AdManager>.Instance.ShowInterstitalAds(AdDefine.GameInterstitialAdsPlace.Enter_game);
                SingletonPersistent<AdManager>.Instance.LogState = false;
            }
        }
    }

    /// <summary>
    /// Builds the popup chain back to front: each Check wraps the step passed in, so the last
    /// wrapper is the first to run. Effective order is referral reward, MainTable activity, piggy bank, packs, Icon
    /// activity, rewards, fanpage, FB bind, daily bonus, avatar validity, and finally OnLastStep.
    /// Each popup must invoke its continuation, or the chain stops there.
    /// </summary>
    public void CheckUIList()
    {
        // Releases the touch block left by OnLoaded before any popup needs input.
        UIRoot.Instance.SetTouchBlock(false);

        CheckAds();

        Action last = () => { OnLastStep(); };
        // Checks that return nextStep unchanged when their condition fails decide now, while the
        // chain is built; CheckAvatarValidity, CheckFunpageReward, CheckActivity, CheckPacks,
        // CheckPiggyBank and CheckReferralReward always add a step and decide only when it runs.
        last = CheckAvatarValidity(last);
        last = CheckDailyBonus(last);
        last = CheckFbBindReward(last);
        last = CheckFunpageReward(last);
        last = CheckReward(last);
        last = CheckActivity(ActivityManager.ActivityType.Icon, last);
        last = CheckPacks(last);
        last = CheckPiggyBank(last);
        last = CheckActivity(ActivityManager.ActivityType.MainTable, last);
        last = CheckReferralReward(last);
        last?.Invoke();
    }

    /// <summary>
    /// If the delivery guide starts, the previous level result is dropped and nothing else here
    /// runs. Otherwise a last level that succeeded or had upgrade clicked reopens the level begin
    /// UI for its map, if that map's data exists; any other result triggers a purchase check. The
    /// result is then cleared so it is handled only once.
    /// </summary>
    private void OnLastStep()
    {
        if (StartGuide())
        {
            Singleton<BackgroundDataManager>.Instance.PreLevelResult = null;
            return;
        }

        var levelResult = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
        if (levelResult != null && (levelResult.IsSuccess || levelResult.clickedUpgrade))
        {
            if (Singleton<MainDataManager>.Instance.GetMapDataById(levelResult.MapId) != null)
                GameUtils.TryPopLevelBeginUI(
                    levelResult.MapId, // for distinguish new open level and refresh current level.
                    levelResult
                );
        }
        else
        {
            Singleton<MgManager>.Instance.CheckPurchase();
        }
        Singleton<BackgroundDataManager>.Instance.PreLevelResult = null;
        // GetOrCreate keeps a single NotForceGuideForWorld component however many times this step
        // runs.
        GameObject_MonoBehaviour.GetOrCreateComponent<NotForceGuideForWorld>(gameObject);
        SingletonPersistent<GameBundleUtils>.Instance.CheckGameResource();
    }

    /// <summary>
    /// Returns true as soon as the delivery guide step is triggered, before the guide actually
    /// starts after a 0.5 s delay with touch blocked, so OnLastStep can skip its other work.
    /// </summary>
    private bool StartGuide()
    {
        if (GuideUtils.IsGuideTrigged(UIGuideStep.Delivery))
        {
            UIRoot.Instance.SetTouchBlock(true);
            Utils.Delay(this, 0.5f, () => {
                UIRoot.Instance.SetTouchBlock(false);
                Singleton<DeliveryManager>.Instance.StartGuide(null);
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the daily bonus popup only when the controller is not in the story guide and the
    /// manager allows it, handing oldStep to the popup as its continuation; otherwise nextStep
    /// passes through unchanged.
    /// </summary>
    private Action CheckDailyBonus(Action nextStep = null)
    {
        if (SingletonOnce<WorldController>.Instance != null && !SingletonOnce<WorldController>.Instance.IsInStoryGuide())
        {
            if (Singleton<DailyBonusManager>.Instance.CanShowDailyBonus())
            {
                Action oldStep = nextStep;
                return () => {
                    DailyBonusController.createAndPopup(null, null, oldStep);
                };
            }
        }

        return nextStep;
    }

    /// <summary>
    /// The condition is checked at call time; when it holds, the returned step opens the remove-ads
    /// window and passes oldStep along to OpenPopWindow.
    /// </summary>
    private Action CheckRemoveAds(Action nextStep = null)
    {
        if (Singleton<BackgroundDataManager>.Instance.CanPopRemoveAds())
        {
            Debug.Log("Can pop remove ads dialog.");
            Action oldStep = nextStep;
            return () => {
                Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/RemoveAds", null, null, oldStep);
            };
        }
        return nextStep;
    }

    /// <summary>
    /// The condition is checked at build time. When the step runs, the window's arg keeps a
    /// reference to the current list, so setting RewardsList to null afterwards does not empty the
    /// letter, and a later chain will not show the same rewards.
    /// </summary>
    private Action CheckReward(Action nextStep = null)
    {
        if (Singleton<BackgroundDataManager>.Instance.RewardsList != null && Singleton<BackgroundDataManager>.Instance.RewardsList.Count > 0)
        {
            Action oldStep = nextStep;
            return () => {
                var arg = new RewardLetterController.RewardLetterArg();
                arg.rewards = Singleton<BackgroundDataManager>.Instance.RewardsList;
                Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/thanks_letter", null, arg, oldStep, true);
                Singleton<BackgroundDataManager>.Instance.RewardsList = null;
            };
        }
        return nextStep;
    }

    /// <summary>
    /// Adds the step only when LoginManager reports online, SocialManager.IsBoundFb is true and
    /// fbbind.reward is still 0. The flag is set to 1 as soon as the step runs, before the reward
    /// UI, so a later chain finds it already claimed. Both amounts come from Globals, and the chain
    /// continues when ShowReward calls back.
    /// </summary>
    private Action CheckFbBindReward(Action nextStep = null)
    {
        if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online) && SingletonPersistent<Social.SocialManager>.Instance.IsBoundFb())
        {
            var fbbind = SingletonPersistent<StorageManager>.Instance.GetStorage().fbbind;
            if (fbbind.reward == 0)
            {
                Action oldStep = nextStep;
                return () => {
                    fbbind.reward = 1;

                    var title = JALDATIX.Localization.L(EnumTextKey.UI_fbpanel_reward_new);

                    var propsList = new List<Props>();

                    propsList.Add(new Props() { id = 1, amount = Singleton<Globals>.Instance.V.fbbindReward });
                    propsList.Add(new Props() { id = 5, amount = Singleton<Globals>.Instance.V.fbbindReward2 });

                    GameUtils.ShowReward(propsList, "binding_fb", title, () => {
                        oldStep?.Invoke();
                    }, false);
                };
            }
        }
        return nextStep;
    }

    /// <summary>
    /// 粉丝团奖励检查
    /// </summary>
    /// <param name="nextStep"></param>
    /// <returns></returns>
    private Action CheckFunpageReward(Action nextStep = null)
    {
        // Always adds a step; FanpageRewardHelper decides when the step runs whether a reward
        // shows, and it receives nextStep to continue the chain.
        return () => { FanpageRewardHelper.GetRewardInLaunch(nextStep); };
    }

    /// <summary>
    /// 活动检查
    /// </summary>
    /// <param name="actionType"></param>
    /// <param name="nextStep"></param>
    /// <returns></returns>
    private Action CheckActivity(ActivityManager.ActivityType actionType, Action nextStep = null)
    {
        // ActivityManager reads IslandShowCount at run time and decides whether to open a window
        // of the given type, taking oldStep as its continuation.
        return () => {
            Action oldStep = nextStep;
            Singleton<ActivityManager>.Instance.CanAutoPopActivityWindow(actionType, Singleton<BackgroundDataManager>.Instance.IslandShowCount, oldStep);
        };
    }

    /// <summary>
    /// refer a friend的奖励
    /// </summary>
    /// <param name="nextStep"></param>
    /// <returns></returns>
    private Action CheckReferralReward(Action nextStep = null)
    {
        // The referral activity is looked up when the step runs; a missing activity, or one with
        // no reward to show, skips straight to the next step.
        return () => {
            Action oldStep = nextStep;
            //Fetch referral activity at first.
            ActivityReferral referralAct = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Referral) as ActivityReferral;

            bool canShow = referralAct != null && referralAct.CanShowReward();
            if (canShow)
            {
                Singleton<UIManager>.Instance.OpenPopWindow("referral/Prefabs/invite_claim_reward", null, null, oldStep);
            }
            else
            {
                nextStep?.Invoke();
            }
        };
    }

    /// <summary>
    /// 检查节日礼包
    /// </summary>
    /// <param name="nextStep"></param>
    /// <returns></returns>
    private Action CheckPacks(Action nextStep = null)
    {
        // FestivalManager decides at run time, using IslandShowCount, whether to pop a pack before
        // continuing with oldStep.
        return () => {
            Action oldStep = nextStep;
            Singleton<FestivalManager>.Instance.TryAutoPopPack(Singleton<BackgroundDataManager>.Instance.IslandShowCount, oldStep);
        };
    }
    private Action checkPiggyBankAnim(Action nextStep = null)
    {
        return () => {
        };
    }

    /// <summary>
    /// The piggy bank popup shows when it has not yet popped for this instance id in the session
    /// and can be crushed, or when it was unlocked this session, or when its buy state changed. An
    /// empty instance id skips it.
    /// </summary>
    private Action CheckPiggyBank(Action nextStep = null)
    {
        return () => {
            string id = Singleton<PiggyBankMan>.Instance.getInstanceId();
            if (id.IsEmptyString())
            {
                nextStep?.Invoke();
                return;
            }
            bool popped = Singleton<SessionMan>.Instance.isActivityPopForInstanceId(id);
            bool unlockInSession = Singleton<PiggyBankMan>.Instance.getIsUnlockInThisSession();
            bool stateChanged = Singleton<PiggyBankMan>.Instance.getIsBuyStateChanged();
            bool show = !popped && Singleton<PiggyBankMan>.Instance.canCrushPiggyBank();
            Debug.Log("piggy-bank: isUnlockInThisSession = " + unlockInSession);
            Debug.Log("piggy-bank: buyStateChanged = " + stateChanged);
            Debug.Log("piggy-bank: notPopedAndCanBuyInThisSession = " + show);
            if (show || unlockInSession || stateChanged)
            {
                // Both flags are reset and the id is marked as popped before opening, so a later
                // chain shows it again only if a flag is set anew.
                Singleton<PiggyBankMan>.Instance.resetIsUnlockInThisSession();
                Singleton<PiggyBankMan>.Instance.resetBuyStateChanged();
                Singleton<SessionMan>.Instance.setActivityPopForInstanceId(id);
                PiggyBankMainUIController.createAndPopup(nextStep);
            }
            else
            {
                nextStep?.Invoke();
            }
        };
    }

    /// <summary>
    /// ValidateAndNotifyWearing returns the expired items. Their localized names are joined with
    /// CRLF and inserted into the expired-tip text below the notice line, e.g. items A and B give
    /// the notice, a line break, then the tip filled with "A", a line break and "B". The chain
    /// continues from the message box callback, or at once if nothing expired.
    /// </summary>
    private Action CheckAvatarValidity(Action nextStep = null)
    {
        return () => {
            var list = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.ValidateAndNotifyWearing();
            if (list != null && list.Count > 0)
            {
                var builder = new System.Text.StringBuilder();
                for (int i = 0; i < list.Count; i++)
                {
                    if (i != 0)
                    {
                        builder.Append("\r\n");
                    }
                    builder.Append(JALDATIX.Localization.L(list[i].name));
                }
                string message = string.Format("{0}\r\n{1}",
                    JALDATIX.Localization.L(EnumTextKey.UI_dress_expirednotice),
                    string.Format(JALDATIX.Localization.L(EnumTextKey.key_tips_avatar_expired), builder.ToString()));
                Singleton<UIManager>.Instance.ShowMsgBox(message, JALDATIX.Localization.L(EnumTextKey.common_ok), (object arg) => {
                    nextStep?.Invoke();
                }, true, true);
            }
            else
            {
                nextStep?.Invoke();
            }
        };
    }

    /// <summary>
    /// 拉取礼物盒状态
    /// </summary>
    private void GetGiftTo()
    {
        // Asks the server for the gift box state and fires GiftBoxChangeEvent with true when the
        // returned data has entries and false when it is empty; a non-success errno or a request
        // error fires no event.
        var cmd = new C2SGetGiftTo();
        Singleton<NetworkManager>.Instance.Send(cmd, (obj, response) => {
            var result = obj as S2CGetGiftTo;
            if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                EventManager.Instance.Trigger<GiftBoxChangeEvent>().Data(result.data.Count > 0).Trigger();
            }
        }, (errno, str) => {
        });
    }

    /// <summary>
    /// Sends a step name only for four specific LastEnterLevelId values; any other id sends
    /// nothing.
    /// </summary>
    private void SendFbUserStep()
    {
        int lastLevelId = Singleton<BackgroundDataManager>.Instance.LastEnterLevelId;
        switch (lastLevelId)
        {
            case 1021:
                FBUserStep.FBSetp("Enter_Island_Lv2");
                break;
            case 1031:
                FBUserStep.FBSetp("Enter_Island_Lv3");
                break;
            case 1041:
                FBUserStep.FBSetp("Enter_Island_Lv4");
                break;
            case 1051:
                FBUserStep.FBSetp("Enter_Island_Lv5");
                break;
        }
    }

    public void OnDebugger()
    {
        Singleton<UIManager>.Instance.OpenPopWindow("Debugger/Prefabs/DebuggerFrame");
    }

    /// <summary>
    /// An unlock changes the states of neighbouring slots, so every slot is re-initialized; the
    /// view is not scrolled here.
    /// </summary>
    public void OnNotify(MapUnlockedEvent message)
    {
        Refresh();
    }

    public bool IsInStoryGuide()
    {
        return m_IsInStoryGuide;
    }
}
