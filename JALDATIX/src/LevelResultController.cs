/*
 * Applies a finished level's result to saved progress and counters. On a normal win it fills in
 * diamonds, medals, key, next level id and first-clear state; on a bonus win it marks the bonus
 * level passed. Both wins call AddEnergy with the level's CostEnergy and reset the fail count. On
 * a loss it counts the failure and may store the first losing score. Every path then stores the
 * result, raises the last level reached, may send the log record and may grant unlimited energy.
 */
using UnityEngine;

/// <summary>
/// 关卡结算成败以及开始后的数据逻辑
/// </summary>
public class LevelResultController : UIPopWindow
{
    public virtual void Calculate(LevelResult levelResult, bool sendRecord = true)
    {
        if (levelResult.IsSuccess)
        {
            if (!Singleton<BackgroundDataManager>.Instance.IsBonusLevel)
            {
                //计算过关需要统计的整体结算信息
                TableLevel leveldata = Singleton<MainDataManager>.Instance.GetMapDataById(levelResult.MapId)
                    .GetTableLevelByStageId(levelResult.LevelId);
                //记录钻石信息
                levelResult.Diamond = leveldata.bonusDiamond;
                //记录勋章信息
                MedalManager medalManager = Singleton<MedalManager>.Instance;
                // The medal reward is capped by the room under the limit and floored at 0: a limit
                // of 100 with 95 owned leaves 5, so a reward of 8 becomes 5; with 102 owned the
                // room is -2 and the reward becomes 0.
                int freeMedal = Singleton<Globals>.Instance.V.ownMedalLimit - medalManager.GetMedal();
                int reward = leveldata.reward2;
                reward = reward > freeMedal ? freeMedal : reward;
                reward = reward < 0 ? 0 : reward;
                levelResult.Medal = reward;

                //计算奖励信息
                levelResult.HasKey = leveldata.HasOpenerKey();

                // A normal win counts as a new level only if it was not passed before; a next level
                // id of 0 means no next level on this map.
                levelResult.NextLevelId = levelResult.LevelId + 1;

                // Keeps LevelId + 1 only when the map's level list holds that id.
                var nextdata = Singleton<MainDataManager>.Instance.GetMapDataById(levelResult.MapId).tableManager
                    .GetLevelList()
                    .Find(data => { return data.id == levelResult.NextLevelId; });
                if (nextdata == null)
                {
                    levelResult.NextLevelId = 0;
                }

                var storageMapData =
                    SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(
                        levelResult.MapId, true);
                var storageMapLevelData = storageMapData.GetOrCreateLevel(levelResult.LevelId);
                // p is set to 1 right after this check, so only the first win reports IsNewLevel
                // and adds the id to CurrentCompleteNewLevel.
                levelResult.IsNewLevel = storageMapLevelData.p != 1;
                storageMapLevelData.p = 1;
                if (levelResult.IsNewLevel)
                {
                    Singleton<BackgroundDataManager>.Instance.CurrentCompleteNewLevel.Add(levelResult.LevelId);
                }
            }
            else
            {
                var storageBonus = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
                var storageBonusLevel = storageBonus.GetOrCreateLevel(levelResult.LevelId);
                storageBonusLevel.p = 1;
            }

            // 赢了的时候消耗体力
            Singleton<EnergyManager>.Instance.AddEnergy(LevelManager.Instance.GetGameBehaviour().CostEnergy, "level_win");
            Singleton<BackgroundDataManager>.Instance.ResetLevelFailCount();
        }
        else
        {
            Singleton<BackgroundDataManager>.Instance.AddLevelFailCount(levelResult.LevelId);
            // The losing score is stored only when CheckGameTargetFalse is false and fls is still
            // below 0, so later losses do not overwrite it.
            if (!levelResult.CheckGameTargetFalse())
            {
                var mapdata =
                    SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(levelResult.MapId, true);
                StorageLevel level = mapdata.GetOrCreateLevel(levelResult.LevelId);
                if (level != null)
                {
                    if (level.fls < 0)
                    {
                        //若存档中的记录败分数小于0则直接记录，只允许记录一次
                        level.fls = levelResult.Score;
                        Debug.LogFormat("QA-LevelBuff: Record level lose score: {0}", level.fls);
                    }
                }
            }
        }

        Singleton<BackgroundDataManager>.Instance.PreLevelResult = levelResult;
        // lastLv never decreases.
        SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.lastLv = Mathf.Max(levelResult.LevelId,
            SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.lastLv);
        // SetLevelResult always runs; the log record is sent only when sendRecord is true.
        LevelManager.Instance.StatisticData.SetLevelResult(true, levelResult);
        if (sendRecord)
        {
            Singleton<LogMan>.Instance.LevelInfoRecord(LevelManager.Instance.StatisticData);
        }


        Singleton<BackgroundDataManager>.Instance.IsLevelSuccessBack = levelResult.IsSuccess;
        SetInfiniteEnergyIfNeed();
    }

    private void SetInfiniteEnergyIfNeed()
    {
        var config = Singleton<Globals>.Instance.V;
        var energyManager = Singleton<EnergyManager>.Instance;
        // Unlimited energy for giveInfiniteEnergySeconds is granted only when energy is not
        // already unlimited, is below energyCost, and IsPassLevel with
        // giveInfiniteEnergyLevelLimit returns false.
        if (!energyManager.IsEnergyUnlimit())
        {
            if (energyManager.GetEnergy() < config.energyCost)
            {
                if (!GameUtils.IsPassLevel(config.giveInfiniteEnergyLevelLimit, true))
                {
                    energyManager.SetEnergyUnlimit(config.giveInfiniteEnergySeconds, "add_special_energy", "");
                }
            }
        }
    }
}
