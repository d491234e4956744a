/*
 * Builds an in-memory set of world, map and level data from the table data and answers lookup and
 * progress questions over it. Init clears the world dictionary and creates one WorldData per world
 * row. It then requests map table data one map at a time, passing each result to the map that owns
 * that id, and calls onLoaded after the last one. Lookups that need world order walk
 * TableManager's world list, while id searches iterate the dictionary. Progress checks read saved
 * maps from StorageManager: a level entry with p above zero counts as passed, and a map's saved
 * stage is compared with rounds ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainDataManager : Singleton<MainDataManager>
{
    /// <summary>
    /// Holds a true result of IsAllLevelStagePassed so later calls skip the full scan. Once true it
    /// stays true, because the early return prevents any rescan and Reset does not clear it.
    /// </summary>
    protected bool _isAllLevelStagePassed = false;

    #region ---init---
    /// <summary>
    /// Fills the dictionary synchronously, then starts the chained map loads. onLoaded runs after
    /// the last map's data arrives, or right away when the map list is empty.
    /// </summary>
    public void Init(System.Action onLoaded = null)
    {
        Reset();
        List<TableWorld> worldList = TableManager.GetWorldList();
        for (int i = 0; i < worldList.Count; i++)
        {
            WorldData worldData = new WorldData(worldList[i]);
            // Dictionary.Add throws if two world rows produce the same WorldId.
            worldDatas.Add(worldData.WorldId, worldData);
        }

        // Loading takes entries out of this list until it is empty, so it works on a copy rather
        // than the list TableManager returns.
        List<TableMap> mapList = new List<TableMap>(TableManager.GetMapList());
        LoadAsync(mapList, onLoaded);
    }

    /// <summary>
    /// Handles one map per step: it takes an entry, requests its table data and recurses from
    /// inside the callback, so each request starts only after the previous one returns. Map data
    /// whose id no world holds is dropped, and loading goes on. If a callback never arrives,
    /// onLoaded is never called.
    /// </summary>
    private void LoadAsync(List<TableMap> mapList, System.Action onLoaded)
    {
        if (mapList == null || mapList.Count == 0)
        {
            if (onLoaded != null)
                onLoaded();
            return;
        }
        TableMap item = mapList.Pop();
        int mapId = item.id;
        ResourceManager.LoadMapTableData(mapId, (MapTableManager mapTableMan) =>
        {
            foreach (var world in worldDatas)
            {
                var mapData = world.Value.GetMapData(mapId);
                if (mapData != null)
                {
                    mapData.Init(mapTableMan);
                    // Stops at the first world holding this map id, so a map id shared by two
                    // worlds initializes only one of them.
                    break;
                }
            }
            LoadAsync(mapList, onLoaded);
        });
    }

    private void Reset()
    {
        worldDatas.Clear();
    }
    #endregion

    #region ---get data---
    public WorldData GetWorldData(int worldId)
    {
        // Unknown ids give null, not an exception.
        return worldDatas.ContainsKey(worldId) ? worldDatas[worldId] : null;
    }

    /// <summary>
    /// Searches the dictionary, not table order. It returns the first world whose GetMapData finds
    /// the id, or null.
    /// </summary>
    public WorldData GetWorldDataByMapId(int mapId)
    {
        foreach (var item in worldDatas)
        {
            if (item.Value.GetMapData(mapId) != null)
            {
                return item.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches worlds in table order for the level whose stage list contains stageId. Each nested
    /// callback returns whether a match has been found. The outer Visit stops at the first world
    /// whose callback returns true, and a null world also returns true.
    /// </summary>
    public WorldLevelData GetLevelDataById(int stageId)
    {
        WorldLevelData LevelData = null;
        //遍历查找
        Visit((WorldData worldData) => {
            if (worldData == null)
                return true;

            worldData.Visit((WorldMapData mapData) => {
                if (mapData == null)
                    return true;

                mapData.Visit((WorldLevelData levelData) => {
                    if (levelData == null)
                        return true;

                    // The first matching stage is enough; break only leaves the stage loop, and
                    // the return value then ends the enclosing walks.
                    for (int i = levelData.stages.Count - 1; i >= 0; i--)
                    {
                        TableLevel table = levelData.stages[i];
                        if (table.id == stageId)
                        {
                            LevelData = levelData;
                            break;
                        }
                    }
                    return LevelData != null;
                });
                return LevelData != null;
            });
            return LevelData != null;
        });

        return LevelData;
    }

    public WorldMapData GetMapDataById(int mapId)
    {
        foreach (var item in worldDatas)
        {
            var mapData = item.Value.GetMapData(mapId);
            if (mapData != null)
            {
                return mapData;
            }
        }
        return null;
    }

    public WorldData GetBackWorld(int worldId)
    {
        List<TableWorld> list = TableManager.GetWorldList();
        WorldData backData = null;
        // FindIndex gives -1 for an unknown id, which the range check below rejects.
        int index = list.FindIndex((TableWorld data) => { return data.id == worldId; });

        // index > 0 rules out both the first world and a missing id. Example: with world ids
        // [1,2,3], worldId 2 gives index 1 and returns world 1's data.
        if (index > 0 && index <= list.Count - 1)
        {
            var item = list[index - 1];
            if (item != null)
                backData = worldDatas.ContainsKey(item.id) ? worldDatas[item.id] : null;
        }
        return backData;
    }

    public WorldData GetNextWorld(int worldId)
    {
        List<TableWorld> list = TableManager.GetWorldList();
        WorldData next = null;
        int index = list.FindIndex((TableWorld data) => { return data.id == worldId; });
        // index < Count - 1 rules out the last world. With ids [1,2,3], worldId 3 gives index 2
        // and null is returned.
        if (index >= 0 && index < list.Count - 1)
        {
            var item = list[index + 1];
            if (item != null)
                next = worldDatas.ContainsKey(item.id) ? worldDatas[item.id] : null;
        }

        return next;
    }

    public UpgradeTableData GetUpgradeTableData(int mapId)
    {
        var mapData = GetMapDataById(mapId);
        // Null when the map id is unknown.
        return mapData != null ? mapData.upgradeTable : null;
    }

    /// <summary>
    /// Calls cb for each world in TableManager order; returning true stops the walk. A world id
    /// missing from the dictionary reaches cb as null.
    /// </summary>
    public void Visit(System.Predicate<WorldData> cb)
    {
        List<TableWorld> list = TableManager.GetWorldList();
        for (int index = 0; index < list.Count; index++)
        {
            WorldData item = GetWorldData(list[index].id);
            if (cb(item))
            {
                break;
            }
        }
    }
    #endregion

    #region ---rounds---

    /// <summary>
    /// Returns the first rounds row, in table order, that GameUtils.Contains matches against
    /// levelId, or null.
    /// </summary>
    public TableRounds GetRounds(int levelId)
    {
        List<TableRounds> list = TableManager.GetRoundsList();
        for (int i = 0; i < list.Count; i++)
        {
            TableRounds item = list[i];

            if (GameUtils.Contains(item, levelId))
            {
                return item;
            }
        }

        return null;
    }

    public TableRounds GetPrevRounds(int roundsId)
    {
        List<TableRounds> list = TableManager.GetRoundsList();
        int index = list.FindIndex((TableRounds item) => { return item.id == roundsId; });

        // index < 1 covers both a missing id and the first row, which has no predecessor.
        if (index < 1 || index > list.Count - 1)
            return null;

        return list[index - 1];
    }

    public TableRounds GetNextRounds(int rounds)
    {
        List<TableRounds> list = TableManager.GetRoundsList();
        int index = list.FindIndex((TableRounds item) => { return item.id == rounds; });

        // A missing id and the last row both give null.
        if (index < 0 || index >= list.Count - 1)
            return null;

        return list[index + 1];
    }

    /// <summary>
    /// Adds up bonusDiamond for every level id in the rounds' inclusive levelRegion whose table
    /// entry has an opener key. Example: region 1001–1003 where only 1002 has a key worth 5 gives
    /// 5. After the null check there are no further checks, so the map and every id in the range
    /// must exist.
    /// </summary>
    public int GetDiamondRewardInRoundChest(TableRounds table)
    {
        if (table == null)
            return 0;

        int prize = 0;
        WorldMapData mapData = MainDataManager.Instance.GetMapDataById(table.mapId);
        IntRegion region = table.levelRegion;
        for (int id = region.min; id <= region.max; id++)
        {
            TableLevel level = mapData.tableManager.GetLevelByID(id);
            if (level.HasOpenerKey())
            {
                prize += level.bonusDiamond;
            }
        }
        return prize;
    }

    /// <summary>
    /// Counts key levels inside the rounds' inclusive level range whose saved entry has p above
    /// zero. Entries below min are skipped. The break on the first id above max relies on keyLevels
    /// being ordered by ascending Id.
    /// </summary>
    public int GetClaimedKey(StorageMap storage, WorldMapData mapData, TableRounds table)
    {
        int keyNum = 0;
        for (int i = 0; i < mapData.keyLevels.Count; i++)
        {
            if (mapData.keyLevels[i].Id < table.levelRegion.min)
            {
                continue;
            }
            else if (mapData.keyLevels[i].Id > table.levelRegion.max)
            {
                break;
            }

            // Saved level entries are keyed by the level id as a string.
            string levelId = mapData.keyLevels[i].Id.ToString();
            if (storage.levs.ContainsKey(levelId) && storage.levs[levelId].p > 0)
            {
                keyNum++;
            }
        }

        return keyNum;
    }

    /// <summary>
    /// Counts claimed key levels across the whole map, with no range filter.
    /// </summary>
    public int GetClaimedKey(StorageMap storage, WorldMapData mapData)
    {
        int keyNum = 0;
        for (int i = 0; i < mapData.keyLevels.Count; i++)
        {
            string levelId = mapData.keyLevels[i].Id.ToString();
            if (storage.levs.ContainsKey(levelId) && storage.levs[levelId].p > 0)
            {
                keyNum++;
            }
        }

        return keyNum;
    }

    public bool IsLevelOpenByKey(WorldLevelData levelData)
    {
        // Only the level's first stage is checked, so stages must not be empty.
        return levelData != null && IsLevelOpenByKey(levelData.stages[0].id);
    }

    /// <summary>
    /// Finds the rounds row whose inclusive range holds stageId and keeps the row just before it in
    /// table order. The stage is open when it falls in the first row, or when the previous row's
    /// map has a saved stage at least equal to that row's id. Example: rows A (id 1, levels
    /// 1001–1010) and B (id 2, 1011–1020); stage 1015 opens once A's map has saved stage ≥ 1.
    /// </summary>
    public bool IsLevelOpenByKey(int stageId)
    {
        List<TableRounds> list = TableManager.GetRoundsList();
        TableRounds preItem = null;
        TableRounds curItem = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (stageId >= list[i].levelRegion.min &&
                stageId <= list[i].levelRegion.max)
            {
                curItem = list[i];
                break;
            }
            preItem = list[i];
        }

        if (curItem == null)
        {
            // A stage outside every range is logged but treated as open.
            Debug.LogErrorFormat("Error: IsLevelOpen invalid, stage[{0}] id not found.", stageId);
            return true;
        }

        if (preItem == null)
            return true;

        var preMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(preItem.mapId, true);
        if (preMap.stage < preItem.id)
            return false;

        return true;
    }

    public bool IsLevelStageUnlocked(int stageId, int mapId)
    {
        WorldMapData mapData = GetMapDataById(mapId);
        if (mapData != null)
        {
            // LevelInfo.Parse maps the stage id to the level number used by the map. An unknown
            // map gives false.
            LevelInfo info = LevelInfo.Parse(stageId);
            WorldLevelData curLevel = mapData.GetWorldLevelData(info.Level);
            return IsLevelUnlocked(curLevel);
        }

        return false;
    }

    public bool isLevelPass(int levelId)
    {
        // The map id is the level id divided by 1000 with integer division, so 12005 belongs to
        // map 12.
        int mapId = levelId / 1000;

        string key = levelId.ToString();
        var preMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId, true);
        if (preMap.levs.ContainsKey(key) && preMap.levs[key].p > 0)
            return true;
        return false;
    }

    public bool IsLevelUnlocked(WorldLevelData levelData)
    {
        // A level counts as unlocked only if its predecessor is passed and its rounds gate is
        // open.
        return IsPreLevelPass(levelData) && IsLevelOpenByKey(levelData);
    }

    // 判断关卡是否解锁
    public bool IsPreLevelPass(WorldLevelData levelData)
    {
        // The predecessor is the earlier level in the same map. For a map's first level it is the
        // last level of the previous map in the same world, and with neither the level counts as
        // unlocked. Results here are used without null checks, so levelData.mapId must be a loaded
        // map.
        WorldLevelData preLevel = GetMapDataById(levelData.mapId).GetPreLevel(levelData.logicId);

        if (preLevel == null)
        {
            WorldMapData lastWorldMapData = GetWorldDataByMapId(levelData.mapId).GetPreMap(levelData.mapId);

            if (lastWorldMapData == null)
            {
                return true;
            }

            preLevel = lastWorldMapData.LastLevel;
        }

        if (preLevel == null)
        {
            return true;
        }

        var preMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(preLevel.mapId, true);
        // A level counts as passed when its first stage has p above zero.
        string key = preLevel.stages[0].id.ToString();
        if (preMap.levs.ContainsKey(key) && preMap.levs[key].p > 0)
            return true;

        return false;
    }

    /// <summary>
    /// Checks every stage of every level of every map of every world, from last to first. It
    /// returns false at the first stage with no saved entry or p ≤ 0. Each world and map named in
    /// the tables must be loaded, since nulls are not checked.
    /// </summary>
    public bool IsAllLevelStagePassed()
    {
        if (_isAllLevelStagePassed)
            return true;

        List<TableWorld> worldList = TableManager.GetWorldList();
        for (int i = worldList.Count - 1; i >= 0; --i)
        {
            TableWorld worldInfo = worldList[i];
            WorldData worldData = GetWorldData(worldInfo.id);
            int[] mapIds = worldInfo.maps;
            for (int j = mapIds.Length - 1; j >= 0; --j)
            {
                var mapData = worldData.GetMapData(mapIds[j]);
                var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapData.MapId, true);
                List<int> levelIds = mapData.levelIds;
                for (int k = levelIds.Count - 1; k >= 0; --k)
                {
                    WorldLevelData levelData = mapData.GetWorldLevelData(levelIds[k]);
                    for (int l = levelData.stages.Count - 1; l >= 0; --l)
                    {
                        int stageId = levelData.stages[l].id;
                        string key = stageId.ToString();
                        if (!storageMap.levs.ContainsKey(key) || storageMap.levs[key].p <= 0)
                        {
                            _isAllLevelStagePassed = false;
                            return false;
                        }
                    }
                }
            }
        }

        _isAllLevelStagePassed = true;
        return true;
    }

    /// <summary>
    /// Picks the unlocked world with the largest id, not the latest in table order. If none is
    /// unlocked, worldId stays -1 and TryGetValue leaves the result null.
    /// </summary>
    public WorldData GetUnlockedNewestWorld()
    {
        int worldId = -1;
        foreach (var worldData in worldDatas)
        {
            if (worldData.Value.Unlocked && worldData.Key > worldId)
                worldId = worldData.Key;
        }
        WorldData newestWorld = null;
        worldDatas.TryGetValue(worldId, out newestWorld);
        return newestWorld;
    }

    public WorldLevelData GetWorldNewestLevel(int worldId, bool isPass = false)
    {
        WorldData worldData = GetWorldData(worldId);
        if (worldData == null)
            return null;

        int[] mapIds = worldData.table.maps;
        // Maps are checked from last to first, and the first map that yields a level wins.
        for (int i = mapIds.Length - 1; i >= 0; i--)
        {
            WorldLevelData newestLevel = GetNewestLevel(mapIds[i], isPass);
            if (newestLevel != null)
                return newestLevel;
        }

        return null;
    }

    public WorldLevelData GetNewestLevel(bool isPass)
    {
        WorldData newestWorld = GetUnlockedNewestWorld();
        if (newestWorld == null)
            return null;
        return GetWorldNewestLevel(newestWorld.WorldId, isPass);
    }

    /// <summary>
    /// passData is the level the callback stored when it met a passed first stage. With isPass,
    /// that level or null is returned. Otherwise the next level is returned if its rounds gate is
    /// open, or else the passed level. When nothing is passed, the map's first level is returned
    /// only if its gate is open.
    /// </summary>
    public WorldLevelData GetNewestLevel(int mapId, bool isPass = false)
    {
        WorldMapData mapData = GetMapDataById(mapId);
        if (mapData == null)
            return null;
        var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId, true);

        WorldLevelData passData = null;
        mapData.Visit((WorldLevelData obj) =>
        {
            string key = obj.stages[0].id.ToString();
            if (storageMap.levs.ContainsKey(key) && storageMap.levs[key].p > 0)
            {
                passData = obj;
                return false;
            }

            return true;
        });

        if (isPass)
        {
            if (passData != null)
                return passData;
            else
                return null;
        }
        else
        {
            if (passData != null)
            {
                WorldLevelData nextLevel = mapData.GetNextLevel(passData.logicId);

                if (nextLevel != null && IsLevelOpenByKey(nextLevel))
                    return nextLevel;
                else
                    return passData;
            }
            else
            {
                passData = mapData.FirstLevel;
                if (IsLevelOpenByKey(passData))
                    return passData;
                else
                    return null;
            }
        }
    }

    #region RoundsProgress
    public enum RoundsState
    {
        Locked,
        Doing,
        Done,
    }

    /// <summary>
    /// Locked for null or when the first level of the range is behind the key gate. Otherwise Done
    /// once the map's saved stage reaches rounds.id, else Doing. Example: rounds id 3 with saved
    /// stage 3 is Done; with saved stage 2 it is Doing.
    /// </summary>
    public RoundsState GetRoundsState(TableRounds rounds)
    {
        RoundsState state = RoundsState.Locked;
        if (rounds == null)
            return state;

        if (!IsLevelOpenByKey(rounds.levelRegion.min))
        {
            return state;
        }

        var mapData = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(rounds.mapId, true);
        if (mapData.stage >= rounds.id)
            state = RoundsState.Done;
        else
            state = RoundsState.Doing;

        return state;
    }

    /// <summary>
    /// Walks the map's rounds in order and stops at the first locked one. It returns the first key
    /// level found among the earlier rounds. mapId must name a loaded map, since mapData is not
    /// null-checked.
    /// </summary>
    public WorldLevelData FindKeyLevel(int mapId)
    {
        WorldMapData mapData = GetMapDataById(mapId);
        WorldLevelData keyLevel = null;
        List<TableRounds> list = mapData.GetRoundsList();
        for (int i = 0; i < list.Count; ++i)
        {
            TableRounds item = list[i];
            // check whether the item is locked.
            if (GetRoundsState(item) == RoundsState.Locked)
                break;

            keyLevel = mapData.FindKeyLevel(item);
            if (keyLevel != null)
                break;
        }

        return keyLevel;
    }
    #endregion

    public TableMap GetNextMap(int mapId)
    {
        List<TableMap> list = TableManager.GetMapList();
        int index = list.FindIndex((TableMap item) => { return item.id == mapId; });

        // The last map and unknown ids both give null.
        if (index < 0 || index >= list.Count - 1)
            return null;

        return list[index + 1];
    }

    #endregion

    /// <summary>
    /// Keyed by WorldId and filled only by Init. Iterating it follows dictionary order, not table
    /// order.
    /// </summary>
    private Dictionary<int, WorldData> worldDatas = new Dictionary<int, WorldData>();
}
