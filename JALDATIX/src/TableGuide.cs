/*
 * Describes one row of the guide table, including a trigger type and a trigger value, and loads
 * all rows from a bundle, from Resources, or from a dictionary of text. Each loader looks for the
 * suffixed name before the plain "guide". It returns the rows parsed by JsonHelper.FromListJson,
 * or logs an error and returns null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableGuide {

   	private const string TAB_FILE = "guide";

	public int id;  //id
	public string notes;  //备注
	public int triggerType;  //引导触发
	public MapLevel triggerValue;  //触发值
	public int extraId;  //额外id
	public int isPass;  //引导流程无视背景图流程通关
	public int canSkip;  //是否可以跳过

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableGuide> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // If the bundle lacks the suffixed asset, the plain name is used without its own Contains
        // check. A missing plain asset then ends as null after the cast.
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableGuide>(textAsset.text);
    }

    public static List<TableGuide> LoadTable(string filePath, string ABTestSuffix = "") {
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

        return JsonHelper.FromListJson<TableGuide>(textAsset.text);
    }

    public static List<TableGuide> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // An empty suffix makes both keys equal, so the fallback repeats the same lookup before it
        // reports the error.
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableGuide>(assets[assetFile]);
    }
}
