/*
 * Describes one customer type and loads all customer rows as a list. Each row holds patience
 * settings, patience arrays, queue speed, an avatar range and an opening line. The loaders try the
 * A/B-suffixed name first and "customer" second and parse any text they find through
 * JsonHelper.FromListJson. If nothing is found, they log an error and return null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//顾客表
[Serializable]
public class TableCustomer
{
    private const string TAB_FILE = "customer";

    public int id; //【ID】
    public string note; //【备注】
    public int type; //【顾客类型】
    /// <summary>
    /// defaultPatience and maxPatience are separate values, and nothing in this class keeps the
    /// default below the maximum, so the table data has to.
    /// </summary>
    public int defaultPatience; //【默认耐心值】
    public int maxPatience; //【耐心值上限】
    /// <summary>
    /// These three float arrays are taken from the table as they stand; their lengths are not
    /// checked against each other here.
    /// </summary>
    public float[] decPatience; //【耐心值消耗】
    public float[] patientRewards; //【耐心阶值】
    public float[] patientSteps; //【耐心等级】
    /// <summary>
    /// The label gives the unit as milliseconds per pixel, so a larger number means slower
    /// movement.
    /// </summary>
    public int speed; //【排队移动速度(毫秒/像素)】
    public int addPatience; //【增加的耐心】
    public int[] avatars; //【头像范围】
    public string slogan; //【前置对白】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableCustomer> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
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
        return JsonHelper.FromListJson<TableCustomer>(textAsset.text);
    }

    public static List<TableCustomer> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableCustomer>(textAsset.text);
    }

    public static List<TableCustomer> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableCustomer>(text);
    }

}
