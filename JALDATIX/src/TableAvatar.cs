/*
 * Describes one skin row, with display, pricing, validity, activation and skill fields, and loads
 * the skin table as a list. The loaders try the name with the A/B suffix first and the plain
 * "avatar" second. Found JSON text goes to JsonHelper.FromListJson; when nothing is found, the
 * loader logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//皮肤，程序分页签相关显示
[Serializable]
public class TableAvatar
{
    private const string TAB_FILE = "avatar";

    /// <summary>
    /// This is an integer key, while exclusions below lists ids as strings, so comparing the two
    /// needs a conversion.
    /// </summary>
    public int id; //【ID】
    public string notes; //【备注】
    public int isDefault; //【是否默认】
    public int avatarType; //【分页类型】
    public string name; //【名字】
    public string icon; //【美工资源】
    public string assetName; //【预设路径】
    public List<SlotSpriteData> slotSprites; //【槽位图片】
    public string[] exclusions; //【冲突的皮肤id】
    public int validity; //【有效期】
    public int priceType; //【消耗道具】
    public int price; //【货币数量】
    public int foreverPriceType; //【永久内购道具类型】
    public int foreverPrice; //【永久内购货币数量】
    public string desc; //【描述】
    public int weight; //【权重】
    public int flag; //【是否显示标记】
    public int recommend; //【推荐标记】
    public int active; //【是否激活】
    public string activeTime; //【激活时间】
    public IntRegion likeRange; //【偏好范围】
    public int skillType; //【技能类型】
    public int skillValue; //【技能值】
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    /// <summary>
    /// The bundle is asked about the suffixed name only. The plain name is loaded without a
    /// Contains check, so if it is absent the load simply returns a null asset.
    /// </summary>
    public static List<TableAvatar> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName)) {
            fileName = GetInstanceFile();
        }
        // The as cast also yields null when the asset exists but is not a TextAsset, and that case
        // is reported the same way as a missing file.
        TextAsset textAsset = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableAvatar>(textAsset.text);
    }

    public static List<TableAvatar> LoadTable(string filePath, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableAvatar>(textAsset.text);
    }

    /// <summary>
    /// Gives the same list as the other overloads, but from texts already read, keyed by file name
    /// such as "avatar" or "avatar" plus the suffix.
    /// </summary>
    public static List<TableAvatar> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableAvatar>(text);
    }

}
