/*
 * Models a world row, holding a maps int array along with asset, icon, background and music names,
 * and loads the "world" table as a list. Each LoadTable overload looks up the ABTestSuffix variant
 * first and then the plain name. It logs and returns null when neither is present; otherwise it
 * passes the text to JsonHelper.FromListJson.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableWorld // world.xml
{
    private const string TAB_FILE                               = "world";
    public int id; //ID
    public string notes; //编辑备注
    public int[] maps; //关卡
    public string assetPath; //资源路径
    public string nameKey; //名字
    public string iconName; //图标名
    public string bgName; //背景名
    public int levelNum; //迷你店长关卡数量
    public string bgm; //背景音乐

    public static string GetInstanceFile()
    {
        return TAB_FILE;

    }




    public static List<TableWorld> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // Example: suffix "_x" gives "world_x". If the bundle lacks that name, "world" is loaded
        // instead, and a missing "world" is caught by the null check below.
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();

        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableWorld>(textAsset.text);
    }
    public static List<TableWorld> LoadTable(string filePath, string ABTestSuffix = "")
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

        return JsonHelper.FromListJson<TableWorld>(textAsset.text);
    }
    public static List<TableWorld> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableWorld>(assets[fileName]);
    }
}
