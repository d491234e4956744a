/*
 * Holds one "resources" row, with an id, string fields dir, group and bundleName, an int mapId and
 * the bool flags inApp and preload. It also loads the whole table from a bundle, Resources or a
 * name-to-text dictionary. Each loader prefers "resources" plus the suffix and uses "resources"
 * otherwise, then hands the text to JsonHelper.FromListJson. Both names missing means an error log
 * and a null result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableResources
{
    private static string TAB_FILE = "resources";

    public int id;
    public string dir;
    public string group;
    public string bundleName;
    public bool inApp;
    public int mapId;
    public bool preload;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableResources> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        if(!bundle.Contains(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
        }
        // LoadAsset returns null for an absent asset, so this line is safe to reach even after an
        // unchecked fallback.
        TextAsset text = bundle.LoadAsset(tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableResources>(text.text);
    }
    
    public static List<TableResources> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // A typical call passes a prefix ending in "/", so "Tables/" gives "Tables/resources" plus
        // the suffix.
        TextAsset text = Resources.Load(filePath + tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            tabFilePath = GetInstanceFile();

            text = Resources.Load(filePath + tabFilePath, typeof(TextAsset)) as TextAsset;
            // Reaching this line with null means both the suffixed path and the plain path are
            // missing.
            if (text == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableResources>(text.text);
    }

    public static List<TableResources> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        // The key here is the table name itself, so the dictionary needs "resources" or
        // "resources"+suffix as an entry.
        return JsonHelper.FromListJson<TableResources>(assets[tabFilePath]);
    }
}
