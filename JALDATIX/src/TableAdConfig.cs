/*
 * Describes one row of the ad configuration table and loads every row as a list from an
 * AssetBundle, a Resources folder or a dictionary of texts that were already read. All three
 * loaders follow one order: try the base name with the A/B test suffix appended, fall back to the
 * plain base name, then pass the JSON text to JsonHelper.FromListJson. When neither name produces
 * text, each loader logs an error and returns null rather than an empty list, so callers must test
 * for null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//广告配置表，程序控制无法看视频时的引导文案以及获取广告倒计时相关设置
[Serializable]
public class TableAdConfig
{
    /// <summary>
    /// Base asset name that the three loaders share through GetInstanceFile.
    /// </summary>
    private const string TAB_FILE = "adconfig";

    public int id; //【ID】
    public string des; //【描述】
    public int type; //【类型】
    public int canShow; //【是否开启ADC】
    public int placeId; //【PlaceId】
    public int limitPerDay; //【每日最大观看次数限制】
    public int showInterval; //【冷却时长】
    public int ignoreInterval; //【忽略广告冷却的等级节点】
    public int levelLimit; //【关卡限制】
    public int bonus; //【产出】
    public int backgroundInterval; //【最小间隔】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableAdConfig> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // With suffix "_b" the first name is "adconfig_b", and a bundle without that asset falls
        // back to "adconfig"; the default empty suffix makes both names the same.
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName)) {
            fileName = GetInstanceFile();
        }
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableAdConfig>(textAsset.text);
    }

    public static List<TableAdConfig> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        TextAsset textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            fileName = GetInstanceFile();
            textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableAdConfig>(textAsset.text);
    }

    public static List<TableAdConfig> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        string text = assets[fileName];
        return JsonHelper.FromListJson<TableAdConfig>(text);
    }

}
