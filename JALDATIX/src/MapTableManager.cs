/*
 * Holds six record lists (TableCooker, TableMethods, TableFood, TableUpgrade, TableTimeline,
 * TableLevel). One of three static factories fills them by passing the same source and suffix to
 * each type's LoadTable; the source can be an AssetBundle, a Resources path prefix or a
 * name-to-text dictionary. GetTableList gives the base file names in the same order the factories
 * load them. After loading, getters return a whole list, an entry by position, the first entry
 * with a matching id, or the first entry matching a predicate. GetFoodRawLevel combines the
 * methods and food lists to measure how deep a food's chain of dish inputs goes.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class MapTableManager
{
    /// <summary>
    /// Static, so a single int-keyed dictionary is shared by all instances rather than held per
    /// loaded table set.
    /// </summary>
    public static Dictionary<int,AssetBundle> MapTableManagerBundles = new Dictionary<int, AssetBundle>();
    /// <summary>
    /// Each factory replaces these empty lists with whatever LoadTable returns, so the getters
    /// below test for null instead of relying on the initial value.
    /// </summary>
    private List<TableCooker> m_Cooker = new List<TableCooker>();
    private List<TableMethods> m_Methods = new List<TableMethods>();
    private List<TableFood> m_Food = new List<TableFood>();
    private List<TableUpgrade> m_Upgrade = new List<TableUpgrade>();
    private List<TableTimeline> m_Timeline = new List<TableTimeline>();
    private List<TableLevel> m_Level = new List<TableLevel>();

    /// <summary>
    /// ABTestSuffix is appended to each base file name. A table that fails to load does not stop
    /// the others, and the manager is returned either way.
    /// </summary>
    public static MapTableManager LoadTables(AssetBundle bundle, string ABTestSuffix = "")
    {
        MapTableManager tableManager = new MapTableManager ();
        {
            tableManager.m_Cooker = TableCooker.LoadTable(bundle , ABTestSuffix);
            tableManager.m_Methods = TableMethods.LoadTable(bundle , ABTestSuffix);
            tableManager.m_Food = TableFood.LoadTable(bundle , ABTestSuffix);
            tableManager.m_Upgrade = TableUpgrade.LoadTable(bundle , ABTestSuffix);
            tableManager.m_Timeline = TableTimeline.LoadTable(bundle , ABTestSuffix);
            tableManager.m_Level = TableLevel.LoadTable(bundle , ABTestSuffix);
        }
        return tableManager;
    }

    /// <summary>
    /// Same sequence as the bundle overload. In the table loaders shown alongside, filePath is
    /// joined to the file name with no separator added, so it must already end with any separator
    /// it needs.
    /// </summary>
    public static MapTableManager LoadTablesInEditor(string filePath, string ABTestSuffix = "")
    {
        MapTableManager tableManager = new MapTableManager ();
        {
            tableManager.m_Cooker = TableCooker.LoadTable(filePath, ABTestSuffix);
            tableManager.m_Methods = TableMethods.LoadTable(filePath, ABTestSuffix);
            tableManager.m_Food = TableFood.LoadTable(filePath, ABTestSuffix);
            tableManager.m_Upgrade = TableUpgrade.LoadTable(filePath, ABTestSuffix);
            tableManager.m_Timeline = TableTimeline.LoadTable(filePath, ABTestSuffix);
            tableManager.m_Level = TableLevel.LoadTable(filePath, ABTestSuffix);
        }
        return tableManager;
    }

    public static MapTableManager LoadTables(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
	    MapTableManager tableManager = new MapTableManager ();
	    {
            tableManager.m_Cooker = TableCooker.LoadTable(assets , ABTestSuffix);
             tableManager.m_Methods = TableMethods.LoadTable(assets , ABTestSuffix);
             tableManager.m_Food = TableFood.LoadTable(assets , ABTestSuffix);
             tableManager.m_Upgrade = TableUpgrade.LoadTable(assets , ABTestSuffix);
             tableManager.m_Timeline = TableTimeline.LoadTable(assets , ABTestSuffix);
             tableManager.m_Level = TableLevel.LoadTable(assets , ABTestSuffix);
	    }
	    return tableManager;
    }

    /// <summary>
    /// Returns base names only, with no suffix, for example to know which keys a caller must supply
    /// to the dictionary overload.
    /// </summary>
    public static List<string> GetTableList()
    {
        List<string> tables = new List<string>();
        tables.Add(TableCooker.GetInstanceFile());
        tables.Add(TableMethods.GetInstanceFile());
        tables.Add(TableFood.GetInstanceFile());
        tables.Add(TableUpgrade.GetInstanceFile());
        tables.Add(TableTimeline.GetInstanceFile());
        tables.Add(TableLevel.GetInstanceFile());
        return tables;
    }

    ///<summary>
    ///获取TableCooker表的list数据
    ///</summary>
    public List<TableCooker> GetCookerList()
    {
        return m_Cooker;
    }

    ///<summary>
    ///通过下标获取TableCooker表的数据
    ///</summary>
    public TableCooker GetCookerByIndex(int idx)
    {
        // Both bounds are checked, so an idx of -1 or equal to Count yields null instead of an
        // ArgumentOutOfRangeException; an unloaded list also gives null.
        if(m_Cooker != null && m_Cooker.Count > idx && idx >= 0)
            return m_Cooker[idx];
        else
            return null;
    }

    ///<summary>
    ///通过ID获取TableCooker表的数据
    ///</summary>
    public TableCooker GetCookerByID(int id)
    {
        TableCooker ret = null;
        if(m_Cooker != null)
            ret = m_Cooker.Find(table => { return table.id == id; });
        return ret;
    }

    ///<summary>
    ///通过条件获取TableCooker表的数据
    ///</summary>
    public TableCooker GetCooker(System.Predicate<TableCooker> condition)
    {
        TableCooker ret = null;
        if(m_Cooker != null)
            ret = m_Cooker.Find(condition);
        return ret;
    }

    ///<summary>
    ///获取TableMethods表的list数据
    ///</summary>
    public List<TableMethods> GetMethodsList()
    {
        return m_Methods;
    }

    ///<summary>
    ///通过下标获取TableMethods表的数据
    ///</summary>
    public TableMethods GetMethodsByIndex(int idx)
    {
        if(m_Methods != null && m_Methods.Count > idx && idx >= 0)
            return m_Methods[idx];
        else
            return null;
    }

    ///<summary>
    ///通过ID获取TableMethods表的数据
    ///</summary>
    public TableMethods GetMethodsByID(int id)
    {
        TableMethods ret = null;
        if(m_Methods != null)
            ret = m_Methods.Find(table => { return table.id == id; });
        return ret;
    }

    ///<summary>
    ///通过条件获取TableMethods表的数据
    ///</summary>
    public TableMethods GetMethods(System.Predicate<TableMethods> condition)
    {
        TableMethods ret = null;
        if(m_Methods != null)
            ret = m_Methods.Find(condition);
        return ret;
    }

    ///<summary>
    ///通过条件获取TableMethods表的数据
    ///</summary>
    public List<TableMethods> GetAllMethods(System.Predicate<TableMethods> condition)
    {
        // Unlike the single-result getters, a loaded list gives an empty list when nothing
        // matches; null comes back only when m_Methods itself is null.
        List<TableMethods> ret = null;
        if(m_Methods != null)
            ret = m_Methods.FindAll(condition);
        return ret;
    }

    ///<summary>
    ///获取TableFood表的list数据
    ///</summary>
    public List<TableFood> GetFoodList()
    {
        return m_Food;
    }

    ///<summary>
    ///通过下标获取TableFood表的数据
    ///</summary>
    public TableFood GetFoodByIndex(int idx)
    {
        if(m_Food != null && m_Food.Count > idx && idx >= 0)
            return m_Food[idx];
        else
            return null;
    }

    ///<summary>
    ///通过ID获取TableFood表的数据
    ///</summary>
    public TableFood GetFoodByID(int id)
    {
        TableFood ret = null;
        if(m_Food != null)
            ret = m_Food.Find(table => { return table.id == id; });
        return ret;
    }

    ///<summary>
    ///通过条件获取TableFood表的数据
    ///</summary>
    public TableFood GetFood(System.Predicate<TableFood> condition)
    {
        TableFood ret = null;
        if(m_Food != null)
            ret = m_Food.Find(condition);
        return ret;
    }

    ///<summary>
    ///获取TableUpgrade表的list数据
    ///</summary>
    public List<TableUpgrade> GetUpgradeList()
    {
        return m_Upgrade;
    }

    ///<summary>
    ///通过下标获取TableUpgrade表的数据
    ///</summary>
    public TableUpgrade GetUpgradeByIndex(int idx)
    {
        if(m_Upgrade != null && m_Upgrade.Count > idx && idx >= 0)
            return m_Upgrade[idx];
        else
            return null;
    }

    ///<summary>
    ///通过ID获取TableUpgrade表的数据
    ///</summary>
    public TableUpgrade GetUpgradeByID(int id)
    {
        TableUpgrade ret = null;
        if(m_Upgrade != null)
            ret = m_Upgrade.Find(table => { return table.id == id; });
        return ret;
    }

    ///<summary>
    ///通过条件获取TableUpgrade表的数据
    ///</summary>
    public TableUpgrade GetUpgrade(System.Predicate<TableUpgrade> condition)
    {
        TableUpgrade ret = null;
        if(m_Upgrade != null)
            ret = m_Upgrade.Find(condition);
        return ret;
    }

    ///<summary>
    ///获取TableTimeline表的list数据
    ///</summary>
    public List<TableTimeline> GetTimelineList()
    {
        return m_Timeline;
    }

    ///<summary>
    ///通过下标获取TableTimeline表的数据
    ///</summary>
    public TableTimeline GetTimelineByIndex(int idx)
    {
        if(m_Timeline != null && m_Timeline.Count > idx && idx >= 0)
            return m_Timeline[idx];
        else
            return null;
    }

    ///<summary>
    ///通过ID获取TableTimeline表的数据
    ///</summary>
    public TableTimeline GetTimelineByID(int id)
    {
        TableTimeline ret = null;
        if(m_Timeline != null)
            ret = m_Timeline.Find(table => { return table.id == id; });
        return ret;
    }

    ///<summary>
    ///通过条件获取TableTimeline表的数据
    ///</summary>
    public TableTimeline GetTimeline(System.Predicate<TableTimeline> condition)
    {
        TableTimeline ret = null;
        if(m_Timeline != null)
            ret = m_Timeline.Find(condition);
        return ret;
    }

    ///<summary>
    ///获取TableLevel表的list数据
    ///</summary>
    public List<TableLevel> GetLevelList()
    {
        return m_Level;
    }

    ///<summary>
    ///通过下标获取TableLevel表的数据
    ///</summary>
    public TableLevel GetLevelByIndex(int idx)
    {
        if(m_Level != null && m_Level.Count > idx && idx >= 0)
            return m_Level[idx];
        else
            return null;
    }

    ///<summary>
    ///通过ID获取TableLevel表的数据
    ///</summary>
    public TableLevel GetLevelByID(int id)
    {
        TableLevel ret = null;
        if(m_Level != null)
            ret = m_Level.Find(table => { return table.id == id; });
        return ret;
    }

    ///<summary>
    ///通过条件获取TableLevel表的数据
    ///</summary>
    public TableLevel GetLevel(System.Predicate<TableLevel> condition)
    {
        TableLevel ret = null;
        if(m_Level != null)
            ret = m_Level.Find(condition);
        return ret;
    }

    /// <summary>
    /// Adds to level the depth of foodId's dish ancestry. For every method whose outputs equals
    /// foodId, each input whose food row has a nonzero dish scores 1 plus its own depth, and the
    /// largest score is added. Example: C is made from B and B from A, all with nonzero dish, and
    /// no method makes A. A scores 1+0=1, B scores 1+1=2, so calling for C with level 0 leaves
    /// level at 2. Inputs with dish 0 or no food row score nothing.
    /// </summary>
    public void GetFoodRawLevel(int foodId , ref int level)
    {
        // The lookups read the current map's manager through LevelManager.Instance, not this
        // instance's own lists, so the result does not depend on which instance it is called on.
        MapTableManager tableManager = LevelManager.Instance.CurrentWorlMap.tableManager;
        List<TableMethods> allMethod = tableManager.GetAllMethods(obj=>{return obj.outputs == foodId;});

        // GetAllMethods gives null only when the methods list is null. A food that no method
        // produces yields an empty list, which leaves level unchanged.
        if(allMethod != null)
        {
            int rawLevel = 0;
            foreach (var obj in allMethod)
            {
                if(obj.inputs != null)
                {
                    foreach (var input in obj.inputs)
                    {
                        TableFood tFood = tableManager.GetFoodByID(input);
                        if(tFood != null && tFood.dish != 0)
                        {
                            // Seeding 1 counts the input itself, and the recursive call adds the
                            // input's own depth on top of that.
                            int firstRaw = 1;
                            GetFoodRawLevel(input , ref firstRaw);
                            if(firstRaw > rawLevel)
                                rawLevel = firstRaw;
                        }
                    }
                }
            }
            // The result is added rather than assigned, so the caller's value serves as a base;
            // the seed of 1 above depends on this.
            level = level + rawLevel;
        }
    }

}
