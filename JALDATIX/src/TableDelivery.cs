/*
 * Holds one row of the delivery table and loads every row from an AssetBundle, from Resources, or
 * from a name-to-text dictionary. Each loader tries the suffixed asset name first, then the plain
 * name "delivery". It parses the text with JsonHelper.FromListJson, or logs an error and returns
 * null when nothing is found.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableDelivery {

   	private const string TAB_FILE = "delivery";

	public int id;  //id_custom
	public string note;  //备注
	public int rewardPackId;  //奖励套餐id
	public float waitingHour;  //需等待时长（小时)
	public int priceDiamond;  //钻石价格

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableDelivery> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableDelivery>(textAsset.text);
    }

    /// <summary>
    /// The path and the name are joined with no separator, so filePath must end with "/" when it
    /// names a folder: "Tables/" + "delivery" gives "Tables/delivery".
    /// </summary>
    public static List<TableDelivery> LoadTable(string filePath, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        TextAsset textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
        // With the default empty suffix, both attempts load the same path, so a missing file is
        // looked up twice before the error is logged.
        if (textAsset == null) {
            assetFile = GetInstanceFile();
            textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableDelivery>(textAsset.text);
    }

    public static List<TableDelivery> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableDelivery>(assets[assetFile]);
    }
}
