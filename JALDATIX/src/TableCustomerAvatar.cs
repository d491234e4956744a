/*
 * Describes how one customer looks and sounds: asset path, think and eat times, random sound
 * chances, and sounds for appearing and for happy and angry states. It loads the whole table as a
 * list. Loading follows the same suffixed-then-plain name order as the other tables and returns
 * null, with an error log, when neither name is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//顾客表现
[Serializable]
public class TableCustomerAvatar
{
    private const string TAB_FILE = "customeravatar";

    public int id; //【ID】
    public string notes; //【备注】
    public string name; //【名称】
    public string assetsPah; //【资源路径】
    public float thinkTime; //【思考时间】
    public float eatTime; //【吃饭时间】
    public int[] soundProbility; //【随机音效发生概率】
    public string soundShow; //【出现音效】
    public string soundHappy; //【高兴音效】
    public string soundAngry; //【生气音效】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableCustomerAvatar> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName)) {
            fileName = GetInstanceFile();
        }
        // When the suffixed asset exists, the plain one is never read.
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableCustomerAvatar>(textAsset.text);
    }

    /// <summary>
    /// Makes up to two Resources loads: first filePath plus "customeravatar" plus the suffix, then
    /// filePath plus "customeravatar".
    /// </summary>
    public static List<TableCustomerAvatar> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableCustomerAvatar>(textAsset.text);
    }

    public static List<TableCustomerAvatar> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        // The key lookup mirrors the file lookups: suffixed name first, plain name second.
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
        // Only the text chosen above is parsed; the other entry, if present, is ignored.
        string text = assets[fileName];
        return JsonHelper.FromListJson<TableCustomerAvatar>(text);
    }

}
