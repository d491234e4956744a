/*
 * Links challenge maps to bots. Each row pairs one mapId with one botId, so a map with three bots
 * needs three rows. The table loads as a list through the bundle, Resources or dictionary
 * overloads, which try the suffixed name before the plain one and return null when neither exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//挑战赛地图出现的bot
[Serializable]
public class TableChallengeMapBot
{
    private const string TAB_FILE = "challengemapbot";

    public int id; //【ID】
    public int mapId; //【地图ID】
    /// <summary>
    /// Must match an id in the challengebot table that TableChallengeBot loads.
    /// </summary>
    public int botId; //【BotId({AssetFile:challengebot},)】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    /// <summary>
    /// If neither name is in the bundle, LoadAsset is still called with the plain name, and the
    /// null result is logged.
    /// </summary>
    public static List<TableChallengeMapBot> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableChallengeMapBot>(textAsset.text);
    }

    public static List<TableChallengeMapBot> LoadTable(string filePath, string ABTestSuffix = "")
    {
        // With filePath "Data/" and suffix "_t", the loads go to "Data/challengemapbot_t" and then
        // to "Data/challengemapbot".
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
        return JsonHelper.FromListJson<TableChallengeMapBot>(textAsset.text);
    }

    public static List<TableChallengeMapBot> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                // The logged name is the plain one, since fileName was reset just before.
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        string text = assets[fileName];
        return JsonHelper.FromListJson<TableChallengeMapBot>(text);
    }

}
