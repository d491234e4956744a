/*
 * Describes one "rounds" row and loads the whole table as a list. The row holds an IntRegion named
 * levelRegion, int counts and ids, an int array tasks and a title. There are three sources, an
 * AssetBundle, a Resources path prefix and a dictionary of table texts, and each resolves "rounds"
 * plus the suffix before "rounds". Whatever text is found goes to JsonHelper.FromListJson. A table
 * found under neither name produces an error log and a null result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableRounds
{
    private static string TAB_FILE = "rounds";

    public int id;
    /// <summary>
    /// IntRegion has to be serializable for this field to be read with the row.
    /// </summary>
    public IntRegion levelRegion;
    public int unlockCount;
    public int mapId;
    public int worldId;
    public int[] tasks;
    public string title;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableRounds> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        if(!bundle.Contains(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
        }
        // The cast with "as" turns a non-text asset into null, sending it to the same error branch
        // as a missing one.
        TextAsset text = bundle.LoadAsset(tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableRounds>(text.text);
    }
    
    public static List<TableRounds> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        TextAsset text = Resources.Load(filePath + tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            tabFilePath = GetInstanceFile();

            // The suffixed Resources path has already failed when execution gets here.
            text = Resources.Load(filePath + tabFilePath, typeof(TextAsset)) as TextAsset;
            if (text == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableRounds>(text.text);
    }

    public static List<TableRounds> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        // Only a key confirmed by ContainsKey reaches this indexer.
        return JsonHelper.FromListJson<TableRounds>(assets[tabFilePath]);
    }
}
