/*
 * Describes one "offer" row, which holds an id, several int fields and a productList string array,
 * and loads the table from a bundle, Resources or a name-to-text dictionary. The static TAB_FILE
 * is the only source of the table name, and every loader reads it through GetInstanceFile.
 * Changing it therefore retargets all three loaders at once. Each loader prefers the suffixed
 * variant of the table, uses the plain one otherwise, and returns null with a logged error if both
 * are absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableOffer
{
    private static string TAB_FILE = "offer";

    public int id;
    public string name;
    public int openType;
    public int offerType;
    public int popType;
    public int duration;
    public int limit;
    public int entranceId;
    public string[] productList;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableOffer> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // If "offer" plus the suffix is missing, the plain name is used without a further check.
        // The null test after LoadAsset covers that case.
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
        return JsonHelper.FromListJson<TableOffer>(text.text);
    }
    
    public static List<TableOffer> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // With an empty suffix the first attempt is already "offer", so a miss here repeats the
        // same load in the fallback before giving up.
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
        return JsonHelper.FromListJson<TableOffer>(text.text);
    }

    public static List<TableOffer> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        // The indexer cannot throw here, because one of the two ContainsKey checks has already
        // confirmed this key.
        return JsonHelper.FromListJson<TableOffer>(assets[tabFilePath]);
    }
}
