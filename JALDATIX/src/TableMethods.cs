/*
 * Describes one row of the methods table and loads the whole table as a list from JSON in an
 * AssetBundle, under Resources, or in a name-to-text dictionary. Each loader tries "methods" plus
 * ABTestSuffix first and falls back to plain "methods". A table that cannot be found is logged and
 * yields null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Serializable with public fields, so JSON parsing fills each row by field name.
/// </summary>
[Serializable]
public class TableMethods
{
    const string TAB_FILE = "methods";
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// A bundle lacking the suffixed asset falls back to the plain name before LoadAsset; the error
    /// log names the plain table.
    /// </summary>
    public static List<TableMethods> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableMethods>(t.text);
    }

    /// <summary>
    /// Retries Resources.Load with the plain name when the suffixed one is missing; filePath needs
    /// its trailing separator.
    /// </summary>
    public static List<TableMethods> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableMethods>(t.text);
    }

    /// <summary>
    /// Looks up the suffixed key, then the plain key; the error reports whichever name was tried
    /// last.
    /// </summary>
    public static List<TableMethods> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableMethods>(tableContent);
    }

    public int id;
    public string notes;
    public int type;
    public int cookTime;
    /// <summary>
    /// Several fields here are int arrays, so the JSON supplies lists for them.
    /// </summary>
    public int[] cookedTime;
    public int burnTime;
    public int[] inputs;
    public int material;
    public int outputs;
    public int outputCount;
    public int nextId;
    public int OpenLevel;
    public int[] subMethods;
    public int showOutput;
}
