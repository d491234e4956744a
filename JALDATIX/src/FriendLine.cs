/*
 * One scroll row holding FriendItem slots; GetItem and ItemMaxCount guard against a missing array,
 * and Init does nothing.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class FriendLine : MonoBehaviour
{
	public FriendItem[] m_Items;

	public FriendItem GetItem(int idx)
	{
		if (m_Items == null || idx < 0 || idx >= m_Items.Length)
		{
			return null;
		}
		return m_Items[idx];
	}

	public int ItemMaxCount
	{
		get
		{
			if (m_Items != null)
			{
				return m_Items.Length;
			}
			return 0;
		}
	}

	public void Init()
	{
	}
}
