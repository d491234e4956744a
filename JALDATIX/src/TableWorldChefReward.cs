/*
 * Describes a world chef reward row with a stage, a start and end order count, a reward id and a
 * box type, and loads the "worldchefreward" table as a list. Each of the three LoadTable overloads
 * resolves the suffixed name first and the plain name second. When nothing is found it logs and
 * returns null; otherwise JsonHelper.FromListJson parses the text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableWorldChefReward // worldChefReward.xml
{
    private const string TAB_FILE                               = "worldchefreward";
    public int id; //ID
    public int stage; //地图ID
    public string notes; //备注
    public int start; //开始下单
    public int end; //结束下单
    public int rewardId; //开始条件
    public int boxType; //宝箱类型

    public static string GetInstanceFile()
    {
        return TAB_FILE;

    }




    public static List<TableWorldChefReward> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // The fallback happens before any load, so at most one LoadAsset call is made, unlike the
        // Resources overload, which may load twice.
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();

        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableWorldChefReward>(textAsset.text);
    }
    public static List<TableWorldChefReward> LoadTable(string filePath, string ABTestSuffix = "")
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

        return JsonHelper.FromListJson<TableWorldChefReward>(textAsset.text);
    }
    public static List<TableWorldChefReward> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;

        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                // By this point fileName has been reset to the plain name, so this log shows the
                // same name the other two overloads print.
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableWorldChefReward>(assets[fileName]);
    }
}
