/*
 * Holds a fixed array of upgrade slots. It can hide them all at once, or return one by index with
 * a bounds check.
 */
using UnityEngine;

public class UpgradeItemController : MonoBehaviour
{

	public int ItemMaxCount
	{
		get
		{
			if (Items != null)
			{
				return Items.Length;
			}
			return 0;
		}
	}

	public void Init ()
	{
		// Hides each slot together with its select button and selection image. Unlike ItemMaxCount
		// and GetItem, this assumes Items is assigned.
		for (int i = 0; i < Items.Length; ++i)
		{
			Items [i].gameObject.SetActive(false);
			Items [i].selectButton.gameObject.SetActive(false);
			Items[i].selectImage.gameObject.SetActive(false);
		}
	}

	public UpgradeSubItemController GetItem (int idx)
	{
		// A negative or out-of-range index returns null instead of throwing.
		if (Items == null || idx < 0 || idx >= Items.Length)
		{
			return null;
		}
		return Items [idx];
	}

	public UpgradeSubItemController[] Items;

}
