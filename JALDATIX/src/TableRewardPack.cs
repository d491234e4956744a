/*
 * Holds one "rewardpack" row and loads the table from a bundle, Resources or a dictionary. The row
 * has an id, a note, int times and type, and a List of IdWeight named weights. Each loader looks
 * for "rewardpack" plus the suffix, then for plain "rewardpack". It passes whatever text it finds
 * to JsonHelper.FromListJson, and it logs and returns null when neither name exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableRewardPack
{
    private static string TAB_FILE = "rewardpack";

    public int id;
    public string note;
    public int times;
    public int type;
    /// <summary>
    /// IdWeight must be serializable for this list to be filled from the table text.
    /// </summary>
    public List<IdWeight> weights;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableRewardPack> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // Only the suffixed name is tested with Contains. A bundle holding neither name reaches
        // the null check below.
        if(!bundle.Contains(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
        }
        TextAsset text = bundle.LoadAsset(tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableRewardPack>(text.text);
    }
    
    public static List<TableRewardPack> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // For example, prefix "Cfg/" with suffix "_a" loads "Cfg/rewardpack_a" first, then
        // "Cfg/rewardpack".
        TextAsset text = Resources.Load(filePath + tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            tabFilePath = GetInstanceFile();

            text = Resources.Load(filePath + tabFilePath, typeof(TextAsset)) as TextAsset;
            if (text == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableRewardPack>(text.text);
    }

    public static List<TableRewardPack> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        if(!assets.ContainsKey(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
            // This check stops the indexer below from throwing on a dictionary missing both names.
            if (!assets.ContainsKey(tabFilePath))
            {
                Debug.LogError("TextAsset Error:" + tabFilePath);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableRewardPack>(assets[tabFilePath]);
    }
}
