/*
 * Holds one row of the achievement table and loads the table as a list of rows. The three
 * LoadTable overloads differ only in where the JSON text comes from: an AssetBundle, a Resources
 * path, or an in-memory dictionary. Each one resolves the asset name the same way: "achievement"
 * plus an optional suffix, then the plain name. The text is parsed with JsonHelper.FromListJson.
 * When no text is found, the method logs an error and returns null instead of an empty list, so
 * callers must check for null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableAchievement
{
    private const string TAB_FILE = "achievement"; // 类名.json

    public int id;
    /// <summary>
    /// 任务id
    /// </summary>
    public int taskId;
    /// <summary>
    /// 说明
    /// </summary>
    public string note;
    /// <summary>
    /// 提示名
    /// </summary>
    public string name;
    /// <summary>
    /// 图标
    /// </summary>
    public string icon;
    /// <summary>
    /// 描述
    /// </summary>
    public string note2;
    /// <summary>
    /// 等级限制
    /// </summary>
    public int limit;
    /// <summary>
    /// 等级限制
    /// </summary>
    public MapLevel limitInfo;
    /// <summary>
    /// 几阶段
    /// </summary>
    public int[] targets;
    /// <summary>
    /// 奖励钻石
    /// </summary>
    public int[] rewardDiamonds;
    /// <summary>
    /// 奖励金币
    /// </summary>
    public int[] rewardCoins;
    /// <summary>
    /// 是否可以显示
    /// </summary>
    public int canShow;
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// The unsuffixed name is used only when the bundle does not contain the suffixed one. If the
    /// chosen asset cannot be loaded as a TextAsset, the result is null.
    /// </summary>
    public static List<TableAchievement> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // 添加a并测试的后缀失败，加载保底程序结构
        if (!bundle.Contains(fileName))
        {
            fileName = GetInstanceFile();
        }
        TextAsset tableJson = bundle.LoadAsset<TextAsset>(fileName);
        if (tableJson == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableAchievement>(tableJson.text);
    }
    /// <summary>
    /// filePath is joined to the name with no separator, so it must end with one. For example,
    /// "Tables/" with suffix "_b" gives "Tables/achievement_b", a path under a Resources folder
    /// without extension. A null result from the suffixed load triggers the plain-name load.
    /// </summary>
    public static List<TableAchievement> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        TextAsset tableJson = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset));
        if (tableJson == null)
        {
            fileName = GetInstanceFile();
            tableJson = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset));
            if (tableJson == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableAchievement>(tableJson.text);
    }
    /// <summary>
    /// Keys are asset names and values are raw JSON text. ContainsKey is checked for both names
    /// before indexing, because the dictionary indexer throws on a missing key.
    /// </summary>
    public static List<TableAchievement> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableAchievement>(assets[fileName]);
    }
}
