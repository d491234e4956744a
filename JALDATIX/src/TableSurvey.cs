/*
 * Describes one "survey" row, which holds an id, beginTime and endTime strings, an int rewardId
 * and two key strings, and loads the table from a bundle, Resources or a dictionary. beginTime and
 * endTime stay strings here, and nothing in this class parses them. Each loader tries "survey"
 * plus the suffix and then "survey". It hands the text to JsonHelper.FromListJson, or it logs and
 * returns null when both names are missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableSurvey
{
    private static string TAB_FILE = "survey";

    public int id;
    public string beginTime;
    public string endTime;
    public int rewardId;
    public string subjectKey;
    public string rewardDescKey;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableSurvey> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // The fallback to "survey" is not checked, and a missing plain asset is handled by the
        // null test after LoadAsset.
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
        return JsonHelper.FromListJson<TableSurvey>(text.text);
    }
    
    public static List<TableSurvey> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // Prefix "Tables/" with suffix "" yields "Tables/survey", and that same path is tried
        // again below if this load fails.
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
        return JsonHelper.FromListJson<TableSurvey>(text.text);
    }

    public static List<TableSurvey> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // The suffixed key takes priority whenever the dictionary holds both variants.
        if(!assets.ContainsKey(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
            if (!assets.ContainsKey(tabFilePath))
            {
                Debug.LogError("TextAsset Error:" + tabFilePath);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableSurvey>(assets[tabFilePath]);
    }
}
