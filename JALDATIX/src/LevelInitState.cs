/*
 * Records a level start and then builds the game. The constructor saves the last entered level and
 * map ids, raises the max level id and logs the entry. It also stamps the start time, increments
 * the stored entry count, checks props and guide, and sends start step events for some levels.
 * OnEnter creates the GameBehaviour and, if one is returned, shows the begin UI and refreshes the
 * cook prop state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class LevelInitState : LevelState
{
    public LevelInitState(LevelManager levelMan) : base(levelMan)
    {
        Singleton<BackgroundDataManager>.Instance.LastEnterLevelId = LevelManager.m_LevelId;
        Singleton<BackgroundDataManager>.Instance.LastEnterMapId = LevelManager.m_MapId;
        // The max only grows, so replaying an earlier level leaves it unchanged.
        Singleton<BackgroundDataManager>.Instance.MaxLevelId = Mathf.Max(Singleton<BackgroundDataManager>.Instance.MaxLevelId, LevelManager.m_LevelId);
        Singleton<LogMan>.Instance.EnterLevelRecord(LevelManager.m_MapId, LevelManager.m_LevelId);
        levelMan.StatisticData.levelStartTime = Utils.TotalMilliseconds();
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        var map = storage.mapProxy.GetStorageMap(LevelManager.m_MapId, true);
        var lvl = map.GetLevel(LevelManager.m_LevelId);
        // On first entry the record is created here, so the count below becomes 1.
        if (lvl == null)
        {
            lvl = new StorageLevel();
            map.AddLevel(LevelManager.m_LevelId, lvl);
        }

        lvl.t += 1;
        map.IsDirty = true;
        levelMan.StatisticData.enter_times = lvl.t;

        // 统计玩家升级的厨具
        levelMan.CheckPropsUse();
        levelMan.CheckGuide();

        #region 开始关卡Fb打点
        //获取开启的关卡，最多开启当前关卡之前的连续三个，之后是否有开启关卡
        int levelNum = GameUtils.GetLogicLevelId(LevelManager.m_LevelId);
        List<int> UnlockLevel = new List<int>() { };
        // For levelNum 103 the candidates are 1031, 1032 and 1033. Each must exist in the table
        // and be at most 2203, and the loop stops after the first one with an opener key.
        for (int i = 0; i < 3; i++)
        {
            int nextLevelId = levelNum * 10 + (i+1);
            TableLevel nextLevelData = LevelManager.Instance.CurrentWorlMap.tableManager.GetLevelByID(nextLevelId);
            if (nextLevelData != null&& nextLevelId<=2203)
            {
                UnlockLevel.Add(nextLevelId);
                if (nextLevelData.HasOpenerKey())
                    break;
            }
        }

        if (UnlockLevel.Contains(LevelManager.m_LevelId))
        {
            // For example, 1031 is at most 1061 and ends in 1, so level is 103 - 100 = 3 and the
            // event is Level_Start_Lv3; 2101 uses 20 instead.
            if ((LevelManager.m_LevelId <= 1061 && LevelManager.m_LevelId % 10 == 1)||LevelManager.m_LevelId==1101|| LevelManager.m_LevelId == 2101)
            {
                int level = LevelManager.m_LevelId / 10 - 100;
                if (LevelManager.m_LevelId == 2101)
                    level = 20;
                FBUserStep.FBSetp("Level_Start_Lv" + level.ToString());
                Debug.LogError("Level_Start_Lv" + level.ToString());
            }

            FBUserStep.FBSetp("Level_Start_" + LevelManager.m_LevelId.ToString());
            Debug.LogError("Level_Start_" + LevelManager.m_LevelId.ToString());

        }
        #endregion
    }

    public override void OnEnter()
    {
        var gameBehaviour = levelMan.CreateGameBehaviour();
        if (gameBehaviour != null)
        {
            gameBehaviour.OnGameShowBeginUI();
            levelMan.RefreshCookPropState();
        }
    }
}
