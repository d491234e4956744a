/*
 * Describes one row of the cooker table and loads the whole table as a list from JSON text held in
 * an AssetBundle, under Resources, or in a name-to-text dictionary. Every loader first tries the
 * table name with ABTestSuffix appended and falls back to the plain name. When nothing is found,
 * it logs an error and returns null, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Serializable with public fields, the layout Unity's JSON serialization fills by matching field
/// names to keys.
/// </summary>
[Serializable]
public class TableCooker
{
    const string TAB_FILE = "cooker";
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// With suffix "_b", checks "cooker_b" in the bundle and falls back to "cooker"; the empty
    /// default ends up loading "cooker" directly.
    /// </summary>
    public static List<TableCooker> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableCooker>(t.text);
    }

    /// <summary>
    /// filePath is joined to the name as-is, so it needs a trailing separator; a missing suffixed
    /// file triggers a second Resources.Load of the plain name.
    /// </summary>
    public static List<TableCooker> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableCooker>(t.text);
    }

    /// <summary>
    /// Keys must match the table name exactly; the error message names the fallback key, not the
    /// suffixed one.
    /// </summary>
    public static List<TableCooker> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableCooker>(tableContent);
    }

    public int id;
    public string notes;
    public int[] methods;
    public int[] weights;
    public string prefab;
    public int progress;
    public int unlocklevelId;
    public int group;
    public string soundBegan;
    public string soundWorking;
    public string soundEnded;
    public string soundBurnt;
    public int role_direction;
}
