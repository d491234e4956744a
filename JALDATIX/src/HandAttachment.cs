/*
 * Holds one object in a hand slot. Assigning Attachment parents the object here, resets its
 * transform, passes m_Offset to a FoodGroup if it has one, mirrors it when m_FlipX is set and
 * applies the stored order to its SortingGroup. Exchange moves the object and this hand's order to
 * another hand.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class HandAttachment : MonoBehaviour
{
    public GameObject m_Attachment = null;
    public bool m_FlipX = false;  // 挂件处理/点餐时翻转角度
    public Vector2 m_Offset = new Vector2(0, 0);
    private int m_SortedOrder;

    void Start()
    {
    }

    public GameObject Attachment
    {
        get
        {
            return m_Attachment;
        }
        set
        {
            m_Attachment = value;
            if (m_Attachment != null)
            {
                m_Attachment.transform.SetParent(transform);
                TransformExtension.Reset(m_Attachment.transform);

                Vector2 offset = m_Offset;
                FoodGroup foodGroup = m_Attachment.GetComponent<FoodGroup>();
                // Only a FoodGroup receives m_Offset; other attachments stay at the reset
                // position.
                if (foodGroup)
                {
                    foodGroup.SetOffset(offset); // 食物的偏移规则特殊
                }

                if (m_FlipX)
                {
                    m_Attachment.transform.localScale = new Vector3(-1, 1, 1);
                }

                SortedOrder = m_SortedOrder;
            }
        }
    }

    /// <summary>
    /// The order is set first so that the target's setter applies it to the moved object. This hand
    /// forgets the object without destroying it, unlike Clean.
    /// </summary>
    public void Exchange(HandAttachment target)
    {
        target.SortedOrder = m_SortedOrder;
        target.Attachment = m_Attachment;
        m_Attachment = null;
    }

    public void Clean()
    {
        if (m_Attachment != null)
        {
            GameObject.Destroy(m_Attachment);
            m_Attachment = null;
        }
    }

    public int SortedOrder
    {
        set
        {
            // Stored even with nothing attached, so the next attachment picks it up.
            m_SortedOrder = value;
            if (m_Attachment != null)
            {
                SortingGroup sortingGroup = m_Attachment.GetComponent<SortingGroup>();
                if (sortingGroup != null)
                {
                    sortingGroup.sortingOrder = value;
                }
            }
        }
    }
}
