/*
 * Holds one row of the level target table, with a target, a value and guide settings, and loads
 * all rows from an AssetBundle, from Resources, or from a dictionary of preloaded text. Each
 * loader tries the name with the A/B suffix before the plain "leveltarget". It returns the rows
 * parsed by JsonHelper.FromListJson, or logs an error and returns null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableLevelTarget {

   	private const string TAB_FILE = "leveltarget";

	public int id;
	public string levelTarget;  //关卡目标
	public int value;  //目标值
	public int guideRadius;
	public int guideDuration;
	public string guideDesc;
	public string uiDesc;

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableLevelTarget> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // The fallback name is not checked for presence. A missing asset shows up as null after
        // LoadAsset and the cast.
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableLevelTarget>(textAsset.text);
    }

    public static List<TableLevelTarget> LoadTable(string filePath, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // filePath is joined directly to the name, so "Levels/" + "leveltarget" + "_b" gives
        // "Levels/leveltarget_b".
        TextAsset textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            assetFile = GetInstanceFile();
            textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableLevelTarget>(textAsset.text);
    }

    public static List<TableLevelTarget> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        // This index cannot throw, because the key was confirmed by one of the ContainsKey checks
        // above.
        return JsonHelper.FromListJson<TableLevelTarget>(assets[assetFile]);
    }
}
