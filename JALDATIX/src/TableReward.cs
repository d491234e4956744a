/*
 * Describes one "reward" row, made of an id, notes, and a List of RewardProps named rewards, and
 * loads the table as a list of such rows. The three LoadTable overloads read from an AssetBundle,
 * from Resources with a path prefix, or from a dictionary of texts. Each tries "reward" plus the
 * suffix first and "reward" second. A miss on both logs an error and returns null rather than an
 * empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableReward
{
    private static string TAB_FILE = "reward";

    public int id;
    public string notes;
    /// <summary>
    /// The RewardProps type has to be serializable for each row to carry this list.
    /// </summary>
    public List<RewardProps> rewards;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableReward> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // Suffix "" makes both names "reward", so the fallback changes nothing.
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
        return JsonHelper.FromListJson<TableReward>(text.text);
    }
    
    public static List<TableReward> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // The explicit TextAsset type filters out other asset kinds stored at the same path.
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
        return JsonHelper.FromListJson<TableReward>(text.text);
    }

    public static List<TableReward> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // Both keys are checked before the indexer, so this loader never hits a missing key.
        if(!assets.ContainsKey(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
            if (!assets.ContainsKey(tabFilePath))
            {
                Debug.LogError("TextAsset Error:" + tabFilePath);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableReward>(assets[tabFilePath]);
    }
}
