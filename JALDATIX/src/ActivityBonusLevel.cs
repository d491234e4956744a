/*
 * Runs a bonus-level icon activity from JSON args that set reward ids, star thresholds, levels per
 * map, a validity window and reroll costs. Its state lives in the persisted bonusLevel record:
 * start time s, level list lvs, claimed boxes bs, roll stamp r and reroll count rc. Init calls
 * TryRefreshActivity, which rolls a new round through RefreshActivity at most once per refresh
 * day, and only after every main stage is passed and the last round is over. Players then start
 * unfinished levels with OpenNextLevel and claim boxes as their star total reaches each threshold.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityBonusLevel : IconActivity
{
    /// <summary>
    /// Stays null when args are empty or fail to parse; IsAlreadyOpen, IsAllBonusClaimed and
    /// TryRefreshActivity check for this, while the box, cost, countdown and rule getters expect it
    /// to be set.
    /// </summary>
    private ActivityExtraInfo extraInfo = null;

    public ActivityBonusLevel(TableActivity activityData) : base(EnumActivityType.BonusLevel, activityData)
    {
        if (!string.IsNullOrEmpty(activityData.args))
        {
            try
            {
                extraInfo = JsonUtility.FromJson<ActivityExtraInfo>(activityData.args);
            }
            catch (System.Exception e)
            {
                Debug.LogErrorFormat("Error: ActivityEnergyBuff has invalid args. args = {0}, exception = {1}", activityData.args, e);
                extraInfo = null;
            }
        }
    }

    public override void Init()
    {
        base.Init();
        // Base setup runs first, then a new day's round may be rolled so that IsOpen sees fresh
        // storage.
        TryRefreshActivity();
    }

    public override bool IsOpen()
    {
        // A running round or a round with unclaimed boxes keeps the activity open whatever the
        // level limit. Otherwise it opens only when the limit is passed, the config parsed and all
        // main stages are done. For example, with the round expired, all boxes claimed, LimitLevel
        // 0 and every stage passed, it returns true.
        if (IsAlreadyOpen() || !IsAllBonusClaimed())
        {
            return true;
        }
        else if (LimitLevel > 0 && !GameUtils.IsPassLevel(LimitLevel, true))
        {
            return false;
        }
        else if (extraInfo != null && Singleton<MainDataManager>.Instance.IsAllLevelStagePassed())
        {
            return true;
        }
        return false;
    }

    public override bool CanAutoPop(int showCount)
    {
        // Pops only right after a bonus level that was won; showCount is not used.
        if (Singleton<BackgroundDataManager>.Instance.IsBonusLevel)
        {
            var result = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
            if (result != null && result.IsSuccess)
            {
                return true;
            }
        }

        return false;
    }

    public override void AutoPop(System.Action callBack)
    {
        if (Icon != null)
        {
            // The icon's reward fly plays before the next step in the chain runs; without an icon
            // the chain goes on at once, so later pops are never blocked.
            Icon.FlyReward(1, () =>
            {
                base.AutoPop(callBack);
            });
        }
        else
        {
            base.AutoPop(callBack);
        }
    }

    public override void PopByClick(System.Action callback = null)
    {
        Singleton<UIManager>.Instance.OpenPopWindow("bonus_level/Prefabs/bonus_level", null, this, callback, false);

        // The log tags the opening as "auto" when a callback came in and "click" when it did not.
        Singleton<LogMan>.Instance.EventRecord("level", "bonuslevel", "eventPop", callback != null ? "auto" : "click");
    }

    public void OpenNextLevel(System.Action callback = null)
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        // Levels are checked in their stored order, and the first one whose p is not 1 gets the
        // start window; if none is left, only the callback runs.
        for (int i = 0; i < storage.lvs.Count; ++i)
        {
            if (storage.lvs[i].p != 1)
            {
                var levelId = storage.lvs[i].id;
                var mapId = GameUtils.GetMapIdByLevelId(levelId);
                var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
                var timeline = mapData.tableManager.GetTimelineByID(levelId);
                var data = new LevelBeginController.LevelBeginControllerData
                {
                    map = mapData.Table,
                    timeLine = timeline,
                };
                Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/start_bonus_level", null, data, callback, false);
                return;
            }
        }

        callback?.Invoke();
    }

    public bool IsBonusBoxClaimed(int idx)
    {
        // A box counts as claimed when its reward id is in bs; an index outside rewards reports
        // not claimed.
        if (idx < 0 || idx >= extraInfo.rewards.Count)
        {
            return false;
        }
        var rewardId = extraInfo.rewards[idx];
        return SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel.bs.Contains(rewardId);
    }

    public bool CanClaimBonusBox(int idx)
    {
        // The index has to fit both rewards and bonusRule. With the default rule {3, 8, 15}, box 1
        // needs at least 8 stars.
        if (idx < 0 || idx >= extraInfo.rewards.Count || idx >= extraInfo.bonusRule.Count)
        {
            return false;
        }
        return StorageExtension.GetStars(SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel) >= extraInfo.bonusRule[idx];
    }

    public void ClaimBonusBox(int idx, System.Action callback)
    {
        // A box that is already taken or not yet earned grants nothing, but the callback still
        // runs so the caller's flow goes on.
        if (IsBonusBoxClaimed(idx) || !CanClaimBonusBox(idx))
        {
            callback?.Invoke();
            return;
        }

        var rewardId = extraInfo.rewards[idx];
        var data = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        // The reward id is stored as claimed before the reward pack is shown.
        data.bs.Add(rewardId);
        data.bs = data.bs;

        var desc = JALDATIX.Localization.L("ui_common_reward_desc");
        GameUtils.ShowRewardPack(rewardId, "bonus_level_reward", desc, callback);
        return;
    }

    public int GetCost()
    {
        var data = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        // rc is clamped to the range 0 to costs.Count-1. With the default costs {50, 100, 150}, an
        // rc of 0 costs 50 and an rc of 5 costs 150.
        var index = Mathf.Min(Mathf.Max(0, data.rc), extraInfo.costs.Count - 1);
        return extraInfo.costs[index];
    }

    public int GetEndCountdown()
    {
        StorageBonusLevel storage = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        // Seconds left in the round are s plus validityHours hours minus Now, with a floor of 0
        // once the round has expired.
        return (int)Mathf.Max(0, (float)(storage.s + extraInfo.validityHours * NewTimeUtils.SECOND_PER_HOUR - Now));
    }

    public int GetRefreshCountdown()
    {
        int now = NewTimeUtils.UtcDateTimeToTimeStamp(NewTimeUtils.GetRefreshDataTime());
        // When the last roll was not on the current refresh day, a reroll is due, so the wait is
        // 0; otherwise the result is the time until the next refresh.
        if (!Utils.IsSameDay(SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel.r, now))
        {
            return 0;
        }
        return (int)(NewTimeUtils.GetNextRefreshUTCTime() - NewTimeUtils.GetServerUTCDateTime()).TotalSeconds;
    }

    public List<int> GetBonusRule()
    {
        return extraInfo.bonusRule;
    }

    public void RefreshByDiamond()
    {
        RefreshActivity();
        // The reroll comes before the count goes up, so the next GetCost prices the following
        // reroll one step higher. RefreshActivity itself never resets rc.
        SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel.rc++;
    }

    public void TryRefreshActivity()
    {
        if (extraInfo == null)
        {
            return;
        }
        if (!Singleton<MainDataManager>.Instance.IsAllLevelStagePassed())
        {
            return;
        }
        // A round that is still running, or that has unclaimed boxes, is never replaced here.
        if (IsAlreadyOpen() || !IsAllBonusClaimed())
        {
            return;
        }
        var now = NewTimeUtils.UtcDateTimeToTimeStamp(NewTimeUtils.GetRefreshDataTime());
        var data = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        // At most one automatic roll per refresh day, measured against the stamp RefreshActivity
        // writes to r.
        if (Utils.IsSameDay(now, data.r))
        {
            return;
        }
        var stars = StorageExtension.GetStars(data);
        // A round that ends with fewer stars than levels logs its end together with its star
        // count.
        if (stars < data.lvs.Count)
        {
            Singleton<LogMan>.Instance.EventRecord("level", "bonuslevel", "eventEnd", "", stars.ToString());
        }
        RefreshActivity();
        // Only the daily roll resets rc, so the first paid reroll of a day costs costs[0].
        data.rc = 0;
    }

    protected void RefreshActivity()
    {
        var now = NewTimeUtils.UtcDateTimeToTimeStamp(NewTimeUtils.GetRefreshDataTime());
        var data = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        // Starts a new round: the window begins now, old levels and claimed boxes are dropped, and
        // r marks the refresh day.
        data.s = Now;
        data.lvs = new List<StorageBonusLevelData>();
        data.bs = new List<int>();
        data.r = now;

        var levels = new List<int>();
        var mapIds = new List<int>();

        var mapList = TableManager.GetMapList();
        for (int i = 0; i < mapList.Count; ++i)
        {
            // The map with id 1 is left out of the pool.
            if (mapList[i].id != 1)
            {
                mapIds.Add(mapList[i].id);
            }
        }

        for (int i = 0; i < extraInfo.levelRule.Count; ++i)
        {
            var rule = extraInfo.levelRule[i];

            // Each levelRule entry takes a different random map, drawn without replacement, so the
            // pool needs at least as many maps as entries.
            var index = Random.Range(0, mapIds.Count);
            var mapId = mapIds[index];
            mapIds.RemoveAt(index);

            var candidate = new List<int>();
            var map = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
            for (int j = 0; j < map.levelIds.Count; ++j)
            {
                // 这一关以及以后的关卡都是候选关卡
                if (j + 1 >= extraInfo.startLevel)
                {
                    // Only levels at 1-based position startLevel or later add their stages. With
                    // the default 21, that is index 20 onward.
                    var level = map.GetWorldLevelData(map.levelIds[j]);
                    for (int k = 0; k < level.stages.Count; ++k)
                    {
                        candidate.Add(level.stages[k].id);
                    }
                }
            }

            var selectLevels = new List<int>();
            // Picks rule different stages at random, which needs at least that many candidates;
            // for example, a rule of 5 takes 5 of them.
            for (int j = 0; j < rule; ++j)
            {
                index = Random.Range(0, candidate.Count);
                selectLevels.Add(candidate[index]);
                candidate.RemoveAt(index);
            }
            // Stages are sorted within each map while the maps keep their draw order, and
            // OpenNextLevel follows this same order.
            selectLevels.Sort();
            levels.AddRange(selectLevels);
        }

        for (int i = 0; i < levels.Count; ++i)
        {
            data.lvs.Add(new StorageBonusLevelData(
                firstCreate: true
            )
            {
                id = levels[i],
            });
        }
    }

    public bool IsAlreadyOpen()
    {
        if (extraInfo == null)
        {
            return false;
        }

        var data = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        if (data == null || data.lvs == null || data.lvs.Count == 0)
        {
            return false;
        }

        // A round is running while Now is in the range from s up to s plus the validity window
        // (end not included) and the stars are still fewer than the levels.
        return data.s <= Now && data.s + extraInfo.validityHours * NewTimeUtils.SECOND_PER_HOUR > Now && StorageExtension.GetStars(data) < data.lvs.Count;
    }

    public bool IsAllBonusClaimed()
    {
        if (extraInfo == null)
        {
            return true;
        }

        var data = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
        if (data == null || data.bs == null)
        {
            return true;
        }

        // Outside the round's window every box counts as claimed, so unclaimed boxes keep the
        // activity open only while the window lasts. Inside it, all are claimed once bs holds as
        // many ids as rewards.
        return data.s > Now || data.s + extraInfo.validityHours * NewTimeUtils.SECOND_PER_HOUR <= Now || data.bs.Count == extraInfo.rewards.Count;
    }

    /// <summary>
    /// JsonUtility fills these fields by name, and any field missing from args keeps the default
    /// shown.
    /// </summary>
    [System.Serializable]
    private class ActivityExtraInfo
    {
        public List<int> rewards = new List<int>();
        public int validityHours = 72;
        public int startLevel = 21;
        public List<int> bonusRule = new List<int>() { 3, 8, 15 };
        public List<int> levelRule = new List<int>() { 5, 5, 5 };
        public List<int> costs = new List<int>() { 50, 100, 150 };
    }
}
