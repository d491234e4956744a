/*
 * Defines a world task row with a description, a reward, a counter key, a flag, icon colors, an
 * icon name and an icon item count, and loads the "worldtask" table as a list. The loaders read
 * from an AssetBundle, a Resources path or a dictionary. Each tries the ABTestSuffix variant
 * before the plain name, and logs and returns null when both are missing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableWorldTask // worldTask.xml
{
    private const string TAB_FILE                               = "worldtask";
    public int id; //id
    public string notes; //备注
    public string desc; //描述
    public int reward; //奖励
    public int keys; //计数key
    public int flag; //是否上交
    public string[] iconColors; //icon上的颜色列表
    public string icon; //icon上的菜名图片名字
    public int iconNum; //icon上物品个数

    public static string GetInstanceFile()
    {
        return TAB_FILE;

    }




    public static List<TableWorldTask> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // Appending an empty suffix leaves the plain name, so the Contains check and fallback then
        // resolve to the same asset.
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();

        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableWorldTask>(textAsset.text);
    }
    public static List<TableWorldTask> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;

        // When this first load succeeds, the plain-named asset is never touched, so a suffixed
        // table fully replaces the default rather than merging with it.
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

        return JsonHelper.FromListJson<TableWorldTask>(textAsset.text);
    }
    public static List<TableWorldTask> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableWorldTask>(assets[fileName]);
    }
}
