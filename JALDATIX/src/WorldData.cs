/*
 * Builds the runtime view of one world from its table: one WorldMapData per map id listed in the
 * table, keyed by that id. Order-based queries (first, last and previous map) walk the table's map
 * array rather than the dictionary. Progress queries read MainDataManager: a world counts as
 * unlocked once it has a newest level, and its passed count sums each map's count. WorldLevelData
 * groups the stage rows that share one logic level and ranks any stage id against that level.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 世界数据
/// </summary>
public class WorldData
{
    public int WorldId { get { return table.id; } }

    /// <summary>
    /// 地图配置数据
    /// </summary>
    public TableWorld table;

    /// <summary>
    /// 运行时世界地图数据列表
    /// 1.Map Table约定地图"key"
    /// 2.Map运行时上继承Key设计
    /// </summary>
    public Dictionary<int, WorldMapData> maps = new Dictionary<int, WorldMapData>();

    int _levelNum = -1;

    public WorldData(TableWorld table)
    {
        this.table = table;
        Init();
    }

    public WorldData(int id)
    {
        this.table = TableManager.GetWorldByID(id);
        Init();
    }

    private void Init()
    {
        // Map ids are taken in table order, and a repeated id makes Dictionary.Add throw. The
        // WorldMapData objects made here only hold their table and world id; their own Init is not
        // called here.
        for (int i = 0; i < this.table.maps.Length; ++i)
        {
            WorldMapData mapData = new WorldMapData(this.table.maps[i], this.WorldId);
            this.maps.Add(this.table.maps[i], mapData);
        }
    }

    public bool ContainsMap(int mapId)
    {
        return maps.ContainsKey(mapId);
    }

    /// <summary>
    /// 获取一个地图
    /// </summary>
    /// <param name="mapId"></param>
    /// <returns></returns>
    public WorldMapData GetMapData(int mapId)
    {
        if (maps.ContainsKey(mapId))
            return maps[mapId];
        return null;
    }

    /// <summary>
    /// Calls cb on each map in table order and stops at the first map for which cb returns true.
    /// </summary>
    public void Visit(System.Predicate<WorldMapData> cb)
    {
        for (int i = 0; i < this.table.maps.Length; ++i)
        {
            WorldMapData mapData = GetMapData(this.table.maps[i]);
            if (cb(mapData))
                break;
        }
    }

    /// <summary>
    /// 获取第一个地图
    /// </summary>
    /// <value>The first map.</value>
    public WorldMapData FirstMap
    {
        get
        {
            if (maps.Count <= 0 || table == null || table.maps == null || table.maps.Length <= 0)
                return null;
            return maps[table.maps[0]];
        }
    }

    /// <summary>
    /// 获取最后一个地图
    /// </summary>
    /// <value>The last map.</value>
    public WorldMapData LastMap
    {
        get
        {
            if (maps.Count <= 0 || table == null || table.maps == null || table.maps.Length <= 0)
                return null;
            return maps[table.maps[table.maps.Length - 1]];
        }
    }

    /// <summary>
    /// Returns the map listed just before mapId in the table; an index of zero or below gives null,
    /// so the first map has no previous one.
    /// </summary>
    public WorldMapData GetPreMap(int mapId)
    {
        if (maps.Count <= 0 || table == null || table.maps == null || table.maps.Length <= 0)
            return null;
        var index = Utils.ArrayFindIndex(table.maps, item => item == mapId);
        if (index <= 0)
            return null;
        return maps[table.maps[index - 1]];
    }

    /// <summary>
    /// 获取是否已解锁
    /// </summary>
    /// <value><c>true</c> if unlocked; otherwise, <c>false</c>.</value>
    public bool Unlocked
    {
        get
        {
            // Only whether a newest level exists matters; the level itself is not inspected.
            var data = Singleton<MainDataManager>.Instance.GetWorldNewestLevel(table.id, false);
            if (data == null)
                return false;
            return true;
        }
    }

    public int LevelNum
    {
        get
        {
            return table.levelNum;
        }
    }

    public int PassedLevelNum
    {
        get
        {
            // Sums each map's PassedLevelNum; for two maps with 3 and 0 passed levels the result
            // is 3.
            int num = 0;
            var it = maps.GetEnumerator();
            while (it.MoveNext())
            {
                num += it.Current.Value.PassedLevelNum;
            }
            return num;
        }
    }
}

//世界关卡数据
public class WorldLevelData
{
    public int logicId;
    public int mapId;
    public List<TableLevel> stages = new List<TableLevel>();   // 关卡列表(SPEC)

    public WorldLevelData(int levelId, int mapId)
    {
        logicId = levelId;
        this.mapId = mapId;
    }

    public TableLevel GetStage(int stageId)
    {
        for (int i = 0; i < stages.Count; ++i)
        {
            if (stages[i].id == stageId)
                return stages[i];
        }
        return null;
    }

    public TableLevel GetFirstStage()
    {
        if (stages != null && stages.Count > 0)
            return stages[0];
        return null;
    }

    /// <summary>
    /// Parses the stage id into its logic level and orders it against this level: a lower logic
    /// level gives -1, a higher one gives 1 and the same one gives 0.
    /// </summary>
    public int CompareLevel(int stageId)
    {
        var info = LevelInfo.Parse(stageId);
        int data = info.Level;
        if (data != logicId)
        {
            if (data < logicId)
                return -1;
            else
                return 1;
        }
        return 0;
    }
}
