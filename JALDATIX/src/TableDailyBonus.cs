/*
 * Describes one daily bonus entry for a given day, with a bonus type, item ids, reward amounts and
 * replacement art, and loads the entries as a list. The loaders use the A/B-suffixed file when it
 * exists and otherwise "dailybonus". They report a missing table by logging an error and returning
 * null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//每日奖励
[Serializable]
public class TableDailyBonus
{
    private const string TAB_FILE = "dailybonus";

    public int id; //【ID】
    public int day; //【天数】
    public int bonusClass; //【奖励类型】
    /// <summary>
    /// props, reward and icon are independent arrays, and this class does not compare their
    /// lengths.
    /// </summary>
    public int[] props; //【道具ID】
    public int[] reward; //【奖励数量】
    public string[] icon; //【美术替换图】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    /// <summary>
    /// Suffix "_v2" gives "dailybonus_v2" first; a bundle that lacks it is asked for "dailybonus"
    /// instead.
    /// </summary>
    public static List<TableDailyBonus> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableDailyBonus>(textAsset.text);
    }

    public static List<TableDailyBonus> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableDailyBonus>(textAsset.text);
    }

    /// <summary>
    /// Parses texts already held in memory, keyed by file name, with no Unity asset loading
    /// involved.
    /// </summary>
    public static List<TableDailyBonus> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        string text = assets[fileName];
        return JsonHelper.FromListJson<TableDailyBonus>(text);
    }

}
