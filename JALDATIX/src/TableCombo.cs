/*
 * Describes one combo tier, keyed by combo count, with its sprite, timing values, coin reward and
 * sound, and loads all tiers as a list. Each loader uses the A/B-suffixed file when present and
 * otherwise the plain "combo" file. When no text is found, it logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//连击表，控制连杀特效的配置，连杀等级数量没有上限，可任意配置。
//同一个连击时间只会取当前读取到的最新的等级的特效。
[Serializable]
public class TableCombo
{
    private const string TAB_FILE = "combo";

    public int id; //【ID】
    public int comboCount; //【连击数】
    public string spriteName; //【图片名】
    /// <summary>
    /// time is a float while display is an int, so the two timing values cannot be assumed to share
    /// a unit.
    /// </summary>
    public float time; //【Process控制时间】
    public int display; //【展示时间】
    public int coin; //【奖励金币】
    public string audio; //【音效】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    /// <summary>
    /// The bundle overload calls Contains only for the suffixed name; for a missing plain name it
    /// relies on LoadAsset returning null.
    /// </summary>
    public static List<TableCombo> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName)) {
            fileName = GetInstanceFile();
        }
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableCombo>(textAsset.text);
    }

    public static List<TableCombo> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        TextAsset textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            fileName = GetInstanceFile();
            textAsset = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableCombo>(textAsset.text);
    }

    /// <summary>
    /// Applies the same suffix rule as the other overloads, here to the keys of a dictionary of raw
    /// JSON texts.
    /// </summary>
    public static List<TableCombo> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        string text = assets[fileName];
        return JsonHelper.FromListJson<TableCombo>(text);
    }

}
