/*
 * Describes one row of the language table, a text key with one string column per language, and
 * loads all rows from a bundle, from Resources, or from a name-to-text dictionary. The loaders
 * prefer the A/B suffixed asset and fall back to "language". They return what
 * JsonHelper.FromListJson parses, or null after logging an error.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableLanguage {

   	private const string TAB_FILE = "language";

	public int id;  //序号
	public string note;  //备注
	/// <summary>
	/// Each row pairs this key with one translation per language field below. A language read from
	/// the table needs its own field here.
	/// </summary>
	public string textKey;  //Key值
	public string en;
	public string zh;
	public string zht;
	public string de;
	public string fr;
	public string jp;
	public string kr;
	public string th;
	public string indonesia;

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableLanguage> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // Prefers the suffixed asset, for example "language_b", when the bundle contains it.
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableLanguage>(textAsset.text);
    }

    public static List<TableLanguage> LoadTable(string filePath, string ABTestSuffix = "") {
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

        return JsonHelper.FromListJson<TableLanguage>(textAsset.text);
    }

    public static List<TableLanguage> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                // assetFile is the plain name at this point, so the log shows "language".
                return null;
            }
        }

        return JsonHelper.FromListJson<TableLanguage>(assets[assetFile]);
    }
}
