/*
 * Describes one row of the help table, with title, content and sprite keys plus a bundle name, and
 * reads all rows from a bundle, from Resources, or from preloaded text keyed by asset name. Each
 * loader prefers the A/B suffixed name and falls back to "help". It parses the text with
 * JsonHelper.FromListJson, or logs an error and returns null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableHelp {

   	private const string TAB_FILE = "help";

	public int id;  //id
	public string notes;  //备注
	public int type;  //类型
	public string titleKey;  //标题key
	public string contentKey;  //内容key
	public string spriteName;  //图片名
	public string helpKey;  //帮助详情
	public string group;  //分类
	public string bundleName;  //AB包名
	public string spriteAssetsName;  //图片名

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableHelp> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        // Reached when neither name yields a TextAsset in the bundle. The log names only the plain
        // file.
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableHelp>(textAsset.text);
    }

    public static List<TableHelp> LoadTable(string filePath, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // The suffixed asset is loaded straight away, and a null result here only triggers the
        // fallback below.
        TextAsset textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            assetFile = GetInstanceFile();
            textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableHelp>(textAsset.text);
    }

    public static List<TableHelp> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            // The error case of this overload, where neither the suffixed key nor the plain key is
            // in the dictionary.
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableHelp>(assets[assetFile]);
    }
}
