/*
 * Describes one "propsshop" row, which pairs a propsId with an amount and an int price, and loads
 * the whole table as a list. The three overloads take an AssetBundle, a Resources path prefix or a
 * dictionary of table texts. Each one tries "propsshop" plus the suffix before the plain name.
 * None of them throws for a missing table: they log "TextAsset Error:" and return null, which
 * callers have to handle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TablePropsShop
{
    /// <summary>
    /// Every loader reads this table name through GetInstanceFile.
    /// </summary>
    private static string TAB_FILE = "propsshop";

    public int id;
    public string note;
    public int propsId;
    public int amount;
    public int price;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TablePropsShop> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // The fallback name is not tested with Contains, so a bundle without either asset is
        // caught by the null check after LoadAsset.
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
        return JsonHelper.FromListJson<TablePropsShop>(text.text);
    }
    
    public static List<TablePropsShop> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // filePath is concatenated directly, so "Data/" + "propsshop" works but "Data" would look
        // for "Datapropsshop".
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
        return JsonHelper.FromListJson<TablePropsShop>(text.text);
    }

    public static List<TablePropsShop> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        // For example, suffix "_b" with keys {"propsshop"} falls back and parses the "propsshop"
        // text.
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
        return JsonHelper.FromListJson<TablePropsShop>(assets[tabFilePath]);
    }
}
