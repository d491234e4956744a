/*
 * Drives one world map scene. Start gathers the level, key and upgrade roots from each world item
 * of the scroll view and binds them in order to this world's map and level data and to the rounds
 * table. It then positions the view, opens the top UI and subscribes to events. CheckUIList later
 * builds a chain of popup steps, each wrapping the next, that ends in CheckGameLogic: it plays the
 * last level's result, then the delivery guide, then the next-level prompt. UnlockNextRegion
 * reveals newly opened levels with touch blocked, and the static _needShowLevelBeginWorldId
 * carries a level-begin request from one world to the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JALDATIX;
using JALDATIX.Delivery;

/// <summary>
/// Handles three event types; Start subscribes to them and OnDestroy unsubscribes, so notifications
/// only arrive while this scene object lives.
/// </summary>
public class WorldController2 : SingletonOnce<WorldController2>, IEventHandler<AndroidEscapeEvent>, IEventHandler<GuideSkipEvent>, IEventHandler<CheckRewardEvent>
{
	public int m_WorldId = 1;
	public GameObject m_DebuggerObject;
	public Transform m_EffectRoot;
	public WorldScrollController m_World;
	public WorldNextOrBackRoot worldNextRoot;
	public WorldNextOrBackRoot worldBackRoot;
	public Transform m_NpcLayer;
	/// <summary>
	/// Delay in seconds between the steps of the unlock coroutine, and before and after it.
	/// </summary>
	public float m_UnlockRegionDuration = 0.08f; 
	/// <summary>
	/// These three lists are filled in world item order, and Start binds data to them by position,
	/// so reordering world items changes which data each root shows.
	/// </summary>
	private List<WorldLevelRoot> levelRoots = new List<WorldLevelRoot>();
	private List<WorldUpgradeRoot> upgradeRoots = new List<WorldUpgradeRoot>();
	private List<WorldKeyRoot> keyRoots = new List<WorldKeyRoot>();
	private IslandTopController m_TopController;
	private bool m_IsInStoryGuide = false;
	private bool m_EscapeShowing = false;
	/// <summary>
	/// Set by ShowNextIconByUnlock and exposed through NextIconShownByUnlock.
	/// </summary>
	private bool _nextIconShownByUnlock = false;
	/// <summary>
	/// A button's position in this list is captured by its click handler and used as an index into
	/// the world's maps array.
	/// </summary>
	private List<Button> restaurantBtnList = new List<Button>();

	public IslandTopController TopController { get { return m_TopController; } }
	public Transform NpcLayer { get { return m_NpcLayer; } }

	protected override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		//1 try to store pre prop first
		Singleton<PlayerBuffManager>.Instance.TryToActivateStoredProps();

		for (int i = 0; i < m_World.m_WorldItems.Length; ++i)
		{
			if (m_World.m_WorldItems[i] != null)
			{
				levelRoots.AddRange(m_World.m_WorldItems[i].m_LevelRoots);
				if (m_World.m_WorldItems[i].m_KeyRoots != null)
				{
					keyRoots.AddRange(m_World.m_WorldItems[i].m_KeyRoots);
				}

				if (m_World.m_WorldItems[i].m_UpgradeRoots != null)
				{
					upgradeRoots.AddRange(m_World.m_WorldItems[i].m_UpgradeRoots);
				}

				var btn = m_World.m_WorldItems[i].restaurantBtn; 
				if (btn)
				{
					restaurantBtnList.Add(btn);
					// Each button gets its own captured copy of its index; if the first world item
					// is null, the next button found still gets 0.
					int btnIndex = restaurantBtnList.Count - 1;					 
					btn.onClick.AddListener(() =>
					{
						OnClickRestaurant(btnIndex);
					});
				}
			}
		}

		int index = 0;
		int mapIndex = 0;
		// index is shared by both delegates, so level roots are consumed across map boundaries:
		// with maps of 3 and 2 levels, roots 0–2 take the first map and roots 3–4 the second. Both
		// callbacks return true once roots run out or the data is null.
		Singleton<MainDataManager>.Instance.GetWorldData(m_WorldId).Visit(
			delegate (WorldMapData mapData) {
				if (index >= levelRoots.Count || mapData == null)
				{
					return true;
				}

				// The nth map initializes the nth upgrade root; extra maps still advance mapIndex
				// but bind nothing.
				if (mapIndex < upgradeRoots.Count)
				{
					var upgradeRoot = upgradeRoots[mapIndex];
					upgradeRoot.Init(mapData.MapId);
				}
				mapIndex++;

				mapData.Visit(
					delegate (WorldLevelData levelData) {
						if (index >= levelRoots.Count || levelData == null)
						{
							return true;
						}

						if (levelData == null)
						{
							return true;
						}

						levelRoots[index].Init(levelData);
						++index;
						return false;
					}
				);
				return false;
			}
		);

		// Key roots are bound in table order to the rounds rows whose worldId matches; the loop
		// ends when either the key roots or the rows run out.
		int rIndex = 0;
		List<TableRounds> rounds = TableManager.GetRoundsList();
		for (int i = 0; rIndex < keyRoots.Count && i < rounds.Count; ++i)
		{
			if (rounds[i].worldId == m_WorldId)
			{
				keyRoots[rIndex].Init(rounds[i]);
				rIndex++;
			}
		}

		m_World.Init();

		// m_TopController stays null until this callback runs, which is why OnLoaded checks it
		// first.
		Singleton<UIManager>.Instance.OpenLevelWindow("Island/top_ui/Prefabs/top_ui", delegate (UITopWindow obj) {
			if (obj != null)
			{
				m_TopController = obj.GetComponent<IslandTopController>();
			}
		});
		Singleton<BackgroundDataManager>.Instance.IsInIsland = true;
		// Incremented on every entry; the activity and pack checks receive this count.
		Singleton<BackgroundDataManager>.Instance.IslandShowCount = Singleton<BackgroundDataManager>.Instance.IslandShowCount + 1;

		Init();

		m_DebuggerObject.SetActive(false);

		EventManager.Instance.Subscribe<AndroidEscapeEvent>(this);
		EventManager.Instance.Subscribe<GuideSkipEvent>(this);
		EventManager.Instance.Subscribe<CheckRewardEvent>(this);

		LocateWithLogic();
		UpdateNextAndBackIcon();
		SendFbUserStep();

		CompensateStageGoalForeverClothes();
	}

	// 补偿修正版本backup服务器过图给永久服装没下发问题
	void CompensateStageGoalForeverClothes()
	{
		// For every rounds row, collects the min value of each task reward entry with id 17 and
		// treats it as an avatar id. If the stored map has reached that round's stage, any of
		// those avatars not yet owned are marked owned.
		StorageAvatar avatarData = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
		List<TableRounds> rounds = TableManager.GetRoundsList();
		for (int i = 0; i < rounds.Count; ++i)
		{
			TableRounds round = rounds[i];
			if (round.tasks == null)
			{
				continue;
			}
			// get all stages dress goals
			List<int> dressIds = new List<int>();
			for(int t = 0; t < round.tasks.Length; ++t)
			{
				TableWorldTask worldTask = TableManager.GetWorldTaskByID(round.tasks[t]);
				if (worldTask == null)
				{
					continue;
				}

				TableReward reward = TableManager.GetRewardByID(worldTask.reward);
				if (reward == null || reward.rewards == null)
				{
					continue;
				}

				for (int r = 0; r < reward.rewards.Count; ++r)
				{
					if (reward.rewards[r].id == 17)
					{
						dressIds.Add(reward.rewards[r].min);
					}
				}
			}
			if (dressIds.Count <= 0)
			{
				continue;
			}

			StorageMap mapData = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(round.mapId, true);
			// Rounds whose map has no storage, or whose stored stage is below the round id, are
			// skipped: stage 4 with round id 5 grants nothing.
			if (mapData == null || mapData.stage < round.id)
			{
				continue;
			}

			for (int j = 0; j < dressIds.Count; ++j)
			{
				if (!avatarData.IsOwned(dressIds[j]))
				{
					avatarData.SetOwned(dressIds[j], -1);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first key root that reports owning the level, or null when none does.
	/// </summary>
	public WorldKeyRoot FindWorldKeyRoot(int levelId)
	{
		return keyRoots.Find(
			delegate (WorldKeyRoot item)
			{
				return item.HasLevel(levelId);
			}
		);
	}

	public WorldLevelRoot FindWorldLevelRoot(int logicId)
	{
		return levelRoots.Find(
			delegate (WorldLevelRoot item) {
				return item.IsLogicLevel(logicId);
			}
		);
	}

	/// <summary>
	/// Prefers the level of the last played result and falls back to the world's newest level. If
	/// no level root matches, the view keeps its position.
	/// </summary>
	public void LocateWithLogic()
	{
		WorldLevelData locateLevelData = null;

		LevelResult derpRes = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
		if (derpRes != null)
		{
			locateLevelData = Singleton<MainDataManager>.Instance.GetLevelDataById(derpRes.LevelId);
		}
		if (locateLevelData == null)
		{
			locateLevelData = Singleton<MainDataManager>.Instance.GetWorldNewestLevel(m_WorldId);
		}

		if (locateLevelData != null)
		{
			WorldLevelRoot root = levelRoots.Find(
				delegate (WorldLevelRoot item) {
					return item.IsLogicLevel(locateLevelData.logicId);
				}
			);

			if (root != null)
			{
				Locate(root);
			}
		}
	}

	public void Locate(WorldRoot root)
	{
		m_World.Locate(root.LocalOffsetX);
	}

	/// <summary>
	/// The caller must pass a logic id that has a level root, because the found root's offset is
	/// used directly.
	/// </summary>
	public void LocateByTween(int logicLevelId, System.Action callback)
	{
		WorldLevelRoot root = levelRoots.Find(
			delegate (WorldLevelRoot item) {
				return item.IsLogicLevel(logicLevelId);
			}
		);
		m_World.LocateByTween(root.LocalOffsetX, callback);
	}

	private void Init()
	{
	}

	public void OnDebugger()
	{
		Singleton<UIManager>.Instance.OpenPopWindow("Debugger/Prefabs/DebuggerFrame", null, null, null, false);
	}

	/// <summary>
	/// Cleans the shared world pool and drops the event subscriptions before the base singleton
	/// teardown.
	/// </summary>
	protected override void OnDestroy()
	{
		Singleton<WorldPool>.Instance.Clean();

		EventManager.Instance.Unsubscribe<AndroidEscapeEvent>(this);
		EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
		EventManager.Instance.Unsubscribe<CheckRewardEvent>(this);

		base.OnDestroy();
	}

	public void OnLoaded()
	{
		TableWorld world = TableManager.GetWorldByID(m_WorldId);
		if (world != null)
		{
			SingletonPersistent<SoundManager>.Instance.PlayBackgroundMusic(world.bgm, true);
		}
		// Touch is blocked only when the top UI has loaded, right after its animation is started.
		if(m_TopController)
		{
			m_TopController.SetAnimation(true);
			UIRoot.Instance.SetTouchBlock(true);
		}
		// 岛屿过图后通过动画blocktouch，再解除此处blockTouch
		if(WorldController2._needShowLevelBeginWorldId == m_WorldId) {
			UIRoot.Instance.SetTouchBlock(true);
			// Shows the level-begin UI for the newest level's map and releases the touch block in
			// its callback.
			GameUtils.TryPopLevelBeginUI(Singleton<MainDataManager>.Instance.GetWorldNewestLevel(m_WorldId).mapId, null, (window)=> {
				UIRoot.Instance.SetTouchBlock(false);
			});
			// Reset so the request is served only once.
			WorldController2._needShowLevelBeginWorldId = -1;
		}

		Singleton<StoreManager>.Instance.GetStoreDaily().CheckAndRefresh();
	}

	void PlayPreLevelResult(System.Action callback)
	{
		// PreLevelResult is cleared here, so later readers see null; CheckGameLogic reads it
		// before calling this.
		LevelResult derpRes = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
		Singleton<BackgroundDataManager>.Instance.PreLevelResult = null;

		// Only a successful, non-bonus result with a known map plays the stage animation. In that
		// case the root controller receives the callback, and every other path invokes it
		// directly.
		if (!Singleton<BackgroundDataManager>.Instance.IsBonusLevel
			&& derpRes != null && derpRes.IsSuccess
			&& Singleton<MainDataManager>.Instance.GetMapDataById(derpRes.MapId) != null)
		{
			LevelInfo info = LevelInfo.Parse(derpRes.LevelId);
			WorldLevelRoot levelRoot = levelRoots.Find(
				delegate (WorldLevelRoot item) {
					return item.IsLogicLevel(info.Level);
				}
			);
			if (levelRoot != null && levelRoot.controller != null)
			{
				levelRoot.controller.PlayPreStage(callback);
				return;
			}
		}

		if (callback != null)
		{
			callback.Invoke();
		}
	}

	void StartGuide(System.Action callback)
	{
		// When the delivery guide step is not triggered, the callback runs at once; otherwise the
		// delivery manager receives it.
		if (!GuideUtils.IsGuideTrigged(UIGuideStep.Delivery))
		{
			if (callback != null)
			{
				callback.Invoke();
			}
			return;
		}

		Singleton<DeliveryManager>.Instance.StartGuide(callback);
	}

	/// <summary>
	/// Walks the levels after the one just cleared while their first stage belongs to the same
	/// rounds. Passed levels are skipped and the first unpassed one gets the level-begin UI.
	/// Example: with B passed and C not, C is prompted. Leaving the rounds, or running out of
	/// levels, falls through to the rounds' key level.
	/// </summary>
	void OpenNextLevel(LevelResult result)
	{
		if (result != null && result.IsSuccess)
		{
			// Get Map Data
			WorldMapData mapData = Singleton<MainDataManager>.Instance.GetMapDataById(result.MapId);
			if (mapData != null)
			{
				// Get Playing Level Data
				LevelInfo currInfo = LevelInfo.Parse(result.LevelId);

				// Get Next Level Data
				WorldLevelData nextLevelData = mapData.GetNextLevel(currInfo.Level);

				// Get Stage By Rounds
				TableRounds rounds = Singleton<MainDataManager>.Instance.GetRounds(currInfo.Id);
				if (rounds != null)
				{
					// Visit stage in rounds until not finish.
					while (nextLevelData != null)
					{
						// A level's first stage id serves as its logic level id for the rounds and
						// pass checks.
						int nextLogicLevel = nextLevelData.stages[0].id;
						if (GameUtils.Contains(rounds, nextLogicLevel))
						{
							if(GameUtils.IsPassLevel(nextLogicLevel))
							{
								nextLevelData = mapData.GetNextLevel(LevelInfo.Parse(nextLogicLevel).Level);
							}
							else
							{
								GameUtils.TryPopLevelBeginUI(nextLevelData.mapId);
								return;
							}
						}
						else
						{
							break;
						}
					}

					// goto Last Key
					WorldLevelData keyLevel = mapData.FindKeyLevel(rounds);
					if (keyLevel != null)
					{
						GameUtils.TryPopLevelBeginUI(keyLevel.mapId);
					}
				}
			}
		}
	}

	public void PreLoad(System.Action onLoaded)
	{
		// Once the guide is created, m_IsInStoryGuide becomes true, which suppresses the daily
		// bonus check, and then onLoaded runs.
		UIGuider.CreateGuide(delegate
		{
			m_IsInStoryGuide = true;
			if (onLoaded != null)
			{
				onLoaded();
			}
		});
	}

	#region Event Handles
	public void OnNotify(AndroidEscapeEvent message)
	{
		// Prevents stacking quit dialogs; the flag clears on any answer, and only answer index 0
		// quits the application.
		if (m_EscapeShowing)
		{
			return;
		}
		m_EscapeShowing = true;

		Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_quitApp, EnumTextKey.common_ok, (object arg) =>
		{
			m_EscapeShowing = false;
			int index = (int)arg;
			if (index == 0)
			{
				Application.Quit();
			}
		},true,true);
	}

	public void OnNotify(GuideSkipEvent message)
	{
		// Restores dragging, which CheckGameLogic turns off.
		m_World.CanDrag = true;
	}

	public void OnNotify(CheckRewardEvent message)
	{
		// Without a next step, this shows the reward letter when rewards are pending and otherwise
		// does nothing.
		System.Action action = CheckReward();
		if (action != null)
		{
			action();
		}
	}
	#endregion Event Handles

	public bool IsInStoryGuide()
	{
		return m_IsInStoryGuide;
	}

	public void ForceRefreshRoot()
	{
		for (int i = 0; i < levelRoots.Count; ++i)
		{
			if (levelRoots[i] != null)
			{
				levelRoots[i].ForceRefresh();
			}
		}

		for (int i = 0; i < keyRoots.Count; ++i)
		{
			if (keyRoots[i] != null)
			{
				keyRoots[i].ForceRefresh(null);
			}
		}

		for (int i = 0; i < upgradeRoots.Count; ++i)
		{
			if (upgradeRoots[i] != null)
			{
				upgradeRoots[i].ForceRefresh();
			}
		}

		// The top controller is refreshed after all roots, followed by the next and back arrows.
		m_TopController.ForceRefresh();
		
		UpdateNextAndBackIcon();
			
	}

	#region Unlock First Level In Next Map Process
	public void UnlockNextRegion(TableRounds unlockedRounds)
	{
		StartCoroutine(UnlockNextRegionAsync(unlockedRounds));
	}

	private IEnumerator UnlockNextRegionAsync(TableRounds unlockedRounds)
	{
		// Touch stays blocked for the whole sequence and is released on both final branches.
		UIRoot.Instance.SetTouchBlock(true);
		
		yield return new WaitForSeconds(m_UnlockRegionDuration);

		WorldMapData prevMapData = Singleton<MainDataManager>.Instance.GetMapDataById(unlockedRounds.mapId);
		List<WorldLevelData> unlockedLevels = null;
		if (prevMapData != null)
		{
			// unlock next key(fish/bread) to point to first level on next new map(bakery/restaurant)
			unlockedLevels = prevMapData.GetUnlockedLevels(unlockedRounds);
			for(int i = 0; i < unlockedLevels.Count; i++){
				// One claimed event is raised per newly unlocked level, carrying only its logic
				// id, with a delay between levels.
				EventManager.Instance.Trigger<WorldKeyClaimedEvent>().Data(-1, unlockedLevels[i].logicId, -1).Trigger();
				yield return new WaitForSeconds(m_UnlockRegionDuration);
			}
		}

		// new map snap after 1st level opened
		WorldKeyRoot keyRoot = keyRoots.Find(
			delegate (WorldKeyRoot item) {
				return item.IsRounds(unlockedRounds.id);
			}
		);

		if (keyRoot != null)
		{
			// The coroutine polls this flag every 0.1 seconds until the key root's appear callback
			// clears it.
			bool isAppearing = true;
			keyRoot.Appear(() =>
			{
				isAppearing = false;
			});

			while (isAppearing)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		yield return new WaitForSeconds(m_UnlockRegionDuration);

		// refresh world scroll region
		EventManager.Instance.Trigger<WorldKeyClaimedEvent>().Data(-1, -1, unlockedRounds.mapId).Trigger();
		
		// scroll to next key(fish/bread)
		if(unlockedLevels != null && unlockedLevels.Count > 0)
		{
			// Scrolls to the first unlocked level, and only after the tween ends does it prompt
			// that level and release touch.
			LocateByTween(unlockedLevels[0].logicId, () => {
				GameUtils.TryPopLevelBeginUI(unlockedLevels[0].mapId);
				UIRoot.Instance.SetTouchBlock(false);
			});
		}
		else
		{
			UIRoot.Instance.SetTouchBlock(false);
		}
	}

	public bool NextIconShownByUnlock {
		get{ return _nextIconShownByUnlock; }
		set{ this._nextIconShownByUnlock = value; }
	}

	// when Map unlock 2 levels, show next arrow
	public void ShowNextIconByUnlock()
	{
		if(worldNextRoot && worldNextRoot.controller){
			worldNextRoot.gameObject.SetActive(true);
			worldNextRoot.controller.AnimShow();
		}
		// Arms the next world to show its level-begin UI when it loads.
		WorldController2._needShowLevelBeginWorldId = Singleton<MainDataManager>.Instance.GetNextWorld(m_WorldId).WorldId;
		// logic for check level complete controller predict shows next pop
		_nextIconShownByUnlock = true;
	}

	#endregion

	void UpdateNextAndBackIcon()
	{
		// Next
		if (worldNextRoot)
		{
			// The next arrow is shown only for an unlocked next world; the back arrow only needs a
			// previous world to exist.
			WorldData worldData = Singleton<MainDataManager>.Instance.GetNextWorld(m_WorldId);
			if (worldData != null)
			{
				worldNextRoot.gameObject.SetActive(worldData.Unlocked);
			}
			else
			{
				worldNextRoot.gameObject.SetActive(false);
			}
		}

		// Back
		if (worldBackRoot)
		{
			WorldData worldData = Singleton<MainDataManager>.Instance.GetBackWorld(m_WorldId);
			worldBackRoot.gameObject.SetActive(worldData != null);
		}
	}

	void CheckAds()
	{
		// Shows the interstitial only on the first island entry when the notification parameter is
		// empty. The flag is cleared first so it fires once, and ad logging is switched on just
		// around the call.
		if (string.IsNullOrEmpty(Singleton<SchemeParams>.Instance.GetParam("ID_NOTIFICATION_LOCAL")) 
			&& Singleton<BackgroundDataManager>.Instance.IsFirstEnterIsland)
		{
			Singleton<BackgroundDataManager>.Instance.IsFirstEnterIsland = false;
			Debug.Log("show interstitial ads at enter game");
			SingletonPersistent<AdManager>.Instance.LogState = true;
			SingletonPersistent<AdManager>.Instance.ShowInterstitalAds(AdDefine.GameInterstitialAdsPlace.Enter_game);
			SingletonPersistent<AdManager>.Instance.LogState = false;
		}
	}

	void CheckGameLogic()
	{
		m_World.CanDrag = false;
		UIRoot.Instance.SetTouchBlock(true);
		// Read before PlayPreLevelResult clears it, so OpenNextLevel still gets the result. Drag
		// and touch stay off until the animation finishes; touch is released before the guide,
		// drag after it.
		LevelResult result = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
		System.Action action =  delegate {
			UIRoot.Instance.SetTouchBlock(false);
			StartGuide(delegate { 
				m_World.CanDrag = true;
				OpenNextLevel(result);   
			});
		};
		PlayPreLevelResult(action);
	}

	public void CheckUIList()
	{
		// The chain is built inside out, so the last wrapper runs first: referral, remove ads,
		// main-table activity, packs, icon activity, reward letter, fan page, bind reward, daily
		// bonus, avatar check, then CheckGameLogic. Each step must call the step it was handed, or
		// the chain stops there.
		UIRoot.Instance.SetTouchBlock(false);

		// check ads status
		CheckAds();

		System.Action action = delegate {
			CheckGameLogic();
		};
		action = CheckAvatarValidity(action);
		action = CheckDailyBonus(action);
		action = CheckFbBindReward(action);
		action = CheckFunpageReward(action);
		action = CheckReward(action);
		action = CheckActivity(ActivityManager.ActivityType.Icon, action);
		action = CheckPacks(action);
		action = CheckActivity(ActivityManager.ActivityType.MainTable, action);
		action = CheckRemoveAds(action);
		action = CheckReferralReward(action);
		if (action != null)
		{
			action();
		}
	}
	private System.Action CheckDailyBonus(System.Action nextStep = null)
	{
		// Decided when the chain is built, so a false condition drops this step and passes
		// nextStep through unchanged.
		if (!IsInStoryGuide() && Singleton<DailyBonusManager>.Instance.CanShowDailyBonus())
		{
			System.Action oldStep = nextStep;
			return delegate
			{
				Singleton<UIManager>.Instance.OpenPopWindow("daily_bonus/Prefabs/daily_bonus", null, null, oldStep, false);
			};
		}
		return nextStep;
	}

	private System.Action CheckRemoveAds(System.Action nextStep = null)
	{
		if (Singleton<BackgroundDataManager>.Instance.CanPopRemoveAds())
		{
			Debug.Log("Can pop remove ads dialog.");
			System.Action oldStep = nextStep;
			return delegate
			{
				Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/RemoveAds", null, null, oldStep, false);
			};
		}
		return nextStep;
	}

	private System.Action CheckReward(System.Action nextStep = null)
	{
		if (Singleton<BackgroundDataManager>.Instance.RewardsList != null
			&& Singleton<BackgroundDataManager>.Instance.RewardsList.Count > 0)
		{
			System.Action oldStep = nextStep;
			return delegate
			{
				RewardLetterController.RewardLetterArg arg = new RewardLetterController.RewardLetterArg();
				arg.rewards = Singleton<BackgroundDataManager>.Instance.RewardsList;
				Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/thanks_letter", null, arg, oldStep, true);
				// The list is cleared after the window takes it, so the letter shows once per
				// batch.
				Singleton<BackgroundDataManager>.Instance.RewardsList = null;

			};
		}
		return nextStep;
	}

	private System.Action CheckFbBindReward(System.Action nextStep = null)
	{
		// Only on iOS or Android while online, and only while the stored reward flag is 0.
		if (DeviceHelper.IsIOSOrAndroid() && Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online, false, null))
		{
			StorageFbBind fbbind = SingletonPersistent<StorageManager>.Instance.GetStorage().fbbind;
			if (fbbind.reward == 0)
			{
				System.Action oldStep = nextStep;
				return delegate {
					// The flag is set before the reward shows, so a second chain will not grant it
					// again.
					fbbind.reward = 1;
					string stringText = Localization.L(EnumTextKey.UI_fbpanel_reward_new);
					List<Props> reward = new List<Props>();
					reward.Add(new Props
                    {
                        id = 1,
                        amount = Singleton<Globals>.Instance.V.fbbindReward
					});
					reward.Add(new Props
                    {
                        id = 5,
                        amount = Singleton<Globals>.Instance.V.fbbindReward2
					});
					GameUtils.ShowReward(reward, "binding_fb", stringText,() => {
					if(oldStep != null)
						{
							oldStep();
						}
					});
				};
			}
		}
		return nextStep;
	}

	private System.Action CheckFunpageReward(System.Action nextStep = null)
	{
		// Unconditional wrappers like this one decide at run time and leave continuing to the
		// helper they call.
		return delegate {
			FanpageRewardHelper.GetRewardInLaunch(nextStep);
		};
	}

	private System.Action CheckActivity(ActivityManager.ActivityType actionType, System.Action nextStep = null)
	{
		return delegate {
			System.Action oldStep = nextStep;
			Singleton<ActivityManager>.Instance.CanAutoPopActivityWindow(actionType, Singleton<BackgroundDataManager>.Instance.IslandShowCount, oldStep);
	   };
    }

	private System.Action CheckReferralReward(System.Action nextStep = null)
	{
		return delegate {
			System.Action oldStep = nextStep;
			ActivityReferral activity = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Referral) as ActivityReferral;
			if (activity != null && activity.CanShowReward())
			{
				Singleton<UIManager>.Instance.OpenPopWindow("referral/Prefabs/invite_claim_reward", null, null, oldStep, false);
			}
			else if (nextStep != null)
			{
				nextStep();
			}
		};
	}

	private System.Action CheckPacks(System.Action nextStep = null)
	{
		return delegate {
			System.Action oldStep = nextStep;
			Singleton<FestivalManager>.Instance.TryAutoPopPack(Singleton<BackgroundDataManager>.Instance.IslandShowCount, oldStep);
		};
	}

	private System.Action CheckAvatarValidity(System.Action nextStep = null)
	{
		return delegate {
			// Expired avatars are listed one per line under the notice, and the next step runs
			// when the box closes.
			List<TableAvatar> avatars = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.ValidateAndNotifyWearing();
			if (avatars != null && avatars.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < avatars.Count; ++i)
				{
					if (i != 0)
					{
						builder.Append("\r\n");
					}
					builder.Append(Localization.L(avatars[i].name));
				}
				string msg = string.Format("{0}\r\n{1}", Localization.L(EnumTextKey.UI_dress_expirednotice), string.Format(Localization.L(EnumTextKey.key_tips_avatar_expired), builder.ToString()));
            
			
				Singleton<UIManager>.Instance.ShowMsgBox(msg, Localization.L(EnumTextKey.common_ok), delegate (object arg) {
					if (nextStep != null)
					{
						nextStep();
					}
				});
			}
			else if (nextStep != null)
			{
				nextStep();
			}
		};
	}

	private void GetGiftTo()
	{
		C2SGetGiftTo req = new C2SGetGiftTo();
		// On a success code, raises GiftBoxChangeEvent telling whether any gifts came back;
		// failures are ignored.
		Singleton<NetworkManager>.Instance.Send(req, delegate (S2CBaseProtocol obj, string response)
		{
			S2CGetGiftTo res = obj as S2CGetGiftTo;
			if(obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
			{
				EventManager.Instance.Trigger<GiftBoxChangeEvent>().Data(res.data.Count > 0).Trigger();
			}
		}, delegate (long arg1, string arg2)
		{
		});
	}

	//当用户进入关卡2，3，4，5时，触发（给FB上报用户进行）
	private void SendFbUserStep()
	{
		// Only these four last-entered level ids report a step; any other id reports nothing.
		switch (Singleton<BackgroundDataManager>.Instance.LastEnterLevelId)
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

	void OnClickRestaurant(int index)
	{
		int showID = -1;
		TableWorld curTableWorld = TableManager.GetWorldByID(m_WorldId);
		// The loop amounts to a bounds-checked maps[index]; an index past the end leaves showID at
		// -1.
		for(int i = 0; i < curTableWorld.maps.Length; ++i)
		{
			if(i == index){
				showID = curTableWorld.maps[i];
				break;
			}
		}
		if(showID >= 0)
		{
			int curID = GameUtils.GetCurrentMapId();
			// Upgrades open when the current map id is negative or at least showID: current 3
			// opens map 2 but not map 5.
			if(curID < 0 || curID >= showID)
			{
				Singleton<UpgradeUtil>.Instance.ShowUpgrade(showID, UpgradeController.OpenType.Normal);
			}
		}
	}

	/// <summary>
	/// -1 means no pending request; it only matches a world whose m_WorldId equals the stored
	/// value.
	/// </summary>
	private static int _needShowLevelBeginWorldId = -1;
}
