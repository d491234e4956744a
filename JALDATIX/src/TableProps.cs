/*
 * Holds one "props" row and loads the table from a bundle, Resources or a dictionary. Besides ints
 * and strings, the row has a float price and a limit field of type MapLevel, which has to be
 * serializable for a row to carry it. Each loader resolves the name as "props" plus the suffix, or
 * "props" alone when that is absent. It then passes the text to JsonHelper.FromListJson, and it
 * returns null after logging when nothing is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableProps
{
    /// <summary>
    /// This is the single place the table name comes from. Every loader below reads it through
    /// GetInstanceFile.
    /// </summary>
    private static string TAB_FILE = "props";

    public int id;
    public string name;
    public string note;
    public int value;
    public MapLevel limit;
    public int initial;
    public int amount;
    public int priceType;
    public float price;
    public string logName;
    public string icon;
    public string grayIcon;
    public string tips;
    public string title;
    public string description;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableProps> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // A suffix such as "_v2" makes the loader look for "props_v2". A bundle built without that
        // variant quietly loads "props".
        if(!bundle.Contains(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
        }
        TextAsset text = bundle.LoadAsset(tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            // The log always names "props", even when a suffixed name was the one tried.
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableProps>(text.text);
    }
    
    public static List<TableProps> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        TextAsset text = Resources.Load(filePath + tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            // This second Resources.Load is reached only after the suffixed path has failed.
            tabFilePath = GetInstanceFile();

            text = Resources.Load(filePath + tabFilePath, typeof(TextAsset)) as TextAsset;
            if (text == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableProps>(text.text);
    }

    public static List<TableProps> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableProps>(assets[tabFilePath]);
    }
}
