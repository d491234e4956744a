/*
 * Describes one row of the upgrade table and loads the full table as a list from JSON in an
 * AssetBundle, under Resources, or in a dictionary keyed by table name. Each loader prefers
 * "upgrade" plus ABTestSuffix and falls back to "upgrade". When neither is available, it logs an
 * error and returns null, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Public fields on a Serializable class let JSON parsing fill each row by name; field names here
/// are case-sensitive, as in Notes and Level.
/// </summary>
[Serializable]
public class TableUpgrade
{
    const string TAB_FILE = "upgrade";
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// With suffix "_b", asks the bundle for "upgrade_b" and then "upgrade"; the null check covers
    /// a LoadAsset that still fails.
    /// </summary>
    public static List<TableUpgrade> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableUpgrade>(t.text);
    }

    /// <summary>
    /// Makes a second Resources.Load with the plain name only when the suffixed one returns null;
    /// filePath must end with a separator.
    /// </summary>
    public static List<TableUpgrade> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableUpgrade>(t.text);
    }

    /// <summary>
    /// Exact-key lookup, suffixed first, then plain; the error names the plain key that was
    /// missing.
    /// </summary>
    public static List<TableUpgrade> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableUpgrade>(tableContent);
    }

    public int id;
    public int itemId;
    public string Notes;
    public string Name;
    public bool show;
    public int Level;
    public int type;
    public int target;
    public int[] targetCooks;
    public int[] targetFoods;
    public string Image;
    public int Offset;
    public int costCoin;
    public int costMedal;
    public int foodPrice;
    public int capacity;
    public int outputCount;
    public int cookTime;
    public int cookedTime;
    public int burnTime;
    public int rankOrder;
}
