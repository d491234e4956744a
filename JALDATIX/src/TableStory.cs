/*
 * Holds one "story" row and loads the table as a list from a bundle, Resources or a name-to-text
 * dictionary. The row has an id, a storyId, int position and strings for role, pose, animation and
 * text. Every loader takes its name from TAB_FILE through GetInstanceFile, adds the suffix, and
 * falls back to the plain name. Each returns JsonHelper.FromListJson's result, or null after
 * logging "TextAsset Error:" when the table is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TableStory
{
    private static string TAB_FILE = "story";

    public int id;
    public int storyId;
    public string note;
    public string role;
    public string pose;
    public string animation;
    public int position;
    public string text;
    public string note2;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableStory> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // A suffix such as "_x" looks for "story_x", and a bundle without it quietly loads
        // "story".
        if(!bundle.Contains(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
        }
        TextAsset text = bundle.LoadAsset(tabFilePath, typeof(TextAsset)) as TextAsset;

        if (text == null)
        {
            // The message names only "story", whichever name was actually attempted.
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableStory>(text.text);
    }
    
    public static List<TableStory> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // filePath must end with a separator, because it is glued straight onto "story".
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
        return JsonHelper.FromListJson<TableStory>(text.text);
    }

    public static List<TableStory> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string tabFilePath = GetInstanceFile() + ABTestSuffix;
        // Dictionary keys stand in for asset names, so the same suffix-first order applies.
        if(!assets.ContainsKey(tabFilePath))
        {
            tabFilePath = GetInstanceFile();
            if (!assets.ContainsKey(tabFilePath))
            {
                Debug.LogError("TextAsset Error:" + tabFilePath);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableStory>(assets[tabFilePath]);
    }
}
