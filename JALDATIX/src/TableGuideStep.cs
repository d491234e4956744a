/*
 * Holds one row of the guide step table, with action, mask, dialog position and trigger settings.
 * All rows are loaded from an AssetBundle, from Resources, or from a dictionary of preloaded text.
 * The suffixed asset name is tried first and "guidestep" second. The text goes through
 * JsonHelper.FromListJson, and a missing asset gives a logged error and a null list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableGuideStep {

   	private const string TAB_FILE = "guidestep";

	public int id;  //id
	public int guideId;  //引导ID
	public string notes;  //备注
	public int actionType;  //引导行为
	public string actionValue;  //行为参数
	public bool hasArrow;  //是否有箭头
	public bool hasMask;  //是否有遮罩
	public int maskRadius;  //遮罩圆形半径
	/// <summary>
	/// Vector2 is Unity's two-float type, so the dialog position has an x and a y value.
	/// </summary>
	public Vector2 dialogPos;  //对话框位置
	public string dialogText;  //引导文字key
	public string note2;
	public bool hasNext;  //自动进行下一步
	public int triggerType;  //引导触发
	public string triggerValue;  //触发值

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableGuideStep> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        // Whichever name was chosen above is loaded as a TextAsset, and anything else becomes
        // null.
        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableGuideStep>(textAsset.text);
    }

    public static List<TableGuideStep> LoadTable(string filePath, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // For example, filePath "Tables/" with the suffix "_b" first loads "Tables/guidestep_b".
        TextAsset textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            assetFile = GetInstanceFile();
            textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableGuideStep>(textAsset.text);
    }

    public static List<TableGuideStep> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            // Both the suffixed key and the plain key are missing, so no text exists to parse.
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableGuideStep>(assets[assetFile]);
    }
}
