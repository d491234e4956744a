/*
 * Holds one row of the shop table and loads the whole table from JSON text from an asset bundle, a
 * Resources path or a name-to-text dictionary. Each loader tries the base name plus the test
 * suffix, falls back to the base name, and logs an error and returns null when neither is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableShop
{
	/// <summary>
	/// Base asset name from which every loader builds its lookup key.
	/// </summary>
	private const string TAB_FILE = "shop";

	public int id;

	public string note;

	public string name;

	public string description;

	public int amount;

	public float price;

	public string 价格等级;

	public int discount;

	public int cutback;

	public string product_id;

	public string product_id_win;

	public int best_deal;

	public int shopType;

	public int productType;

	public int rewardId;

	public int oneTime;

	public string icon;

	public string title;

	public string image;

	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}

	public static List<TableShop> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
	{
		string text = GetInstanceFile() + ABTestSuffix;
		// Only the suffixed name is checked; a missing plain name gives a null asset, caught
		// below.
		if (!bundle.Contains(text))
		{
			text = GetInstanceFile();
		}
		TextAsset textAsset = bundle.LoadAsset(text, typeof(TextAsset)) as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError("TextAsset Error:" + GetInstanceFile());
			return null;
		}
		return JsonHelper.FromListJson<TableShop>(textAsset.text);
	}

	public static List<TableShop> LoadTable(string filePath, string ABTestSuffix = "")
	{
		string instanceFile = GetInstanceFile();
		string text = instanceFile + ABTestSuffix;
		// filePath is joined with no separator, so it must end with one, e.g. "Tables/" gives
		// "Tables/shop".
		TextAsset textAsset = Resources.Load(filePath + text, typeof(TextAsset)) as TextAsset;
		if (textAsset == null)
		{
			text = GetInstanceFile();
			textAsset = (Resources.Load(filePath + text, typeof(TextAsset)) as TextAsset);
			if (textAsset == null)
			{
				Debug.LogError("TextAsset Error:" + GetInstanceFile());
				return null;
			}
		}
		return JsonHelper.FromListJson<TableShop>(textAsset.text);
	}

	public static List<TableShop> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
	{
		string instanceFile = GetInstanceFile();
		string text = instanceFile + ABTestSuffix;
		if (!assets.ContainsKey(text))
		{
			text = GetInstanceFile();
			if (!assets.ContainsKey(text))
			{
				Debug.LogError("TextAsset Error:" + text);
				return null;
			}
		}
		// With an empty suffix both lookups use the same key.
		return JsonHelper.FromListJson<TableShop>(assets[text]);
	}
}
