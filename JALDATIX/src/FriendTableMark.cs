/*
 * Tab marker: Selected reads and sets the highlight object's active state, and Type exposes the
 * tab kind set in the inspector.
 */
using System;
using UnityEngine;

public class FriendTableMark : MonoBehaviour
{
	public FriendTableType m_Type;
	public GameObject m_Selected;
	public GameObject m_Normal;

    public bool Selected
    {
        get
        {
            return m_Selected.activeSelf;
        }
        set
        {
            m_Selected.SetActive(value);
        }
    }

	public FriendTableType Type
	{
		get
		{
			return m_Type;
		}
	}
}
