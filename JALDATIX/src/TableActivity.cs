/*
 * Holds one row of the activity table and loads all rows as a list. Each LoadTable overload looks
 * for "activity" followed by an optional suffix and uses the plain "activity" asset when the
 * suffixed one is missing. The three overloads read from an AssetBundle, a Resources path, or a
 * name-to-JSON dictionary. They return null after logging an error when nothing is found, and
 * otherwise return the list parsed by JsonHelper.FromListJson.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableActivity
{
    private const string TAB_FILE = "activity"; // 类名.json

    public int id;
    public int type;
    public string note;
    public int open;
    public int activityType;

    public int openLimit;
    public int minVer;
    public string begin;
    public string end;
    public string displayEnd;
    public int entranceId;
    public int popType;
    public int redPointPhase;
    public string name;
    public string darkImg;
    public string lightImg;
    public string args;
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// The bundle is checked with Contains for the suffixed name only; a missing base asset is
    /// caught by the null check on LoadAsset.
    /// </summary>
    public static List<TableActivity> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // 添加a并测试的后缀失败，加载保底程序结构
        if (!bundle.Contains(fileName))
        {
            fileName = GetInstanceFile();
        }
        TextAsset tableJson = bundle.LoadAsset<TextAsset>(fileName);
        if (tableJson == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableActivity>(tableJson.text);
    }
    /// <summary>
    /// Resources.Load gets filePath and the name joined directly, so filePath has to carry its own
    /// trailing separator.
    /// </summary>
    public static List<TableActivity> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        TextAsset tableJson = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset));
        if (tableJson == null)
        {
            fileName = GetInstanceFile();
            tableJson = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset));
            if (tableJson == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableActivity>(tableJson.text);
    }
    /// <summary>
    /// Both names are checked with ContainsKey before the indexer is used, so a missing entry ends
    /// in the logged null rather than an exception.
    /// </summary>
    public static List<TableActivity> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableActivity>(assets[fileName]);
    }
}
