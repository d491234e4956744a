/*
 * Defines a world chef row holding three second counts (up, middle, down) and loads the
 * "worldchef" table as a list from a bundle, Resources or a dictionary of texts. All three loaders
 * prefer the ABTestSuffix variant, fall back to the plain name, and log and return null when no
 * table text is found.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableWorldChef // worldChef.xml
{
    private const string TAB_FILE                               = "worldchef";
    public int id; //ID
    public string notes; //备注
    public int up; //刷新时间上限（秒）
    public int middle; //刷新时间中间点（秒）
    public int down; //刷新时间下线（秒）

    public static string GetInstanceFile()
    {
        return TAB_FILE;

    }




    public static List<TableWorldChef> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();

        // The name chosen above is not rechecked here. If even the plain asset is absent,
        // LoadAsset's null result is handled by the check that follows.
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableWorldChef>(textAsset.text);
    }
    public static List<TableWorldChef> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;

        // Both Resources attempts use the same filePath prefix; only the file name part changes
        // between the suffixed and plain tries.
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

        return JsonHelper.FromListJson<TableWorldChef>(textAsset.text);
    }
    public static List<TableWorldChef> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableWorldChef>(assets[fileName]);
    }
}
