/*
 * Turns one map's table rows into runtime level data and answers progress queries against stored
 * save data. Init must run before the level queries. It groups the stage rows from a
 * MapTableManager by the logic level parsed from each stage id, keeps the logic ids in first-seen
 * order, and lists each stage that has an opener key. The Find methods walk those logic levels in
 * order inside a rounds' stage-id region and read stored entries keyed by stage id as text. A
 * stage counts as passed only when its entry exists and its p is above zero.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Map数据
/// </summary>
public class WorldMapData
{
    public int MapId { get { return table.id; } }
    public int WorldId { get; set; }

    /// <summary>
    /// 逻辑关卡数据列表 <Key=LogicId, Value=逻辑关卡数据>
    /// </summary>
    Dictionary<int, WorldLevelData> levels = new Dictionary<int, WorldLevelData>();

    /// <summary>
    /// 逻辑关卡列表 <Key=LogicId>
    /// </summary>
    public List<int> levelIds = new List<int>();

    /// <summary>
    /// 关键关卡列表 <Key=LogicId>
    /// 按照服务端Opener Key替换为Locker的顺序排序
    /// </summary>
    public List<LevelInfo> keyLevels = new List<LevelInfo>();

    TableMap table;
    MapTableManager _tableManager;

    //Upgrade表数据
    UpgradeTableData _upgradeTable;

    //Rounds表数据，['mapId']=mapId的RoundsData
    List<TableRounds> _roundsList;

    public WorldMapData(int mapId, int worldId)
    {
        table = TableManager.GetMapByID(mapId);
        this.WorldId = worldId;
    }

    public TableMap Table { get { return table; } }

    //根据Table表,解析运行时所需要的各种数据
    public void Init(MapTableManager tableManager)
    {
        // Init clears the three collections first, so calling it again rebuilds them instead of
        // adding duplicates; the upgrade table is replaced as well.
        _tableManager = tableManager;

        //Upgrade table.
        _upgradeTable = new UpgradeTableData(table.id);
        _upgradeTable.ParseUpgradeTable(tableManager);

        //Logic level-------
        this.levels.Clear();
        this.levelIds.Clear();
        this.keyLevels.Clear();

        var stageList = tableManager.GetLevelList();
        for (int i = 0; i < stageList.Count; i++)
        {
            // Example: if three stage rows all parse to logic level L, the first row creates the
            // WorldLevelData and adds L to levelIds, and all three rows are appended to its stages
            // in list order.
            var info = LevelInfo.Parse(stageList[i].id);
            WorldLevelData levelData = null;
            if (this.levels.ContainsKey(info.Level))
            {
                levelData = this.levels[info.Level];
            }
            else
            {
                levelData = new WorldLevelData(info.Level, this.table.id);
                this.levels.Add(info.Level, levelData);
                this.levelIds.Add(info.Level);  // key ids
            }
            levelData.stages.Add(stageList[i]);
            // keyLevels gets one entry per stage with an opener key, so a logic level can appear
            // in it more than once.
            if (stageList[i].HasOpenerKey())
            {
                this.keyLevels.Add(info);
            }
        }
    }

    /// <summary>
    /// 获取地图升级表
    /// </summary>
    public UpgradeTableData upgradeTable { get { return _upgradeTable; } }

    /// <summary>
    /// 地图配置管理器
    /// </summary>
    public MapTableManager tableManager { get { return this._tableManager; } set { this._tableManager = value; } }

    /// <summary>
    /// 返回指定LogicLevel对应的WorldLevelData
    /// </summary>
    public WorldLevelData GetWorldLevelData(int logicLevelId)
    {
        if (this.levels.ContainsKey(logicLevelId))
        {
            return this.levels[logicLevelId];
        }
        return null;
    }

    /// <summary>
    /// 根据显示Level返回WorldLevel
    /// </summary>
    /// <param name="displayLevel"></param>
    /// <returns></returns>
    public WorldLevelData GetWorldLevelDataByDisplay(string displayLevel)
    {
        // Scans every stage of every logic level in dictionary order and returns the level that
        // owns the first stage whose display text matches exactly.
        var it = this.levels.GetEnumerator();
        while (it.MoveNext())
        {
            var levelData = it.Current.Value;
            var curIt = levelData.stages.GetEnumerator();
            while (curIt.MoveNext())
            {
                var stage = curIt.Current;
                if (stage.display == displayLevel)
                    return levelData;
            }
        }
        return null;
    }

    /// <summary>
    /// 根据stageId返回一个关卡
    /// </summary>
    /// <param name="stageId"></param>
    /// <returns></returns>
    public TableLevel GetTableLevelByStageId(int stageId)
    {
        // The logic level is parsed from the stage id, so only that level's stages are searched.
        LevelInfo info = LevelInfo.Parse(stageId);
        if (this.levels.ContainsKey(info.Level))
        {
            return this.levels[info.Level].GetStage(stageId);
        }
        return null;
    }

    /// <summary>
    /// 根据LogicLevel池子顺序遍历
    /// </summary>
    /// <param name="cb"></param>
    public void Visit(System.Predicate<WorldLevelData> cb)
    {
        // Visits logic levels in levelIds order and stops as soon as cb returns true.
        for (int i = 0; i < this.levelIds.Count; ++i)
        {
            WorldLevelData levelData = GetWorldLevelData(this.levelIds[i]);
            if (cb(levelData))
                break;
        }
    }

    /// <summary>
    /// A level is kept when the region's Contains accepts its first stage id; a null rounds yields
    /// an empty list, never null.
    /// </summary>
    public List<WorldLevelData> GetUnlockedLevels(TableRounds unlockedRounds)
    {
        List<WorldLevelData> ret = new List<WorldLevelData>();
        if (unlockedRounds != null)
        {
            for (int i = 0; i < this.levelIds.Count; ++i)
            {
                if (this.levels.ContainsKey(this.levelIds[i]))
                {
                    var levelData = this.levels[this.levelIds[i]];
                    if (levelData != null && levelData.stages.Count > 0 && unlockedRounds.levelRegion.Contains(levelData.stages[0].id))
                    {
                        ret.Add(levelData);
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// 第一个逻辑关卡
    /// </summary>
    public WorldLevelData FirstLevel
    {
        get
        {
            if (this.levelIds.Count == 0 || this.levels.Count == 0)
                return null;
            return this.levels[this.levelIds[0]];
        }
    }

    /// <summary>
    /// 最后一个LOGIC关卡
    /// </summary>
    /// <value>The last level.</value>
    public WorldLevelData LastLevel
    {
        get
        {
            if (this.levelIds.Count == 0 || this.levels.Count == 0)
                return null;
            return this.levels[this.levelIds[this.levelIds.Count - 1]];
        }
    }

    /// <summary>
    /// An index of zero (the first level) or -1 (an id not in levelIds) both give null.
    /// </summary>
    public WorldLevelData GetPreLevel(int logicLevelId)
    {
        if (this.levelIds.Count == 0 || this.levels.Count == 0)
            return null;
        var index = this.levelIds.IndexOf(logicLevelId);
        if (index <= 0)
            return null;
        return this.levels[this.levelIds[index - 1]];
    }

    /// <summary>
    /// Gives null for an unknown id or for the last level.
    /// </summary>
    public WorldLevelData GetNextLevel(int logicLevelId)
    {
        if (this.levelIds.Count == 0 || this.levels.Count == 0)
            return null;
        var index = this.levelIds.IndexOf(logicLevelId);
        if (index < 0 || index == this.levelIds.Count - 1)
            return null;
        return this.levels[this.levelIds[index + 1]];
    }

    /// <summary>
    /// Scans the logic levels in the rounds' region, looks at stages 0, 1 and 2 of each, and stops
    /// after the first level whose first stage is unpassed. key1 is that level when its first stage
    /// has an opener key. key2 is the first level whose second stage is unpassed and has an opener
    /// key. key3 is a level whose third stage is unpassed and has an opener key; it is replaced
    /// once by a later such level whose second stage is passed.
    /// </summary>
    public WorldLevelData FindKeyLevelEx(TableRounds rounds)
    {
        var mapStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(rounds.mapId, true);

        WorldLevelData key1 = null;
        WorldLevelData key2 = null;
        WorldLevelData key3 = null;
        bool key3Unlocked = false;
        // Set from key2's own level: true when that level's first stage was passed, because an
        // unpassed first stage sets isFirstLevelOnMapUnlocked earlier in the same pass.
        bool key2IsTheNextUnlockKey = false;
        WorldLevelData firstLevelOnMap = null;
        bool isFirstLevelOnMapUnlocked = false;
        for (int i = 0; i < this.levelIds.Count; ++i)
        {
            var levelData = this.GetWorldLevelData(this.levelIds[i]);
            if (levelData == null || levelData.stages == null)
                break;

            // Levels whose first stage id is below the region's min are skipped, and the first
            // level past max ends the scan.
            if (levelData.stages[0].id < rounds.levelRegion.min)
                continue;
            else if (levelData.stages[0].id > rounds.levelRegion.max)
                break;

            var stage = levelData.stages[0];
            var key = stage.id.ToString();

            if (!mapStorage.levs.ContainsKey(key) || mapStorage.levs[key].p <= 0)
            {
                if (stage.HasOpenerKey())
                    key1 = levelData;
                if (firstLevelOnMap == null)
                    firstLevelOnMap = levelData;
                isFirstLevelOnMapUnlocked = true;
            }

            stage = levelData.stages[1];
            key = stage.id.ToString();

            var unlocked = mapStorage.levs.ContainsKey(key) && mapStorage.levs[key].p > 0;

            if (!unlocked && key2 == null && stage.HasOpenerKey())
            {
                key2 = levelData;
                key2IsTheNextUnlockKey = !isFirstLevelOnMapUnlocked;
            }

            stage = levelData.stages[2];
            key = stage.id.ToString();

            if (!mapStorage.levs.ContainsKey(key) || mapStorage.levs[key].p <= 0)
            {
                if (stage.HasOpenerKey())
                {
                    if (key3 == null || (!key3Unlocked && unlocked))
                    {
                        key3 = levelData;
                        key3Unlocked = unlocked;
                    }
                }
            }

            if (isFirstLevelOnMapUnlocked)
                break;
        }

        // Priority is key1, then key2, except that key3 wins when its second stage is passed and
        // key2's first stage is not. After those comes key3, then the first level with an unpassed
        // first stage, which may be null.
        if (key1 != null)
            return key1;
        else if (key2 != null)
        {
            if (key3 != null && !key2IsTheNextUnlockKey && key3Unlocked)
                return key3;
            return key2;
        }
        else if (key3 != null)
            return key3;
        else
            return firstLevelOnMap;
    }

    /// <summary>
    /// 找到第一个未通关的关键关卡
    /// 1.如果第一个关卡没通，优先返回
    /// 2.排除已经通关的关卡
    /// </summary>
    public WorldLevelData FindKeyLevel(TableRounds rounds)
    {
        var mapStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(rounds.mapId, true);
        WorldLevelData ret = null;
        // Returns the first level in the region, in logic order, where stage 0 is unpassed, or
        // where stage 1 or 2 is unpassed and has an opener key; returns null when there is none.
        for (int i = 0; i < this.levelIds.Count; ++i)
        {
            var levelData = this.GetWorldLevelData(this.levelIds[i]);
            if (levelData == null || levelData.stages == null)
                break;

            if (levelData.stages[0].id < rounds.levelRegion.min)
                continue;
            else if (levelData.stages[0].id > rounds.levelRegion.max)
                break;

            var stage = levelData.stages[0];
            var key = stage.id.ToString();
            if (!mapStorage.levs.ContainsKey(key) || mapStorage.levs[key].p <= 0)
            {
                if (ret != null)
                    break;

                ret = levelData;
                break;
            }

            stage = levelData.stages[1];
            key = stage.id.ToString();
            if (!mapStorage.levs.ContainsKey(key) || mapStorage.levs[key].p <= 0)
            {
                if (stage.HasOpenerKey())
                {
                    ret = levelData;
                    break;
                }
            }

            stage = levelData.stages[2];
            key = stage.id.ToString();
            if (!mapStorage.levs.ContainsKey(key) || mapStorage.levs[key].p <= 0)
            {
                if (stage.HasOpenerKey())
                {
                    ret = levelData;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// 通过的逻辑数量
    /// </summary>
    /// <value>The passed level number.</value>
    public int PassedLevelNum
    {
        get
        {
            // Example: a newest logic level of 8 on a map whose first logic level is 5 gives 8 - 5
            // + 1 = 4; no newest level gives 0.
            WorldLevelData newLevel = Singleton<MainDataManager>.Instance.GetNewestLevel(this.table.id, true);
            if (newLevel == null || this.FirstLevel == null)
                return 0;
            return newLevel.logicId - this.FirstLevel.logicId + 1;
        }
    }

    /// <summary>
    /// 返回世界地图页面的Item数据列表，每个UIDragItem表示一小节Rounds
    /// SPEC:该方法主要考量，在世界地图页面ScrollView上Scoll动作时候，可以直到是拖动的什么类型Item.
    /// </summary>
    public List<TableRounds> GetRoundsList()
    {
        // The filtered list is cached once it holds any rounds; if no rounds match this map, the
        // table is filtered again on every call.
        if (_roundsList != null && _roundsList.Count > 0)
        {
            return _roundsList;
        }
        _roundsList = new List<TableRounds>(3);
        var roundsList = TableManager.GetRoundsList();
        for (int i = 0; i < roundsList.Count; ++i)
        {
            if (roundsList[i].mapId == this.MapId)
            {
                _roundsList.Add(roundsList[i]);
            }
        }
        return _roundsList;
    }

    /// <summary>
    /// Find the first level in the rounds that has an unpassed stage.
    /// </summary>
    /// <param name="rounds"></param>
    /// <returns></returns>
    public WorldLevelData FindLevel(TableRounds rounds)
    {
        // Unlike the key searches, storage is read for this map's own id, not for the rounds' map
        // id.
        var mapStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(this.MapId, true);
        foreach (var logicId in levelIds)
        {
            var levelData = GetWorldLevelData(logicId);
            if (levelData == null)
                break;
            if (levelData.stages == null)
                break;
            if (levelData.stages[0].id < rounds.levelRegion.min) continue;
            else if (levelData.stages[0].id > rounds.levelRegion.max) break;
            // Every stage of the level is checked, so a level is returned when any one of its
            // stages is unpassed.
            for (int i = 0; i < levelData.stages.Count; ++i)
            {
                var stage = levelData.stages[i];
                var key = stage.id.ToString();
                if (!mapStorage.levs.ContainsKey(key) || mapStorage.levs[key].p <= 0)
                {
                    return levelData;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Find the first level whose first stage is not passed.
    /// </summary>
    /// <param name="rounds"></param>
    /// <returns></returns>
    public WorldLevelData FindUnpassedStage1Level(TableRounds rounds)
    {
        var mapStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(this.MapId, true);
        foreach (var logicId in levelIds)
        {
            var levelData = GetWorldLevelData(logicId);
            if (levelData == null)
                break;
            if (levelData.stages == null)
                break;
            if (levelData.stages[0].id < rounds.levelRegion.min) continue;
            else if (levelData.stages[0].id > rounds.levelRegion.max) break;
            var stage = levelData.stages[0];
            var key = stage.id.ToString();
            if (!mapStorage.levs.ContainsKey(key) || mapStorage.levs[key].p <= 0)
            {
                return levelData;
            }
        }
        return null;
    }

    public bool IsUnlocked()
    {
        // Asks MainDataManager whether the first logic level is open by key.
        return Singleton<MainDataManager>.Instance.IsLevelOpenByKey(this.FirstLevel);
    }
}
