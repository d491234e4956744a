/*
 * Holds one task-rule row, made up of an id, a task type string and descriptive notes, and reads
 * the "taskrule" table as a list from a bundle, a Resources path or a dictionary of texts. Each
 * source is checked for the suffixed name before the plain one. A missing table is logged and
 * returned as null, so callers must handle a null list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableTaskRule // taskRule.xml
{
    private const string TAB_FILE                               = "taskrule";
    public int id; //id
    public string note;
    public string taskType; //任务类型
    public string desc; //描述
    public string note2;

    public static string GetInstanceFile()
    {
        return TAB_FILE;

    }




    public static List<TableTaskRule> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // With ABTestSuffix left at its default, fileName already equals the plain name, and the
        // fallback just repeats the same lookup.
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();

        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            // The log names the base file even when a suffixed name was tried first, so the
            // message does not show which variant was requested.
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableTaskRule>(textAsset.text);
    }
    public static List<TableTaskRule> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;

        TextAsset textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            fileName = GetInstanceFile();
            textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableTaskRule>(textAsset.text);
    }
    public static List<TableTaskRule> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableTaskRule>(assets[fileName]);
    }
}
