/*
 * Describes one challenge task row (a task type, a target value and an optional duration) and
 * loads the task table as a list. Loading prefers the A/B-suffixed file, falls back to
 * "challengetask" and parses the text with JsonHelper.FromListJson. If no text is found, it logs
 * an error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//挑战赛任务表
[Serializable]
public class TableChallengeTask
{
    /// <summary>
    /// Every overload reuses this base name through GetInstanceFile, so renaming the asset needs a
    /// change to this constant only.
    /// </summary>
    private const string TAB_FILE = "challengetask";

    public int id; //【ID】
    public int taskType; //【任务类型】
    public int target; //【目标值】
    public int duration; //【挑战赛时长(不配置则无时间限制)】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableChallengeTask> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableChallengeTask>(textAsset.text);
    }

    /// <summary>
    /// Resources.Load first looks for the suffixed file under filePath; the second, plain-name load
    /// runs only when that first load returns null.
    /// </summary>
    public static List<TableChallengeTask> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableChallengeTask>(textAsset.text);
    }

    /// <summary>
    /// A missing suffixed key is not an error; only the absence of both keys triggers the log.
    /// </summary>
    public static List<TableChallengeTask> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableChallengeTask>(text);
    }

}
