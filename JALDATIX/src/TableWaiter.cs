/*
 * Represents a waiter row with a name, a movement speed and an asset path, and loads the "waiter"
 * table list through three LoadTable overloads that share one lookup rule. The suffixed file name
 * is preferred when present, and the plain name is used otherwise. When neither exists, an error
 * is logged and null is returned rather than an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableWaiter // Dictionary/Waiter.xml
{
    private const string TAB_FILE                               = "waiter";
    public int id; //ID
    public string notes; //备注
    public string name; //名称
    public float speed; //移动速度
    public string assetsPah; //资源路径

    public static string GetInstanceFile()
    {
        return TAB_FILE;

    }




    public static List<TableWaiter> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // Contains is checked first, so the suffixed variant is loaded only when this bundle
        // actually holds it. A bundle without it still serves the default table.
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();

        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableWaiter>(textAsset.text);
    }
    public static List<TableWaiter> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;

        // Resources.Load returns null for a missing path, and that null is what triggers the retry
        // below with the plain name.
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

        return JsonHelper.FromListJson<TableWaiter>(textAsset.text);
    }
    public static List<TableWaiter> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableWaiter>(assets[fileName]);
    }
}
