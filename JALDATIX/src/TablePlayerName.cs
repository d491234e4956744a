/*
 * Holds one "playername" row, made of an id and ten string fields of names and surnames, and loads
 * the whole table as a list. There are three loaders, one for an AssetBundle, one for a Resources
 * path prefix and one for a dictionary of table texts. Each loader builds "playername" plus the
 * suffix, falls back to "playername", and parses the text with JsonHelper.FromListJson. A failed
 * lookup logs an error and yields null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TablePlayerName
{
    /// <summary>
    /// All three loaders get the table name from this field through GetInstanceFile, never from a
    /// literal of their own.
    /// </summary>
    private static string TAB_FILE = "playername";

    public int id;
    public string usName;
    public string usSurname;
    public string jpSurname;
    public string jpName;
    public string krSurname;
    public string krName;
    public string cnSurname;
    public string cnName;
    public string ruName;
    public string frName;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TablePlayerName> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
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
        return JsonHelper.FromListJson<TablePlayerName>(text.text);
    }
    
    public static List<TablePlayerName> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // Passing typeof(TextAsset) makes Resources.Load skip assets of other types at this path.
        // A non-text asset named "playername" therefore still leads to the fallback.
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
        return JsonHelper.FromListJson<TablePlayerName>(text.text);
    }

    public static List<TablePlayerName> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        // Here the dictionary's keys play the role of asset names. With suffix "_jp", the key
        // "playername_jp" wins over "playername" when both exist.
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
        return JsonHelper.FromListJson<TablePlayerName>(assets[tabFilePath]);
    }
}
