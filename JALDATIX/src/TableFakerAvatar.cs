/*
 * Holds one row of the faker avatar table, including a list of slot sprite entries, and loads all
 * rows from an AssetBundle, from Resources, or from a name-to-text dictionary. Each loader prefers
 * the name with the A/B suffix and falls back to "fakeravatar". It returns the list parsed by
 * JsonHelper.FromListJson, or null after logging an error.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableFakerAvatar {

   	private const string TAB_FILE = "fakeravatar";

	public int id;  //ID
	public string notes;  //备注
	public string assetName;  //资源名称
	public List<SlotSpriteData> slotSprites;  //槽对应sprite
	public int rank;  //等级

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableFakerAvatar> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        // The as cast turns an asset of another type into null, so a wrongly typed asset is
        // reported in the same way as a missing one.
        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableFakerAvatar>(textAsset.text);
    }

    public static List<TableFakerAvatar> LoadTable(string filePath, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // The first attempt uses the suffixed name. A null result here is not yet an error,
        // because the plain name is tried next.
        TextAsset textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            assetFile = GetInstanceFile();
            textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableFakerAvatar>(textAsset.text);
    }

    public static List<TableFakerAvatar> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableFakerAvatar>(assets[assetFile]);
    }
}
