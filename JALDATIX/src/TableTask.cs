/*
 * Describes a task row, with weight, group, limits and reward amounts, and loads the "task" table
 * as a list. The three LoadTable overloads differ only in where the text comes from: an
 * AssetBundle, a Resources path or an in-memory dictionary. All three share one rule: prefer the
 * ABTestSuffix variant, otherwise use the plain name, and log and return null if nothing is found.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableTask // task.xml
{
    private const string TAB_FILE                               = "task";
    public int id; //id
    public int taskid; //test  id
    public string note; //备注
    public int weight; //权重
    public int group; //任务组
    public string icon; //图标
    public int limit; //迷你店长等级限制
    public MapLevel limitInfo;  //关卡限制
    public string name; //名字
    public string note2; //描述
    public int count; // 次数指标
    public int rewardExp; //gem=1, coin=2, exp=3, dish = 4, customer = 5
    public int rewardCoin; //gem=1, coin=2, exp=3, dish = 4, customer = 5
    public int rewardGem; //gem=1, coin=2, exp=3, dish = 4, customer = 5

    public static string GetInstanceFile()
    {
        return TAB_FILE;

    }




    public static List<TableTask> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();

        // LoadAsset is given the TextAsset type and the result is cast with as. An asset of that
        // name but of another type therefore also ends up null and is reported under the base file
        // name.
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableTask>(textAsset.text);
    }
    public static List<TableTask> LoadTable(string filePath, string ABTestSuffix = "")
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

        return JsonHelper.FromListJson<TableTask>(textAsset.text);
    }
    public static List<TableTask> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;

        // The plain key is tried only when the suffixed key is missing. Text stored under a found
        // key is passed on without any further check.
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableTask>(assets[fileName]);
    }
}
