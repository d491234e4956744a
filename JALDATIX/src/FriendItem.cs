/*
 * One friend cell that shows the name, the check state and an avatar, and reports clicks to its
 * FriendController through SelectOne. Avatars come from the controller's shared icon cache or from
 * an async load that fills that cache.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendItem : MonoBehaviour
{
	public Image m_Icon;
	public Text m_Text;
	public GameObject m_Add;
	public GameObject m_Check;
	
	[HideInInspector]
	public FriendController m_Parent;
	
	public bool m_IsSelect = false;

	public int m_Index;
	
	FriendInfo m_Info;

	/// <summary>
	/// Called on every redraw; the avatar is cleared and reloaded only when the cell now holds a
	/// different userId, because pooled cells are reused for other friends.
	/// </summary>
	public void Show(FriendInfo info, int index, FriendController parent, bool isSelect = false)
	{
		m_Text.text = info.userName;
		m_Index = index;
		m_Parent = parent;

		m_IsSelect = isSelect;
		m_Add.SetActive(!m_IsSelect);
		m_Check.SetActive(m_IsSelect);
		if (m_Info == null || m_Info.userId != info.userId)
		{
			m_Icon.sprite = null;
			m_Info = info;

            string avatarUrl = info.avatarURL;
            RectTransform tran = m_Icon.gameObject.GetComponent<RectTransform>();//获得自身Transform
            Rect rect = tran.rect;//获得自身矩形
            int width = Mathf.CeilToInt(rect.width);
            int height = Mathf.CeilToInt(rect.height);

            // Without a stored avatar URL, one is requested at the icon's size rounded up to whole
            // pixels.
            if (string.IsNullOrEmpty(avatarUrl))
            {
				avatarUrl = Singleton<OldSocialManager>.Instance.GetAvatarURL(info.userId, width, height);
			}

            if (m_Parent.m_IconCache.ContainsKey(info.userId))
            {
                m_Icon.sprite = m_Parent.m_IconCache[info.userId];
            }
            else
            {
                Singleton<WWWCache>.Instance.LoadAsync(avatarUrl, info.userId, (string tag, Sprite imageSprite) =>
                {
                    // The tag check drops a late image if the cell has since been given another
                    // friend, and this != null catches a destroyed cell.
                    if (this != null && gameObject != null && imageSprite != null && tag == m_Info.userId)
                    {
                        m_Icon.sprite = imageSprite;
                        if (!m_Parent.m_IconCache.ContainsKey(info.userId))
                        {
                            m_Parent.m_IconCache.Add(info.userId, imageSprite);
                        }
                    }
                }, true, 24);
            }
        }
	}

	/// <summary>
	/// Flips the check locally and mirrors it into the controller's selection.
	/// </summary>
	public void OnClick()
	{
		m_IsSelect = !m_IsSelect;
		m_Add.SetActive(!m_IsSelect);
		m_Check.SetActive(m_IsSelect);
		m_Parent.SelectOne(m_Info.userId, m_IsSelect);
	}
}
