/*
 * Describes one row of the food table and offers three loaders, from an AssetBundle, from
 * Resources, or from a dictionary of JSON texts, that each parse the full table into a list. Each
 * loader prefers the name with ABTestSuffix appended and falls back to plain "food". When neither
 * is found, it logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class TableFood
{
    const string TAB_FILE = "food";
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// Checks Contains before loading, so a bundle without the suffixed asset reads the plain table
    /// instead.
    /// </summary>
    public static List<TableFood> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableFood>(t.text);
    }

    /// <summary>
    /// Tries filePath + "food" + suffix first, then filePath + "food"; filePath must end with a
    /// separator because it is joined as-is.
    /// </summary>
    public static List<TableFood> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableFood>(t.text);
    }

    /// <summary>
    /// An empty suffix looks up "food" on the first check; the dictionary values must be the JSON
    /// text itself.
    /// </summary>
    public static List<TableFood> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableFood>(tableContent);
    }

    public int id;
    public string notes;
    public string name;
    public int dish;
    public int substitute;
    public int dineType;
    public string audio;
    public string upgradeIcon;
    /// <summary>
    /// Lists of FoodIcon, a nested serializable type filled from the same JSON row.
    /// </summary>
    public List<FoodIcon> orderIcon;
    public List<FoodIcon> scenIcon;
    public string[] prefab;
    public int orderSort;
}
