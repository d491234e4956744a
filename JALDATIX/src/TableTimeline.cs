/*
 * Describes one row of the timeline table, an id and a list of LevelTimelineItem entries, and
 * loads the whole table from JSON in an AssetBundle, under Resources, or in a name-to-text
 * dictionary. Each loader prefers "timeline" plus ABTestSuffix and falls back to "timeline". A
 * missing table logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class TableTimeline
{
    const string TAB_FILE = "timeline";
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// Falls back to the plain name when the bundle lacks the suffixed asset.
    /// </summary>
    public static List<TableTimeline> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableTimeline>(t.text);
    }

    /// <summary>
    /// Tries filePath + "timeline" + suffix, then filePath + "timeline"; filePath is joined without
    /// adding a separator.
    /// </summary>
    public static List<TableTimeline> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableTimeline>(t.text);
    }

    /// <summary>
    /// Uses exact key lookups in the suffixed-then-plain order of the other loaders.
    /// </summary>
    public static List<TableTimeline> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableTimeline>(tableContent);
    }

    public int id;
    /// <summary>
    /// Each element is a LevelTimelineItem with a time, a customerType and an array of food ids,
    /// filled from nested JSON.
    /// </summary>
    public List<LevelTimelineItem> leveltimelineitems;
}
