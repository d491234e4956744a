/*
 * Holds one row of the "map" table and loads the whole table as a list from one of three sources:
 * an AssetBundle, the Resources folder, or a dictionary of table texts keyed by name. Every loader
 * first tries the table name plus the given suffix and falls back to the bare name. It then hands
 * the found text to JsonHelper.FromListJson. When neither name is found, the loader logs
 * "TextAsset Error:" and returns null instead of throwing, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableMap
{
    private static string TAB_FILE = "map";

    public int id;
    public string notes;
    public string name;
    public string desc;
    public string mapData;
    public string assetsPah;
    public string bgm;
    public string unlockImage;
    public string unlockNextMapImage;
    public int waiter;
    public string upgradeGroup;
    public string upgradeBundle;
    public string upgradeAtlas;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableMap> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // Only the suffixed name is tested here. For the fallback, the check below catches a
        // bundle that lacks "map" as well, because LoadAsset gives null for a missing asset.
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
        return JsonHelper.FromListJson<TableMap>(text.text);
    }
    
    public static List<TableMap> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // filePath is joined with no separator, so it must carry its own trailing slash: "Tables/"
        // + "map" + "_b" gives "Tables/map_b", while "Tables" would give "Tablesmap_b".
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
        return JsonHelper.FromListJson<TableMap>(text.text);
    }

    public static List<TableMap> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        if(!assets.ContainsKey(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
            // The second lookup decides the result. With suffix "_b", a dictionary holding only
            // "map" resolves here, and one holding neither name returns null.
            if (!assets.ContainsKey(tabFilePath))
            {
                Debug.LogError("TextAsset Error:" + tabFilePath);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableMap>(assets[tabFilePath]);
    }
}
