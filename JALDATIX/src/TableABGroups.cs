/*
 * Holds one row of the abgroups table and loads the whole table as a list from one of three
 * sources: an AssetBundle, a Resources folder path, or a dictionary of asset names to JSON text.
 * Each LoadTable overload first tries "abgroups" plus the given suffix and falls back to the plain
 * name when that is absent. It logs an error and returns null when neither name is found, and
 * otherwise parses the text with JsonHelper.FromListJson.
 */
using System.Collections.Generic;
using UnityEngine;

// g = group
[System.Serializable]
public class TableABGroups
{
    /// <summary>
    /// Base asset name; every loader appends the optional suffix to it before falling back to it
    /// alone.
    /// </summary>
    private const string TAB_FILE = "abgroups"; // 类名.json

    public int id;
    public int gV;
    public string g;
    public List<MapGroup> mapGroups;
    public List<CommonGroup> commonGroups;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// With suffix "_b" the bundle is asked for "abgroups_b" first. Only Contains is checked before
    /// the fallback, so a missing base asset shows up as a null LoadAsset result, which is logged.
    /// </summary>
    public static List<TableABGroups> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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

        return JsonHelper.FromListJson<TableABGroups>(tableJson.text);
    }
    public static List<TableABGroups> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableABGroups>(tableJson.text);
    }
    public static List<TableABGroups> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableABGroups>(assets[fileName]);
    }
}
