/*
 * Describes one issue option on the feedback page (a type plus a display description) and loads
 * the option list. Rows come from an AssetBundle, from Resources or from a text dictionary. Each
 * source is tried for the suffixed "contactusissue" file first, then the plain one, and a null
 * return means neither was found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//设置中的反馈页的问题选项列表，有新问题或者不需要的问题可自行配置，程序无需做修改
[Serializable]
public class TableContactUsIssue
{
    private const string TAB_FILE = "contactusissue";

    public int id; //【ID】
    public int type; //【类型】
    public string uiDesc; //【描述】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    /// <summary>
    /// With an empty ABTestSuffix both names are "contactusissue", so the Contains check and the
    /// fallback change nothing.
    /// </summary>
    public static List<TableContactUsIssue> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableContactUsIssue>(textAsset.text);
    }

    public static List<TableContactUsIssue> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        TextAsset textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        // A null here covers both a missing resource and one that is not a TextAsset.
        if (textAsset == null) {
            fileName = GetInstanceFile();
            textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableContactUsIssue>(textAsset.text);
    }

    public static List<TableContactUsIssue> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                // The error goes to the Unity console, and the caller receives null, not an empty
                // list.
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        string text = assets[fileName];
        return JsonHelper.FromListJson<TableContactUsIssue>(text);
    }

}
