/*
 * Controls one slot in the upgrade list. Show stores the item's data and asks the parent
 * UpgradeController for the current level and that level's table row. It picks a background sprite
 * (the lock sprite when locked), then calls Refresh to update the level pips and the recommend
 * marker. Refresh also re-selects the slot if its row is the parent's selected row. SetParent must
 * be called before Show, because every step goes through the parent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UpgradeSubItemController : MonoBehaviour
{
    enum Status
    {
        Normal,
        Selected,
        Locked,
    }

    public Image bgImage;
    public GameObject selectImage;
    public GameObject pointNode;
    public UpgradeButtonPoint[] m_UpgradeButtonPoints;
    public Animator m_NewAnimator;
    public GameObject m_RecommendNode;
    public Button selectButton;
    

    private UpgradeController m_UpgradeController;
    private UpgradeData m_UpgradeData;

    private bool m_IsLock;
    private int m_CurrentLevel = 1;
    private int m_Row;

    private Status _currStatus;

    public UpgradeData GetUpgradeData()
    {
        return m_UpgradeData;
    }

    public int GetCurrentLevel()
    {
        return m_CurrentLevel;
    }

    public void SetParent(UpgradeController parent)
    {
        m_UpgradeController = parent;
    }

    public int GetRow()
    {
        return m_Row;
    }

    public void Show(UpgradeData upgradeData, bool isLock, int row, bool isLevelMax, bool canRecommend)
    {
        m_UpgradeData = upgradeData;
        m_IsLock = isLock;
        m_Row = row;

        m_CurrentLevel = m_UpgradeController.GetCurrentLevel(m_UpgradeData.m_Type, m_UpgradeData.m_TargetId, upgradeData.m_MaxLevel);

        // tableData is used only on the unlocked path, which needs a row for the current level.
        TableUpgrade tableData = m_UpgradeController.GetUpgradeData(upgradeData.m_ItemId, m_CurrentLevel);



        _currStatus = m_IsLock ? Status.Locked : Status.Normal;
        OnUpdateStatus();

        selectButton.gameObject.SetActive(true);
        if (!m_IsLock)
        {
            Sprite bgSprite = m_UpgradeController.m_MapAtlas.GetSprite(tableData.Image);
            // The item is marked as read before the coroutine starts, so later Show calls take the
            // plain path. The coroutine sets the sprite after its short delay instead of now.
            if (m_UpgradeController.IsNewUpgrade(m_UpgradeController.m_StorageMap.mapId, m_UpgradeData.m_ItemId))
            {
                m_UpgradeController.AddReadNewUpgrade(m_UpgradeController.m_StorageMap.mapId, m_UpgradeData.m_ItemId);
                StartCoroutine(RefreshNewNode(bgSprite, m_UpgradeController.m_NewDuration));
            }
            else
            {
                bgImage.sprite = bgSprite;
                if (bgImage.sprite != null)
                {
                    bgImage.SetNativeSize();
                }
            }
            // The row's Offset moves the background vertically. Locked slots are reset to zero.
            bgImage.rectTransform.anchoredPosition = new Vector2(0, tableData.Offset);
        }
        else
        {
            bgImage.sprite = m_UpgradeController.LockSprite; ;
            bgImage.SetNativeSize();
            bgImage.rectTransform.anchoredPosition = Vector2.zero;
        }

        Refresh (isLevelMax, canRecommend);
    }

    private void RefreshButtonPoints()
    {
        for(int i =0; i < m_UpgradeButtonPoints.Length; i++)
        {
            // One pip per level up to m_MaxLevel, and extra pips are hidden. With max level 3 and
            // current level 2, pips 0 and 1 show as upgraded, pip 2 as not upgraded, and the rest
            // are hidden.
            if (i < m_UpgradeData.m_MaxLevel)
            {
                m_UpgradeButtonPoints[i].gameObject.SetActive(true);
                if (m_IsLock)
                {
                    m_UpgradeButtonPoints[i].SetLock();
                }
                else
                {
                    if (m_CurrentLevel > i)
                    {
                        m_UpgradeButtonPoints[i].SetUpgrade();
                    }
                    else
                    {
                        m_UpgradeButtonPoints[i].SetNotUpgrade();
                    }
                }
            }
            else
            {
                m_UpgradeButtonPoints[i].gameObject.SetActive(false);
            }
        }

    }

    private IEnumerator RefreshNewNode(Sprite sprite, float duration)
    {
        // The "new" animator is pulsed to state 1 and back to 0 after 0.08 seconds. Only then is
        // the background sprite swapped in.
        m_NewAnimator.SetInteger("state", 1);
        yield return new WaitForSeconds(0.08f);
        m_NewAnimator.SetInteger("state", 0);
        bgImage.sprite = sprite;
        if (bgImage.sprite != null)
        {
            bgImage.SetNativeSize();
        }
        
    }

    private void Refresh(bool isLevelMax , bool canRecommend)
    {
        RefreshButtonPoints();

        if (!m_IsLock)
        {
            // The recommend marker shows only for unlocked items below their max level, and only
            // when the caller allows it.
            if (m_CurrentLevel < m_UpgradeData.m_MaxLevel)
            {
                m_RecommendNode.SetActive(canRecommend);
            }
            else
            {
                m_RecommendNode.SetActive(false);
            }
        }
        else
        {
            m_RecommendNode.SetActive(false);
        }

        // Re-selecting through the parent keeps the highlight on this row after the slot is
        // refreshed with new data.
        if (m_Row == m_UpgradeController.GetSelectRow ())
		{
			m_UpgradeController.SelectItem (this,m_IsLock);
		}
	}

	public void Selected ()
	{
        // A locked slot stays in Locked status when selected, so its pips stay hidden, but the
        // selection image is still shown.
        if(!m_IsLock)
        {
            _currStatus = Status.Selected;
            OnUpdateStatus();
        }
        else
        {
            _currStatus = Status.Locked;
            OnUpdateStatus();
        }
	    selectImage.gameObject.SetActive(true);
	}

	public void UnSelected ()
	{
        if(!m_IsLock)
        {
            _currStatus = Status.Normal;
            OnUpdateStatus();
        }
        else
        {
            _currStatus = Status.Locked;
            OnUpdateStatus();
        }
        selectImage.gameObject.SetActive(false);
	}

	public void OnClick ()
	{
		SingletonPersistent<SoundManager>.Instance.PlayEffectMusic (EnumAudioKey.snd_BtnSpecial);
		// The lock state is passed along so the parent can decide how a click on a locked slot is
		// handled.
		m_UpgradeController.OnClickItem(this, m_IsLock);
	}

    private void OnUpdateStatus()
    {
        // Normal and Selected look the same here; only Locked hides the pip node.
        switch (_currStatus)
        {
            case Status.Normal:
                pointNode.SetActive(true);
                break;
            case Status.Selected:
                pointNode.SetActive(true);
                break;
            case Status.Locked:
                pointNode.SetActive(false);
                break;
        }
    }


}
