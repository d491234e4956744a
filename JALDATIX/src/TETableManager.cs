/*
 * Holds the rows of two tables, food groups and levels, each filled by that table type's own
 * LoadTable. The rows come from an AssetBundle, from a file path in the editor, or from a
 * dictionary of assets. The optional ABTestSuffix is passed through unchanged. Lookups are by
 * position, by id, or by predicate, and each returns null when nothing matches or the list is
 * null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TETableManager
{
    private List<TableTEFoodGroup> m_TEFoodGroup = new List<TableTEFoodGroup>();
    private List<TableTELevel> m_TELevel = new List<TableTELevel>();

    /// <summary>
    /// Each loader builds a new manager and fills both lists from the same source, food groups
    /// first.
    /// </summary>
    public static TETableManager LoadTables(AssetBundle bundle, string ABTestSuffix = "")
    {
        TETableManager tETableManager = new TETableManager();
        tETableManager.m_TEFoodGroup = TableTEFoodGroup.LoadTable(bundle, ABTestSuffix);
        tETableManager.m_TELevel = TableTELevel.LoadTable(bundle, ABTestSuffix);
        return tETableManager;
    }

    public static TETableManager LoadTablesInEditor(string filePath, string ABTestSuffix = "")
    {
        TETableManager tETableManager = new TETableManager();
        tETableManager.m_TEFoodGroup = TableTEFoodGroup.LoadTable(filePath, ABTestSuffix);
        tETableManager.m_TELevel = TableTELevel.LoadTable(filePath, ABTestSuffix);
        return tETableManager;
    }

    public static TETableManager LoadTables(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        TETableManager tETableManager = new TETableManager();
        tETableManager.m_TEFoodGroup = TableTEFoodGroup.LoadTable(assets, ABTestSuffix);
        tETableManager.m_TELevel = TableTELevel.LoadTable(assets, ABTestSuffix);
        return tETableManager;
    }

    /// <summary>
    /// Lists the instance file of each table, in the same order the loaders fill them.
    /// </summary>
    public static List<string> GetTableList()
    {
        List<string> list = new List<string>();
        list.Add(TableTEFoodGroup.GetInstanceFile());
        list.Add(TableTELevel.GetInstanceFile());
        return list;
    }

    public List<TableTEFoodGroup> GetTEFoodGroupList()
    {
        return m_TEFoodGroup;
    }

    public TableTEFoodGroup GetTEFoodGroupByIndex(int idx)
    {
        // idx must be from 0 to Count − 1; for example, with 3 rows an idx of 3 or −1 returns
        // null.
        if (m_TEFoodGroup != null && m_TEFoodGroup.Count > idx && idx >= 0)
        {
            return m_TEFoodGroup[idx];
        }
        return null;
    }

    public TableTEFoodGroup GetTEFoodGroupByID(int id)
    {
        TableTEFoodGroup tableTEFoodGroup = null;
        if (m_TEFoodGroup != null)
        {
            // List.Find returns the first row with a matching id, so with duplicate ids the
            // earliest row wins.
            tableTEFoodGroup = m_TEFoodGroup.Find((TableTEFoodGroup table) => table.id == id);
        }
        return tableTEFoodGroup;
    }

    public TableTEFoodGroup GetTEFoodGroup(Predicate<TableTEFoodGroup> condition)
    {
        TableTEFoodGroup result = null;
        if (m_TEFoodGroup != null)
        {
            result = m_TEFoodGroup.Find(condition);
        }
        return result;
    }

    /// <summary>
    /// Returns the stored list itself, so changes a caller makes show up in later lookups.
    /// </summary>
    public List<TableTELevel> GetTELevelList()
    {
        return m_TELevel;
    }

    public TableTELevel GetTELevelByIndex(int idx)
    {
        if (m_TELevel != null && m_TELevel.Count > idx && idx >= 0)
        {
            return m_TELevel[idx];
        }
        return null;
    }

    public TableTELevel GetTELevelByID(int id)
    {
        TableTELevel tableTELevel = null;
        if (m_TELevel != null)
        {
            tableTELevel = m_TELevel.Find((TableTELevel table) => table.id == id);
        }
        return tableTELevel;
    }

    public TableTELevel GetTELevel(Predicate<TableTELevel> condition)
    {
        TableTELevel result = null;
        if (m_TELevel != null)
        {
            result = m_TELevel.Find(condition);
        }
        return result;
    }

    /// <summary>
    /// Static, so one dictionary is shared by every manager instance.
    /// </summary>
    public static Dictionary<int, AssetBundle> TETableManagerBundles = new Dictionary<int, AssetBundle>();
}
