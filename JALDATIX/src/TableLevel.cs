/*
 * Describes one row of the level table and parses the full table into a list from JSON found in an
 * AssetBundle, under Resources, or in a dictionary keyed by table name. Each loader first looks
 * for "level" plus ABTestSuffix and falls back to "level". If neither exists, it logs an error and
 * returns null rather than an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Public fields on a Serializable class, the shape that JSON parsing fills by field name.
/// </summary>
[Serializable]
public class TableLevel
{
    const string TAB_FILE = "level";
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// With suffix "_x", the bundle is asked for "level_x" and then "level"; only the final
    /// LoadAsset result is checked for null.
    /// </summary>
    public static List<TableLevel> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        var tableName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(tableName))
        {
            tableName = GetInstanceFile();
        }
        var t = bundle.LoadAsset(tableName, typeof(TextAsset)) as TextAsset;
        if (t == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableLevel>(t.text);
    }

    /// <summary>
    /// Performs up to two Resources.Load calls; filePath is concatenated as-is, so "Tables/" works
    /// and "Tables" would not.
    /// </summary>
    public static List<TableLevel> LoadTable(string filePath, string ABTestSuffix = "")
    {
        var tableName = GetInstanceFile() + ABTestSuffix;
        var t = Resources.Load(filePath + tableName, typeof(TextAsset)) as TextAsset;
        if (t == null)
        {
            tableName = GetInstanceFile();
            t = Resources.Load(filePath + tableName, typeof(TextAsset)) as TextAsset;
        }
        if (t == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableLevel>(t.text);
    }

    /// <summary>
    /// Both lookups use exact key matches, so the dictionary must use the same names the other
    /// loaders use.
    /// </summary>
    public static List<TableLevel> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        var tableName = GetInstanceFile() + ABTestSuffix;

        if (!assets.ContainsKey(tableName))
        {
            tableName = GetInstanceFile();
        }

        if (!assets.ContainsKey(tableName))
        {
            Debug.LogError("TextAsset Error:" + tableName);
            return null;
        }

        var tableContent = assets[tableName];
        return JsonHelper.FromListJson<TableLevel>(tableContent);
    }

    public int id;
    public string display;
    public int lvNum;
    public int mapId;
    public string note;
    public int mode;
    public int timeout;
    public int goal;
    public int goalValue;
    public int target;
    public int patienceModify;
    public int reward1;
    public int reward2;
    public int flagHard;
    public int rewardHard;
    public int startStory;
    public int endStory;
    /// <summary>
    /// An array field, so the JSON row holds a list of ints here.
    /// </summary>
    public int[] recommendUpgrades;
    public int bonusDiamond;
}
