/*
 * Holds one row of the te_foodgroup table, which JsonHelper fills from a JSON list. The three
 * LoadTable overloads read that text from an AssetBundle, from Resources under a path prefix, or
 * from a dictionary of names to text. Each one first tries the table name with the A/B test suffix
 * added, then falls back to the plain name. If neither name is found, it logs an error and returns
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableTEFoodGroup
{
    #region Special var

    private const string TAB_FILE = "te_foodgroup";

    #endregion

    #region Serialize var

    public string groupName;

    public int groupId;

    public int groupWeight;

    public int id;

    public string name;

    public string description;

    public int weight;

    #endregion

    #region Special function

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableTEFoodGroup> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // With the suffix "_b", the name is "te_foodgroup_b". If the bundle lacks that name, the
        // plain name is loaded without checking whether it exists. A missing table then only shows
        // up as a null asset.
        string tFileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(tFileName))
        {
            tFileName = GetInstanceFile();
        }

        TextAsset tTextAsset = bundle.LoadAsset(tFileName, typeof(TextAsset)) as TextAsset;

        if (tTextAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableTEFoodGroup>(tTextAsset.text);
    }

    public static List<TableTEFoodGroup> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string tFileName = GetInstanceFile() + ABTestSuffix;
        // filePath is joined to the name with no separator added, so "Tables/" gives
        // "Tables/te_foodgroup".
        TextAsset tTextAsset = Resources.Load(filePath + tFileName, typeof(TextAsset)) as TextAsset;

        if (tTextAsset == null)
        {
            tFileName = GetInstanceFile();
            tTextAsset = Resources.Load(filePath + tFileName, typeof(TextAsset)) as TextAsset;

            if (tTextAsset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableTEFoodGroup>(tTextAsset.text);
    }

    public static List<TableTEFoodGroup> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string tFileName = GetInstanceFile() + ABTestSuffix;

        // The keys must match the bare table names exactly, as the Resources prefix does not apply
        // here.
        if (!assets.ContainsKey(tFileName))
        {
            tFileName = GetInstanceFile();

            if (!assets.ContainsKey(tFileName))
            {
                Debug.LogError("TextAsset Error:" + tFileName);
                return null;
            }
        }

        // With an empty suffix, both lookups use the same name, so the text is read at most once.
        return JsonHelper.FromListJson<TableTEFoodGroup>(assets[tFileName]);
    }

    #endregion
}
