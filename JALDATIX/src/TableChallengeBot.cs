/*
 * Describes one challenge bot: ranges for its service time, customers served, coins, food kinds
 * and levels passed, plus reward ids for first and second place. It loads all bots as a list. Rows
 * are found through the same suffix-then-plain name lookup as the other table loaders, and a
 * lookup that finds nothing yields null after an error log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//bot的生成和奖励表
[Serializable]
public class TableChallengeBot
{
    private const string TAB_FILE = "challengebot";

    /// <summary>
    /// Referenced by botId in the challengemapbot table, which names this table as its source.
    /// </summary>
    public int id; //【BotId】
    public IntRegion servePeriod; //【服务时间】
    public IntRegion serveCustomerNum; //【服务顾客数】
    public IntRegion getCoinNum; //【获得金币数】
    public IntRegion serveFoodNum; //【服务食物种类】
    public IntRegion passLevelNum; //【通过关卡数】
    public int firstRewardId; //【第一名奖励】
    public int secondRewardId; //【第二名奖励】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableChallengeBot> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName)) {
            fileName = GetInstanceFile();
        }
        // This line is reached for both names: when the suffixed asset is absent, fileName has
        // already been reset, so one call serves either case.
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableChallengeBot>(textAsset.text);
    }

    public static List<TableChallengeBot> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableChallengeBot>(textAsset.text);
    }

    /// <summary>
    /// Takes texts that were loaded earlier, keyed by file name; no asset loading happens here.
    /// </summary>
    public static List<TableChallengeBot> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableChallengeBot>(text);
    }

}
