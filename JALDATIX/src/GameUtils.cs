/*
 * Static game helpers shared across screens. A GDPR consent gate shows a system dialog and later
 * runs a stored continuation, and an install timestamp is read once and cached. Level ids are
 * split by arithmetic: id / 1000 is the map, id / 10 the logical level and id % 10 its stage.
 * Weighted reward-pack rolls feed ShowReward, which grants the props and then displays them. Other
 * helpers estimate server time, grant clothes with coupon refunds and search saved progress to
 * pick which level-start window to open; most read singletons and tables, and GDPR_CallBack and
 * install_time are the only mutable static state here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using System.Text.RegularExpressions;

public static class GameUtils
{
	/// <summary>
	/// LocalStorage key whose stored value 1 marks that the consent dialog was accepted; any other
	/// value lets CheckAndPopGDPR show it again.
	/// </summary>
	public static readonly string KEY_GDPR = "key_gdpr";

	/// <summary>
	/// Continuation waiting for consent; OnGDPREnd invokes it once and clears it.
	/// </summary>
	public static Action GDPR_CallBack = null;

    private static readonly string INSTALL_TIME = "install";

    /// <summary>
    /// In-memory cache of the install timestamp in milliseconds; 0 or less means it is not loaded
    /// yet.
    /// </summary>
    private static long install_time = 0;

    /// <summary>
    /// Stages per logical level, matching the last decimal digit of a level id (stage 1 to 3).
    /// </summary>
    public static readonly int LevelStageNum = 3;

	/// <summary>
	/// Returns true only when the dialog was shown, and callBack then runs after the player
	/// accepts. On false the callback is stored but never invoked, so the caller must continue on
	/// its own.
	/// </summary>
	public static bool CheckAndPopGDPR(Action callBack)
	{
		var ret = false;

		// Stored before the check, so a later acceptance runs the newest callback passed in.
		GDPR_CallBack = callBack;
		if (LocalStorage.GetInt(GameUtils.KEY_GDPR, 0) != 1 && NeedGDPR())
		{
			var strTitle = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_gdpr_title);
			var strDesc = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_gdpr_desc);
			var btnLicense = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_gdpr_license_btn);
			var btnAgree = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_gdpr_agree_btn);

			// The accept handler persists the flag before running the continuation, so a crash
			// inside the callback still leaves consent recorded.
			Utils.showSystemGdpr(strTitle, strDesc, btnLicense, btnAgree, Singleton<Globals>.Instance.V.gdprLink, () => {
				LocalStorage.SetInt(GameUtils.KEY_GDPR, 1);
				Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_GDPR_ACCEPT, "", "", "");
				OnGDPREnd();
			});

			// Logged right after the dialog is requested, not after it closes.
			Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_GDPR_POP, "", "", "");
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// Clearing after the call makes the continuation one-shot; a second accept event finds null
	/// and does nothing.
	/// </summary>
	private static void OnGDPREnd()
	{
		if (GDPR_CallBack != null)
		{
			GDPR_CallBack();
			GDPR_CallBack = null;
		}
	}

	/// <summary>
	/// Returns false for a null or empty region. Otherwise the upper-cased region must equal one of
	/// the fixed two-letter codes exactly, so "de" matches "DE" but "DEU" does not.
	/// </summary>
	public static bool NeedGDPR()
	{
		var ret = false;
		var sim = DeviceHelper.GetRegion();
		if (sim != null && sim.Length > 0)
		{
			sim = sim.ToUpper();

			string[] GDPR_COUNTRIES = new string[]{
				"AT",
				"BE",
				"BG",
				"HR",
				"CY",
				"CZ",
				"DK",
				"EE",
				"FI",
				"FR",
				"DE",
				"GR",
				"HU",
				"IE",
				"IT",
				"LV",
				"LT",
				"LU",
				"MT",
				"NL",
				"PL",
				"PT",
				"RO",
				"SK",
				"SI",
				"ES",
				"SE",
				"GB",
			};
			ret = Utils.ArrayFindIndex<string>(GDPR_COUNTRIES, (item) => {
				return item.Equals(sim);
			}) >= 0;
			Debug.LogFormat("QA-DEBUG: GDPR region = {0}, isEur = {1}", sim, ret);
		}

		return ret;
	}

	/// <summary>
	/// Loads the stored value on first use. If it is missing or unparsable, TryParse leaves 0, so
	/// the current time in milliseconds is taken and persisted. Later calls return the cached value
	/// without touching storage.
	/// </summary>
	public static long GetInstallTime()
	{
		if (install_time <= 0)
		{
			var install = LocalStorage.GetString(INSTALL_TIME, "");
			if (!string.IsNullOrEmpty(install))
			{
				long.TryParse(install, out install_time);
			}

			if (install_time <= 0)
			{
				install_time = Utils.TotalMilliseconds();
				LocalStorage.SetString(INSTALL_TIME, install_time.ToString());
			}
		}

		return install_time;
	}

	/// <summary>
	/// 获得关卡显示名称，ex-9-2
	/// </summary>
	/// <param name="levelId"></param>
	/// <returns>成功则返回关卡显示名称，失败则返回空字符串</returns>
	public static string GetLevelDisplay(int levelId)
	{
		// The map id comes from the level id itself, e.g. 3052 / 1000 = map 3.
		var mapId = GetMapIdByLevelId(levelId);
		var worldMapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);

		if (worldMapData != null)
		{
			var tableLevel = worldMapData.GetTableLevelByStageId( levelId);
			if (tableLevel != null)
			{
				return tableLevel.display;
			}
		}

		return "";
	}

	/// <summary>
	/// 不同地图关卡的id不同，通过显示id获取真实id
	/// </summary>
	/// <param name="displayLevel"></param>
	/// <param name="displayStage"></param>
	/// <returns></returns>
	public static int GetLevelIdByDisplay(string displayLevel, int displayStage)
	{
		WorldLevelData found = null;
		// Scans every world and each of its maps for a level whose display name matches; both
		// lambdas return whether a match has been found so far.
		Singleton<MainDataManager>.Instance.Visit((WorldData worldData) =>
		{
			worldData.Visit((WorldMapData mapData) =>
			{
				found = mapData.GetWorldLevelDataByDisplay(displayLevel);

				return found != null;
			});

			return found != null;
		});

		// displayStage is 1-based and must be 1..LevelStageNum, e.g. display "9" with stage 2
		// returns stages[1].id; anything else returns -1.
		if (found != null && displayStage > 0 && displayStage <= GameUtils.LevelStageNum)
		{
			return found.stages[displayStage - 1].id;
		}

		return -1;
	}

	/// <summary>
	/// 获得关卡逻辑Id，去掉了后面的阶段
	/// </summary>
	/// <param name="levelId"></param>
	/// <returns></returns>
	public static int GetLogicLevelId(int levelId)
	{
		// Integer division drops the stage digit, e.g. 3052 gives 305.
		return levelId / 10;
	}

	/// <summary>
	/// 获得关卡阶段Id
	/// </summary>
	/// <param name="levelId"></param>
	/// <returns></returns>
	public static int GetLevelStageId(int levelId)
	{
		// E.g. 3052 gives stage 2.
		return levelId % 10;
	}

	/// <summary>
	/// 获得关卡所在地图Id
	/// </summary>
	/// <param name="stageId"></param>
	/// <returns></returns>
	public static int GetMapIdByLevelId(int stageId)
	{
		// E.g. 3052 gives map 3; the parameter is a full level id despite its name.
		return stageId / 1000;
	}

	/// <summary>
	/// 获得下一关的关卡Id
	/// </summary>
	/// <param name="mapId"></param>
	/// <param name="levelId"></param>
	/// <returns></returns>
	public static int GetNextLevelOf(int mapId, int levelId)
	{
		// Within a logical level it steps to the next stage; after the last stage it jumps to
		// stage 1 of the next logical level. The result is capped at the map's last level, so the
		// final level returns itself.
		var id = -1;
		var stage = GameUtils.GetLevelStageId(levelId);

		if (stage < GameUtils.LevelStageNum)
		{
			// E.g. 3052 becomes 3053.
			id = levelId + 1;
		}
		else
		{
			var logicId = GameUtils.GetLogicLevelId(levelId);
			// E.g. 3053 gives logic 305 and becomes (305 + 1) * 10 + 1 = 3061.
			id = (logicId + 1) * 10 + 1;
		}

		var lastLevelId = GetLastLevel(mapId);
		if (id > lastLevelId)
		{
			id = lastLevelId;
		}

		return id;
	}

	/// <summary>
	/// 是否通过或者已经解锁指定关卡
	/// </summary>
	/// <param name="mapId"></param>
	/// <param name="levelLimitId"></param>
	/// <param name="isPass"></param>
	/// <returns></returns>
	public static bool IsPassLevel(int mapId, int levelLimitId, bool isPass = true)
	{
		var ret = false;

		// Fetches the newest level for the map, using isPass to choose which kind. Any
		// CompareLevel result other than 1 against levelLimitId counts as reached; a map with no
		// newest level returns false.
		var maxLevelData = Singleton<MainDataManager>.Instance.GetNewestLevel(mapId, isPass);
		if (maxLevelData != null && maxLevelData.CompareLevel(levelLimitId) != 1)
		{
			ret = true;
		}

		return ret;
	}

	public static bool IsPassLevel(int levelLimitId, bool isPass = true)
	{
		// The map is derived from the level id, e.g. 3052 is checked on map 3.
		return IsPassLevel(GetMapIdByLevelId(levelLimitId), levelLimitId, isPass);
	}

	/// <summary>
	/// 获取地图的第一关id
	/// </summary>
	/// <param name="mapId"></param>
	/// <returns></returns>
	public static int GetFirstLevel(int mapId)
	{
		// Fallback when the map or its table is missing or empty: stage 1 of logical level 1, e.g.
		// map 2 gives 2011.
		int levelId = mapId * 1000 + 11;
		var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
		if (mapData == null) {return levelId;}

		var tableLevels = mapData.tableManager.GetLevelList();
		for(int i = 0;i < tableLevels.Count;i++)
		{
			// i == 0 seeds the minimum from the table so the fallback never wins over real data.
			if (i == 0 || levelId > tableLevels[i].id)
			{
				levelId = tableLevels[i].id;
			}
		}
		return levelId;
	}

	/// <summary>
	/// 获取地图的最后一关id
	/// </summary>
	/// <param name="mapId"></param>
	/// <returns></returns>
	public static int GetLastLevel(int mapId)
	{
		// Same fallback as GetFirstLevel; the loop keeps the largest table id instead of the
		// smallest.
		int levelId = mapId * 1000 + 11;
		var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
		if (mapData == null) {return levelId;}

		var tableLevels = mapData.tableManager.GetLevelList();
		for(int i = 0;i < tableLevels.Count;i++)
		{
			if (i == 0 || levelId < tableLevels[i].id)
			{
				levelId = tableLevels[i].id;
			}
		}
		return levelId;
	}
    /// <summary>
    /// 随机一个需要显示的奖励包
    /// </summary>
    /// <param name="rpType"></param>
    /// <returns></returns>
    public static List<Props> RandomRewardPack(RewardPackType rpType)
    {
        // Rolls every reward pack of the given type and merges the results by prop id into one
        // list. The Props objects from RandomRewards are reused, so their amounts are increased in
        // place.
        var propsList = new List<Props>();
        var rpList = TableManager.GetRewardPackList().FindAll(item => (item.type == (int)rpType));

        for (int i = 0; i < rpList.Count; i++)
        {
            var rewards = RandomRewards(rpList[i]);
            for (int j = 0; j < rewards.Count; j++)
            {
                var p = propsList.Find(item => (item.id == rewards[j].id));
                if (p != null)
                {
                    p.amount += rewards[j].amount;
                }
                else
                {
                    propsList.Add(rewards[j]);
                }
            }
        }

        return propsList;
    }

    /// <summary>
    /// With mergeProps false, duplicates stay separate here and also inside RandomRewards. An
    /// unknown pack id yields an empty list.
    /// </summary>
    public static List<Props> RandomRewardPack(int rewardPackId, bool mergeProps = true)
    {
        var propsList = new List<Props>();
        var rp = TableManager.GetRewardPackByID(rewardPackId);
        if (rp != null)
        {
            var rewards = RandomRewards(rp, mergeProps);
            for (int j = 0; j < rewards.Count; j++)
            {
                var p = propsList.Find(item => (item.id == rewards[j].id));
                if (p != null && mergeProps)
                {
                    p.amount += rewards[j].amount;
                }
                else
                {
                    propsList.Add(rewards[j]);
                }
            }
        }

        return propsList;
    }

    /// <summary>
    /// Rolls the pack's weighted table packData.times times. Each roll picks one reward id and adds
    /// every prop in that reward, with amounts from RandomValue. A pack with times 0 or a null pack
    /// returns an empty list.
    /// </summary>
    public static List<Props> RandomRewards(TableRewardPack packData, bool mergeProps = true)
    {
        var propsList = new List<Props>();
        if (packData != null)
        {
            var weights = packData.weights;
            var w = new Dictionary<int, int>();
            for (int i = 0; i < weights.Count; i++)
            {
                // Dictionary.Add throws on a repeated id, so each weight entry in a pack must have
                // a distinct id.
                w.Add(weights[i].id, weights[i].weight);
            }

            for (int i = 0; i < packData.times; i++)
            {
                var idx = Utils.RandomByWeight(w);
                if (Config.IsDebug)
                {
                    Debug.LogFormat("QA-DEBUG: RewardPack pack[id = {0}] random reward[id = {1}].", packData.id, idx);
                }

                // A rolled id that has no reward row adds nothing for that roll.
                var r = TableManager.GetRewardByID(idx);
                if (r != null)
                {
                    var rewards = r.rewards;
                    for (int j = 0; rewards != null && j < rewards.Count; j++)
                    {
                        var p = propsList.Find(item => (item.id == rewards[j].id));

                        // E.g. two rolls each giving prop 5 with random values 3 and 4 produce one
                        // entry of 7 when merging, or two entries when mergeProps is false.
                        if (p != null && mergeProps)  //如果存在叠加数量
                        {
                            p.amount += rewards[j].RandomValue;
                        }
                        else
                        {
                            p = new Props()
                            {
                                id = rewards[j].id,
                                amount = rewards[j].RandomValue
                            };
                            propsList.Add(p);
                        }
                    }
                }
            }
        }

        if (Config.IsDebug)
        {
            for (int i = 0; i < propsList.Count; i++)
            {
                Debug.LogFormat("QA-DEBUG: RewardPack random results. pack[id = {0}] props[id = {1}, num = {2}].",
                    packData.id, propsList[i].id, propsList[i].amount);
            }
        }

        return propsList;
    }
    /// <summary>
    /// 显示一个奖励包，奖励包类型和奖励包Id可以从关卡参数等读取
    /// </summary>
    /// <param name="rewardPackId"></param>
    /// <param name="changeName"></param>
    /// <param name="desc"></param>
    /// <param name="onFinished"></param>
    public static void ShowRewardPack(int rewardPackId, string changeName, string desc = null, Action onFinished = null)
    {
        ShowReward(RandomRewardPack(rewardPackId), changeName, desc, onFinished);
    }
    /// <summary>
    /// 显示一个奖励包
    /// </summary>
    /// <param name="rpType"></param>
    /// <param name="changeName"></param>
    /// <param name="desc"></param>
    /// <param name="onFinished"></param>
    public static void ShowRewardPack(RewardPackType rpType, string changeName, string desc = null, Action onFinished = null)
    {
        ShowReward(RandomRewardPack(rpType), changeName, desc, onFinished);
    }

    public static void ShowRewardPack(RewardPackType rpType, int index, string changeName, string desc = null, Action onFinished = null)
    {
        // Sorted by ascending id so index picks the pack by position; a negative or too-large
        // index falls back to the highest-id pack.
        var rpList = TableManager.GetRewardPackList().FindAll(item => (item.type == (int)rpType));
        rpList.Sort((a, b) =>
        {
            return a.id - b.id;
        });

        TableRewardPack rp = null;
        if (index >= 0 && index < rpList.Count)
        {
            rp = rpList[index];
        }
        else
        {
            rp = rpList[rpList.Count - 1];
        }
        ShowReward(RandomRewards(rp), changeName, desc, onFinished);
    }

	/// <summary>
	/// Grants and shows a single prop; itemChangeParam is passed through to the currency grant.
	/// </summary>
	public static void ShowRewardByPropsId(int propsId, int amount, string changeName, string desc = null, Action onFinished = null, string itemChangeParam = "-1")
	{
        ShowReward(new List<Props> (){new Props{id = propsId, amount = amount}}, changeName, desc, onFinished, itemChangeParam: itemChangeParam);
	}

    /// <summary>
    /// 根据奖励id显示奖励界面
    /// </summary>
    /// <param name="rewardId"></param>
    /// <param name="changeName"></param>
    /// <param name="desc"></param>
    /// <param name="onFinished"></param>
    /// <param name="silent"></param>
    /// <param name="itemChangeParam"></param>
    public static void ShowReward(int rewardId, string changeName, string desc = null, Action onFinished = null, bool silent = false, string itemChangeParam = "-1")
	{
		ShowReward(GetRewardList(rewardId), changeName, desc, onFinished, silent, itemChangeParam);
	}
    /// <summary>
    /// 显示奖励界面
    /// </summary>
    /// <param name="propsList">奖励列表</param>
    /// <param name="changeName">发放奖励的方式</param>
    /// <param name="desc">提示文字</param>
    /// <param name="onFinished">结束回调</param>
    /// <param name="silent"></param>
    /// <param name="itemChangeParam">统计道具变化时候的行为参数，例如免费抽奖奖励的场次id</param>
    public static void ShowReward(List<Props> propsList, string changeName, string desc = null, Action onFinished = null, bool silent = false, string itemChangeParam = "-1")
	{
		// Each IncProps call grants immediately and may return a follow-up action. These are
		// chained in list order into postProcesser.
		Action postProcesser = null;

		for(int i = 0; i < propsList.Count; i++)
		{
			var cb = Singleton<CurrencyManager>.Instance.IncProps(propsList[i].id, propsList[i].amount, changeName, !silent, itemChangeParam);
			if (cb != null)
			{
				if (postProcesser == null)
				{
					postProcesser = cb;
				}
				else
				{
					// The current chain is copied first because postProcesser is reassigned next;
					// a lambda reading postProcesser directly would call itself recursively.
					var _cb = postProcesser;
					postProcesser = () => {
						_cb();
						cb();
					};
				}
			}
		}

        // Only this exact changeName string triggers the daily-bonus log, which records the
        // current bonus day with the granted list.
        if (changeName == "daily_Bonus")
        {
            Singleton<LogMan>.Instance.DailyBonusRecord(Singleton<DailyBonusManager>.Instance.GetBounsDay(), propsList);
        }

		if (postProcesser != null)
		{
			// Same copy pattern, so the wrapped onFinished runs the grant follow-ups first and
			// then the caller's original callback.
			var cb = onFinished;
			onFinished = () => {
				postProcesser();
				if (cb != null)
				{
					cb();
				}
			};
		}

		// When silent, no box is shown and the grant actions and onFinished run at once.
		if (!silent)
		{
			// The common atlas is loaded before the box opens; onFinished runs only after the box
			// closes, not when ShowReward returns.
			ResourceManager.LoadCommonAtlas((atlas) => {
				ShowProps(propsList, desc, onFinished);
			});
		}
		else if (onFinished != null)
		{
			onFinished();
		}
	}

    /// <summary>
    /// An empty or null list shows no box and calls onFinished at once.
    /// </summary>
    private static void ShowProps(List<Props> propsList, string desc=null, Action onFinished=null)
    {
        if (propsList == null || propsList.Count == 0)
        {
            if (onFinished != null) onFinished();
            return;
        }

        Singleton<UIManager>.Instance.ShowTextureMsgBox(propsList, desc, () =>
        {
            // After the box closes, each entry with id 1 triggers DiamondManager.MergeDiamond and
            // each with id 2 triggers CoinManager.MergeCoin, once per matching entry, before
            // onFinished.
            foreach (var props in propsList)
            {
                if (props.id == 1)
                {
                    Singleton<DiamondManager>.Instance.MergeDiamond();
                }
                else if (props.id == 2)
                {
                    Singleton<CoinManager>.Instance.MergeCoin();
                }
            }
            if (onFinished != null) onFinished();
        });
    }

    /// <summary>
    /// Display only: unlike ShowReward this grants nothing. It loads the common atlas first, then
    /// shows a one-item box and calls callback when it closes.
    /// </summary>
    public static void ShowTextureMsgBox(int id, int amount, string desc = "", Action callback = null)
	{
		ResourceManager.LoadCommonAtlas ((atlas) => {
            var props = new Props ();
			props.id = id;
			props.amount = amount;
            List<Props> propsList;
            propsList = new List<Props>();
            propsList.Add(props);
			Singleton<UIManager>.Instance.ShowTextureMsgBox(propsList, desc, () => {
				if (callback != null)
				{
					callback ();
				}
			});
		});
	}
    /// <summary>
    /// 是否绑定Facebook账号
    /// </summary>
    /// <param name="needNotify">提示登录</param>
    /// <returns></returns>
    public static bool IsBindFb(bool needNotify = false)
    {
        // An empty stored fbId counts as not bound; with needNotify it also opens the login popup
        // before returning false.
        if (string.IsNullOrEmpty(SingletonPersistent<StorageManager>.Instance.GetStorage().basic.fbId))
        {
            if (needNotify)
            {
                Singleton<UIManager>.Instance.ShowSubPopWindow("Facebook/Prefabs/facebook_login", null, null, null);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Grants each prop's configured initial amount only if the currency manager has no record of
    /// it yet, so repeated calls do not grant twice. The grant is made with an empty change name
    /// and without notification.
    /// </summary>
    public static void InitProps()
    {
        var propsList = TableManager.GetPropsList();
        for (int i = 0; i < propsList.Count; i++)
        {
            var props = propsList[i];
            if (props.initial > 0)
            {
                if (Singleton<CurrencyManager>.Instance.GetProps(props.id) == null)
                {
                    Singleton<CurrencyManager>.Instance.IncProps(props.id, props.initial, "", false);
                }
            }
        }
    }
    /// <summary>
    /// 获取道具是否已解锁，假设道具没有配置道具限制，返回为真
    /// </summary>
    /// <param name="propsId"></param>
    /// <returns></returns>
    public static bool IsPropsValid(int propsId)
    {
        // A null limit means always usable. Otherwise it delegates to IsPassLevel with isPass
        // false on the limit's map and level.
        var props = TableManager.GetPropsByID(propsId);
        if (props.limit == null)
        {
            return true;
        }
        if (!IsPassLevel(props.limit.mapId, props.limit.levelId, false))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 获取服务器时间时间戳，毫秒格式
    /// </summary>
    /// <returns></returns>
    public static long GetServerTimeInMilliSecond()
    {
        // A serverTime of 0 returns 0, which callers such as GetPropsCountShowStyle treat as an
        // unknown time.
        var serverTime = Singleton<NetworkManager>.Instance.serverTime;
        if (serverTime == 0)
        {
            return 0;
        }
        var localTime = Utils.TotalMilliseconds();
        var maxTime = serverTime + (Singleton<HttpManager>.Instance.HeartBeatInterval * 1000);
        // Local time plus the stored bias is clamped between the last server time and one
        // heartbeat interval after it. E.g. server 1,000,000 with a 30 s heartbeat gives a ceiling
        // of 1,030,000, so 1,050,000 becomes 1,030,000 and 990,000 becomes 1,000,000.
        return Math.Max(serverTime, Math.Min(localTime + Singleton<NetworkManager>.Instance.serverTimBias, maxTime));
    }
    /// <summary>
    /// 获取服务器时间记数，秒格式
    /// </summary>
    /// <returns></returns>
    public static long GetServerTimeInSecond()
    {
        return GetServerTimeInMilliSecond() / 1000;
    }

    /// <summary>
    /// Horizontal offset, in the map's screen-edge units, that places a position fully past an
    /// edge.
    /// </summary>
    static readonly int CUSTOMER_WIDTH = 60;

    /// <summary>
    /// Positive x moves just beyond the right edge; zero or negative x moves beyond the left. y and
    /// z are unchanged.
    /// </summary>
    public static Vector3 FixScreenEdge(Vector3 pos)
    {
        if (pos.x > 0)
        {
            pos.x = LevelManager.Instance.GetMap().GetMaxScreenEdgeRight() + CUSTOMER_WIDTH;
        }
        else
        {
            pos.x = LevelManager.Instance.GetMap().GetMaxScreenEdgeLeft() - CUSTOMER_WIDTH;
        }

        return pos;
    }

    /// <summary>
    /// Always returns true. MapData is whatever GetMapDataById returns for mapId, and the window
    /// opens in Normal mode with the optional level result.
    /// </summary>
    public static bool TryPopLevelBeginUI(int mapId, LevelResult result = null, Action<UIPopWindow> onLoaded = null, Action callBack = null)
    {
        LevelBeginAndUpgradeController.LevelBeginAndUpgradeControllerArg arg = new LevelBeginAndUpgradeController.LevelBeginAndUpgradeControllerArg
        {
            MapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId),
            Result = result,
            OpenType = LevelBeginGroupController.OpenType.Normal
        };
        Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/start_group", onLoaded, arg, callBack);
        return true;
    }

    /// <summary>
    /// First it tries the newest unlocked level whose first stage is unpassed. Then, starting from
    /// the rounds of the newest passed level, it walks backwards through rounds looking for a key
    /// level and then any unpassed level. If nothing is found it opens the next bonus level when
    /// that activity is open. callBack reaches only the level-start window paths.
    /// </summary>
    public static void FindLevelAndPopLevelBeginUI(Action callBack=null)
    {
        var worldData = Singleton<MainDataManager>.Instance.GetUnlockedNewestWorld();
        if (worldData == null)
        {
            return;
        }
        var levelData = Singleton<MainDataManager>.Instance.GetWorldNewestLevel(worldData.WorldId, false);
        // stages[0] is stage 1, so this asks whether the level's first stage has been passed.
        if (levelData != null && !IsPassLevel(levelData.stages[0].id, true))
        {
            TryPopLevelBeginUI(levelData.mapId,null,null,callBack);
            return;
        }
        levelData = Singleton<MainDataManager>.Instance.GetWorldNewestLevel(worldData.WorldId, true);
        if (levelData == null)
        {
            return;
        }
        var rounds = Singleton<MainDataManager>.Instance.GetRounds(levelData.stages[0].id);
        if (rounds == null)
        {
            return;
        }
        // The map is taken once from the starting rounds and reused for FindKeyLevel while the
        // loop moves to earlier rounds.
        var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(rounds.mapId);
        while (true)
        {
            var keyLevelData = mapData.FindKeyLevel(rounds);
            if (keyLevelData != null)
            {
                TryPopLevelBeginUI(keyLevelData.mapId, null, null,callBack);
                return;
            }

            var newLevelData = GetUnpassedLevelData(rounds);
            if (newLevelData != null)
            {
                TryPopLevelBeginUI(newLevelData.mapId, null, null,callBack);
                return;
            }
            // Ends when GetPrevRounds returns null, i.e. after the earliest rounds has been
            // checked.
            var prevRounds = Singleton<MainDataManager>.Instance.GetPrevRounds(rounds.id);
            if (prevRounds != null)
            {
                rounds = prevRounds;
                continue;
            }
            else
            {
                break;
            }
        }
        var acBonusLevel = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.BonusLevel);
        if (acBonusLevel != null && acBonusLevel.IsOpen())
        {
            var bonusLevelAc = acBonusLevel as ActivityBonusLevel;
            if (bonusLevelAc != null && bonusLevelAc.IsAlreadyOpen())
            {
                bonusLevelAc.OpenNextLevel(null);
            }
        }
    }

    /// <summary>
    /// Returns null when the current map id is -1 or 0.
    /// </summary>
    public static WorldLevelData GetNextLevel()
    {
        int mapId = GetCurrentMapId();
        if (mapId > 0)
        {
            return FindLevel(Singleton<MainDataManager>.Instance.GetMapDataById(mapId));
        }
        return null;
    }

    /// <summary>
    /// Makes three passes in priority order: the first unpassed stage-1 level, then a key level,
    /// then any level that mapData.FindLevel reports. Each pass walks the rounds in list order and
    /// stops at the first locked rounds, so later rounds are never examined.
    /// </summary>
    public static WorldLevelData FindLevel(WorldMapData mapData)
    {
        if (mapData == null) { return null; }

        WorldLevelData levelData = null;
        var roundsList = mapData.GetRoundsList();
        for (int i = 0; i < roundsList.Count; i++)
        {
            var rounds = roundsList[i];
            //此大关都没有开启
            if (Singleton<MainDataManager>.Instance.GetRoundsState(rounds) == MainDataManager.RoundsState.Locked) { break; }

            levelData = mapData.FindUnpassedStage1Level(rounds);
            if (levelData != null) { break; }
        }

        if (levelData == null)
        {
            for (int i = 0; i < roundsList.Count; i++)
            {
                var rounds = roundsList[i];
                //此大关都没有开启
                if (Singleton<MainDataManager>.Instance.GetRoundsState(rounds) == MainDataManager.RoundsState.Locked) { break; }

                levelData = mapData.FindKeyLevel(rounds);
                if (levelData != null) { break; }
            }

            if (levelData == null)
            {
                for (int i = 0; i < roundsList.Count; i++)
                {
                    var rounds = roundsList[i];
                    //此大关都没有开启
                    if (Singleton<MainDataManager>.Instance.GetRoundsState(rounds) == MainDataManager.RoundsState.Locked) { break; }

                    levelData = mapData.FindLevel(rounds);
                    if (levelData != null) { break; }
                }
            }
        }

        return levelData;
    }

    /// <summary>
    /// 获取大关中未通过的关卡
    /// </summary>
    /// <param name="round"></param>
    /// <returns></returns>
    static WorldLevelData GetUnpassedLevelData(TableRounds round)
    {
        int roundLevelIdMin = round.levelRegion.min;
        int roundLevelIdMax = round.levelRegion.max;
        var roundLevelMin = Singleton<MainDataManager>.Instance.GetLevelDataById(roundLevelIdMin);
        var roundLevelMax = Singleton<MainDataManager>.Instance.GetLevelDataById(roundLevelIdMax);
        WorldLevelData levelData = roundLevelMax;
        // Stops when a level id has no data, the walk leaves the map of the region's max level, or
        // it drops below the region's minimum logical level.
        while (levelData != null && levelData.mapId == roundLevelMax.mapId && levelData.logicId >= roundLevelMin.logicId)
        {
            var mapProxy = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy;
            var mapLevel = mapProxy.GetStorageMap(round.mapId);
            for (int i = 0; i < levelData.stages.Count; i++)
            {
                var level = levelData.stages[i];
                var levelKey = level.id.ToString();
                // A stage counts as unpassed when its id key is absent from the saved map or its p
                // value is 0 or less.
                if (!mapLevel.levs.ContainsKey(levelKey) || mapLevel.levs[levelKey].p <= 0)
                {
                    return levelData;
                }
            }
            // Jumps to stage 1 of the previous logical level, e.g. logic 305 gives 3041.
            var newLevelIdMax = (levelData.logicId - 1) * 10 + 1;
            levelData = Singleton<MainDataManager>.Instance.GetLevelDataById(newLevelIdMax);
        }
        return null;
    }

    /// <summary>
    /// Returns "0", the exact count up to 99, or "99+" above that; negative counts give an empty
    /// string.
    /// </summary>
    public static string ShortCount(int count)
    {
        var str = "";
        if (count == 0)
        {
            str = "0";
        }
        else if (count <= 99 && count > 0)
        {
            str = count.ToString();
        }
        else if (count > 99)
        {
            str = "99+";
        }

        return str;
    }

    /// <summary>
    /// Extension method with inclusive bounds: a level equal to min or max is inside the rounds.
    /// </summary>
    public static bool Contains(this TableRounds rounds, int levelId)
    {
        return rounds.levelRegion.min <= levelId && rounds.levelRegion.max >= levelId;
    }

    /// <summary>
    /// Truncates to whole minutes, then switches to whole hours above 120 minutes. E.g. 7,200 s
    /// gives "120m", while 7,500 s gives 125 minutes and shows "2h".
    /// </summary>
    public static string GetDurationDisplayText(int seconds)
    {
        var min = seconds / 60;
        if (min > 120)
        {
            var hour = min / 60;
            return $"{hour}h";
        }
        else
        {
            return $"{min}m";
        }
    }

    /// <summary>
    /// Pairs with SetDayMarkByLocalTime: compares the time stored under key with the current stable
    /// local time via Utils.IsSameDay.
    /// </summary>
    public static bool IsSameDayByLocalTime(string key)
    {
        return Utils.IsSameDay(LocalStorage.GetGlobalInt(key), NewTimeUtils.GetLocalStableTime());
    }

    public static void SetDayMarkByLocalTime(string key)
    {
        LocalStorage.SetGlobalInt(key, NewTimeUtils.GetLocalStableTime());
    }

    /// <summary>
    /// True if any slot used by a also appears in b; a null avatar or null slot list yields false.
    /// </summary>
    public static bool UseSameSlot(TableAvatar a, TableAvatar b)
    {
        if (a == null || b == null || a.slotSprites == null || b.slotSprites == null)
        {
            return false;
        }

        for (int i = 0; i < a.slotSprites.Count; i++)
        {
            var slot = a.slotSprites[i].slot;

            if (b.slotSprites.FindIndex(item => (item.slot == slot)) >= 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks up the avatar row flagged as default for the given avatar type.
    /// </summary>
    public static TableAvatar GetDefaultAvatar(AvatarType avatarType)
    {
        var type = (int)avatarType;
        return
            TableManager.GetAvatar(item => (item.isDefault == (int)AvatarDefaultType.DEFAULT && item.avatarType == type));
    }

    /// <summary>
    /// Returns a popup action the caller must invoke to show the coupon refund; it is null when
    /// there is nothing to show.
    /// </summary>
    public static Action AddNewClothes(TableAvatar table, bool isForever = false, Sprite icon = null)
    {
        Action callBack = null;

        if (table == null) { return callBack; }

        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        var valid = storage.GetValidityDays(table.id);

        // When GetValidityDays reports -1 (the value SetOwned receives for forever items below),
        // the item is not stored again and its coupon value is credited instead.
        if (valid == -1)
        {
            var priceType = isForever ? table.foreverPriceType : table.priceType;
            var coupon = 0;
            if (priceType == (int)AvatarPriceType.CASH)
            {
                var price = isForever ? table.foreverPrice : table.price;
                // Cash prices convert at the global coupon rate and round up, e.g. price 5 at rate
                // 0.3 gives 1.5, credited as 2.
                coupon = Mathf.CeilToInt(price * Singleton<Globals>.Instance.V.couponRate);
            }
            else if (priceType == (int)AvatarPriceType.COUPON)
            {
                coupon = isForever ? table.foreverPrice : table.price;
            }

            if (coupon > 0)
            {
                // The coupons are credited immediately; only the notice is deferred into the
                // returned action.
                Singleton<CurrencyManager>.Instance.AddCoupon(coupon, "buy_cloth_return", false);

                var couponTable = TableManager.GetPropsByID(PropsID.Coupon);
                if (couponTable != null)
                {
                    callBack = () =>
                    {
                        ResourceManager.LoadCommonAtlas((atlas) =>
                        {
                            var couponSprite = atlas.GetSprite(couponTable.icon);
                            var desc = string.Format(JALDATIX.Localization.L(EnumTextKey.UI_dress_tips_equal), JALDATIX.Localization.L(table.name));
                            Singleton<UIManager>.Instance.ShowMsgBoxWithTexture(couponSprite, coupon, desc, JALDATIX.Localization.L(EnumTextKey.common_ok));
                        });
                    };
                }
            }
        }
        else
        {
            // Forever purchases store -1; otherwise the table's validity is used.
            storage.SetOwned(table.id, isForever ? -1 : table.validity);
        }

        return callBack;
    }

    /// <summary>
    /// Extracts the currency prefix and number from a formatted price string and scales the number
    /// by factor, e.g. "$4.99" with factor 2 gives "$9.98". If the string does not match, the
    /// passed price is used with an empty symbol. The result is fixed-point with the culture's
    /// default number of decimals.
    /// </summary>
    public static string GetOriginLocalPrice(string priceStr, float price, float factor)
    {
        var symbol = "";
        var regex = new Regex("(\\D+)(\\d+.\\d+)");
        if (regex.IsMatch(priceStr))
        {
            var ret = regex.Match(priceStr);
            symbol = ret.Groups[1].Value;
            price = float.Parse(ret.Groups[2].Value);
        }

        return string.Format("{0}{1:F}", symbol, price * factor);
    }
    /// <summary>
    /// 道具数量显示样式，
    /// </summary>
    /// <param name="propsId"></param>
    /// <param name="count"></param>
    /// <returns>显示时长则返回剩余时间字符串，否则返回原值</returns>
    public static string GetPropsCountShowStyle(int propsId, int count)
    {
        var nums = "";
        // These ids hold a duration in seconds in count.
        if (propsId == PropsID.InfiniteEnergy || propsId == PropsID.EnergyBuff1 || propsId == PropsID.UnlimitedSuperCooker || propsId == PropsID.UnlimitedInstanceCook || propsId == PropsID.UnlimitedFastFeet)
        {
            nums = GetDurationDisplayText(count);
        }
        else if (propsId == PropsID.EnergyBuff1_TS)
        {
            // For this id, count is an end timestamp in seconds. The remaining time is count minus
            // server time, floored at 0, and stays 0 while the server time is unknown. E.g. count
            // 10,000 at time 2,800 gives "120m".
            int spins = 0;
            var curT = GameUtils.GetServerTimeInSecond();
            if (curT > 0)
            {
                spins = (int)(count - curT);
                if (spins < 0)
                {
                    spins = 0;
                }
            }

            nums = GetDurationDisplayText(spins);
        }
        else if (propsId == PropsID.Clothes || propsId == PropsID.ClothesForever)
        {
            // Clothes always display as a single item, whatever count holds.
            nums = "x1";
        }
        else
        {
            nums = string.Format("x{0}", count);
        }
        return nums;
    }

    /// <summary>
    /// Returns the map of the rounds containing stage 1 of the newest unlocked level, or -1 when
    /// any lookup along the way fails.
    /// </summary>
    public static int GetCurrentMapId()
    {
        var worldData = Singleton<MainDataManager>.Instance.GetUnlockedNewestWorld();
        if (worldData != null)
        {
            var levelData = Singleton<MainDataManager>.Instance.GetWorldNewestLevel(worldData.WorldId, false);
            if (levelData != null)
            {
                var rounds = Singleton<MainDataManager>.Instance.GetRounds(levelData.stages[0].id);
                if (rounds != null)
                {
                    return rounds.mapId;
                }
            }
        }
        return -1;
    }

    public static void PopWindowWhenGemNotEnough(Action callback = null)
    {
        // An open starter pack takes precedence; otherwise the store opens on its diamond tab.
        var sPack = Singleton<FestivalManager>.Instance.GetPackByType(EnumOfferType.StarterPack);
        if (sPack != null && sPack.IsOpen())
        {
            sPack.OpenWindow(callback);
        }
        else
        {
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, StoreTableType.Diamond, callback);
        }
    }

    /// <summary>
    /// Expands a reward row into props. Clothes entries are never merged and use the fixed min
    /// value. Other entries are merged by id, so two entries for prop 5 rolling 3 and 4 give one
    /// prop of 7.
    /// </summary>
    public static List<Props> GetRewardList(int rewardId)
    {
        var propsList = new List<Props>();
        var r = TableManager.GetRewardByID(rewardId);
        if (r != null)
        {
            var rewards = r.rewards;
            for (int i = 0; rewards != null && i < rewards.Count; i++)
            {
                if (rewards[i].id == PropsID.Clothes || rewards[i].id == PropsID.ClothesForever)
                {
                    var p = new Props()
                    {
                        id = rewards[i].id,
                        amount = rewards[i].min
                    };
                    propsList.Add(p);
                    continue;
                }

                {
                    var p = propsList.Find(item => (item.id == rewards[i].id));
                    if (p != null)
                    {
                        p.amount += rewards[i].RandomValue;
                    }
                    else
                    {
                        p = new Props()
                        {
                            id = rewards[i].id,
                            amount = rewards[i].RandomValue
                        };
                        propsList.Add(p);
                    }
                }
            }
        }
        return propsList;
    }

    // The player's newest level, read from the saved maps.
    public static int CurrentLevel
    {
        get { return GetNewestLevel(SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy); }
    }

    /// <summary>
    /// Picks the saved map with the highest mapId that has any level records, then returns its
    /// largest numeric level key. E.g. keys "3011" and "3053" give 3053.
    /// </summary>
    public static int GetNewestLevel(StorageMapProxy mapProxy)
    {
        StorageMap newestMap = null;
        foreach (var map in mapProxy.maps)
        {
            if (map.levs.Count > 0)
            {
                if (newestMap == null || map.mapId > newestMap.mapId)
                {
                    newestMap = map;
                }
            }
        }

        var level = 0;
        if (newestMap != null)
        {
            foreach (var pair in newestMap.levs)
            {
                var levelStr = pair.Key;
                var levelNum = -1;
                // TryParse sets levelNum to 0 on failure, so a non-numeric key never raises the
                // result; with no records at all the method returns 0.
                int.TryParse(levelStr, out levelNum);
                if (levelNum > level)
                {
                    level = levelNum;
                }
            }
        }

        return level;
    }
}
