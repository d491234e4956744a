/*
 * Describes one row of the daily store table and loads every row from one of three sources: an
 * AssetBundle, the Resources folder, or a dictionary of text already read and keyed by asset name.
 * Each loader first tries the base name with the A/B test suffix appended, then falls back to the
 * plain base name, and passes the text to JsonHelper.FromListJson. When no asset is found, each
 * loader logs an error and returns null, so callers must check the result for null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableDailyStore {

   	/// <summary>
   	/// Base asset name. Loaders append ABTestSuffix to it, so the suffix "_b" gives "dailystore_b".
   	/// </summary>
   	private const string TAB_FILE = "dailystore";

	public int id;  //LocalID
	public string notes;  //备注
	public int buyCount;  //每日购买次数
	public int costCoin;  //价格：金币
	public int costDiamond;  //价格：钻石
	public int rewardPackId;  //奖励ID
	public string args;  //参数

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableDailyStore> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // Falls back without checking that the plain name exists. If it is missing too, the as
        // cast below yields null and that case is reported.
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableDailyStore>(textAsset.text);
    }

    public static List<TableDailyStore> LoadTable(string filePath, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        TextAsset textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            assetFile = GetInstanceFile();
            textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableDailyStore>(textAsset.text);
    }

    public static List<TableDailyStore> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableDailyStore>(assets[assetFile]);
    }
}
