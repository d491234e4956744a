/*
 * Describes one "promotion" row and loads the table as a list. The row holds ids, int flags and
 * timings, an int array platform, and strings such as appId, scheme and url. The three LoadTable
 * overloads differ only in where the text comes from: an AssetBundle, the Resources folder, or a
 * preloaded dictionary. All three try the suffixed table name first and then the plain
 * "promotion". Every failure path logs an error and returns null, and no exception is raised for a
 * missing table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TablePromotion
{
    private static string TAB_FILE = "promotion";

    public int id;
    public int isOpen;
    public string appName;
    public string appId;
    public string scheme;
    public int[] platform;
    public string picture;
    public string url;
    public int level;
    public int priority;
    public int autoOpen;
    public int coolDown;
    public int reward;
    public int coolDownLater;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// The bundle must already be loaded and not null, because the method calls Contains on it
    /// directly.
    /// </summary>
    public static List<TablePromotion> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        if(!bundle.Contains(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
        }
        // The "as TextAsset" cast turns an asset of another type into null, which then takes the
        // same error path as a missing asset.
        TextAsset text = bundle.LoadAsset(tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TablePromotion>(text.text);
    }
    
    /// <summary>
    /// filePath is a prefix, not a folder argument. "Config/" with suffix "" loads
    /// "Config/promotion".
    /// </summary>
    public static List<TablePromotion> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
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
        return JsonHelper.FromListJson<TablePromotion>(text.text);
    }

    public static List<TablePromotion> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        if(!assets.ContainsKey(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
            if (!assets.ContainsKey(tabFilePath))
            {
                Debug.LogError("TextAsset Error:" + tabFilePath);
                return null;
            }
        }
        // Only an existing key reaches this line, because a missing plain key has already returned
        // null.
        return JsonHelper.FromListJson<TablePromotion>(assets[tabFilePath]);
    }
}
