/*
 * Describes one chef level with its cumulative experience and its coin, gem and daily chest
 * rewards, and loads the level table as a list. The three overloads read from an AssetBundle, from
 * Resources or from texts loaded earlier. Each chooses the suffixed file first and the plain
 * "cheflevel" second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//厨师等级，程序控制显示
[Serializable]
public class TableChefLevel
{
    private const string TAB_FILE = "cheflevel";

    public int id; //【等级】
    /// <summary>
    /// This is a running total, so the value for a level already includes the experience of every
    /// earlier level, not just the step from the previous one.
    /// </summary>
    public int exp; //【累计经验】
    public int coins; //【金币奖励】
    public int gems; //【钻石奖励】
    public int dailyBonus; //【每日宝箱】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableChefLevel> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName)) {
            fileName = GetInstanceFile();
        }
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableChefLevel>(textAsset.text);
    }

    /// <summary>
    /// filePath must carry its own trailing slash, because the name is appended to it directly.
    /// </summary>
    public static List<TableChefLevel> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        TextAsset textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            fileName = GetInstanceFile();
            textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableChefLevel>(textAsset.text);
    }

    public static List<TableChefLevel> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        // The indexer finds the key here because one of the two ContainsKey checks passed for this
        // exact name.
        string text = assets[fileName];
        return JsonHelper.FromListJson<TableChefLevel>(text);
    }

}
