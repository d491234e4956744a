/*
 * Holds one row of the te_level table, which includes a list of FoodWeight entries. The whole list
 * is read from JSON through JsonHelper. The three LoadTable overloads work the same way as those
 * of the other tables. Each tries the "te_level" name with the A/B test suffix added, then the
 * plain name, and returns null after logging an error if no text is found.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableTELevel
{
    #region Special var

    private const string TAB_FILE = "te_level";

    #endregion

    #region Serialize var

    public int id;

    public string lvName;

    public int lvNum;

    public string mapId;

    public int unlockFragment;

    public int shuffleTimeline;

    public int overlappedDefaultPatience;

    public int[] overlappedRangePatience;

    public int levelFailType;

    public int levelPassType;

    public int goal;

    public int levelPassValue;

    public int timeout;

    /// <summary>
    /// Each entry is a FoodWeight, defined below and filled from the same JSON row.
    /// </summary>
    public List<FoodWeight> foodWeightFix;

    public int customerCount;

    public float density;

    public int dishCount;

    public int minSpawn;

    public int maxSpawn;

    public int newFoodId;

    public int bonusDiamond;

    #endregion

    #region Special function

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableTELevel> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // For the suffix "_b", this looks for "te_level_b" and otherwise loads "te_level". The
        // fallback is loaded without a Contains check, so a missing table only surfaces as a null
        // asset.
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

        return JsonHelper.FromListJson<TableTELevel>(tTextAsset.text);
    }

    public static List<TableTELevel> LoadTable(string filePath, string ABTestSuffix = "")
    {
        // The path is joined directly: "Config/" gives "Config/te_level_b" first, then
        // "Config/te_level".
        string tFileName = GetInstanceFile() + ABTestSuffix;
        TextAsset tTextAsset = Resources.Load(filePath + tFileName, typeof(TextAsset)) as TextAsset;

        if (tTextAsset == null)
        {
            tFileName = GetInstanceFile();
            tTextAsset = Resources.Load(filePath + tFileName, typeof(TextAsset)) as TextAsset;

            if (tTextAsset == null)
            {
                // The log always names the base table, even when the suffixed name was the first
                // one tried.
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableTELevel>(tTextAsset.text);
    }

    public static List<TableTELevel> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string tFileName = GetInstanceFile() + ABTestSuffix;

        // If the suffixed key is missing, the plain key is used. Only when both are missing does
        // the method return null.
        if (!assets.ContainsKey(tFileName))
        {
            tFileName = GetInstanceFile();

            if (!assets.ContainsKey(tFileName))
            {
                Debug.LogError("TextAsset Error:" + tFileName);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableTELevel>(assets[tFileName]);
    }

    #endregion
}
[System.Serializable()]
public class FoodWeight
{
    public string name;

    public int weight;

    public bool isGroup;
}
