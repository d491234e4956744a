/*
 * Keeps a horizontal scroll view inside its padded edges. One frame after Start it computes left
 * and right x limits from the layout padding and from the view and content widths. Each drag then
 * either clamps the content to a limit or is passed through to the ScrollRect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class IslandMapFitter : MonoBehaviour, IDragHandler
{
    public float m_LimitLeft;
    public float m_LimitRight;

    ScrollRect m_ScrollView;
    RectTransform content;
    RectTransform viewRect;

    // Use this for initialization
    IEnumerator Start()
    {
        m_ScrollView = GetComponent<ScrollRect>();
        content = m_ScrollView.content;
        // Waits one frame so the layout has settled before the rect widths are read.
        yield return null;
        InitRange();
    }

    private void InitRange()
    {
        viewRect = m_ScrollView.GetComponent<RectTransform>();
        LayoutGroup layout = content.GetComponent<LayoutGroup>();

        m_LimitLeft = layout.padding.left * -1;
        // With padding 20 on both sides, a view 800 wide and content 2000 wide, the limits are -20
        // and 800 - 2000 + 20 = -1180.
        m_LimitRight = viewRect.rect.width - content.rect.width + layout.padding.right;
    }

    public void OnDrag(PointerEventData data)
    {
        Vector3 pos = content.localPosition;
        if (pos.x > m_LimitLeft || pos.x < m_LimitRight)
        {
            m_ScrollView.StopMovement();

            // Content past the left limit snaps to it, otherwise to the right one. A position
            // exactly on a limit passes the check and drags normally.
            pos.x = pos.x > m_LimitLeft ? m_LimitLeft : m_LimitRight;
            content.localPosition = pos;
        }
        else
        {
            m_ScrollView.OnDrag(data);
        }
    }
}
