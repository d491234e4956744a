/*
 * Describes one row of the entrance table and reads all rows from a bundle, from Resources, or
 * from a dictionary of preloaded text. The suffixed asset name is preferred and the plain
 * "entrance" name is the fallback. The chosen text goes to JsonHelper.FromListJson, and a missing
 * asset leads to a logged error and a null result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableEntrance {

   	private const string TAB_FILE = "entrance";

	public int id;  //位置id
	public string name;  //名称（说明)
	public int pos;  //位置序号
	public string prefab;  //预设名称（""为不显示)
	public int weight;  //随机权重（0为不随机)

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableEntrance> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableEntrance>(textAsset.text);
    }

    public static List<TableEntrance> LoadTable(string filePath, string ABTestSuffix = "") {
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

        return JsonHelper.FromListJson<TableEntrance>(textAsset.text);
    }

    public static List<TableEntrance> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // The suffixed key wins when it is present, and only a missing suffixed key falls back.
        // For example, keys {"entrance"} with the suffix "_v2" return the rows of the plain entry.
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                // assetFile already holds the plain name here, which is the last key tried.
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableEntrance>(assets[assetFile]);
    }
}
