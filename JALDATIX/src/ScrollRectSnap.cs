/*
 * Centers a row of scroll items. Init collects the content's children, widens the content and
 * spaces the items evenly. Each frame, Update measures every item's horizontal world distance to a
 * center marker, reports a newly nearest item through the callback given to Init, and scales each
 * item between minScale and maxScale by that distance. Init must run first, because it fills items
 * and sizes the distance array that Update indexes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// ScrollView auto align for item-center
/// </summary>
public class ScrollRectSnap : MonoBehaviour
{
    public RectTransform content;
    public RectTransform[] items;
    public RectTransform center;
    public float[] _item2CenterDistances;

    private int _nearestItemIdx;
    private int _currCenterIdx = -1;
    public int itemDistance;
    public int itemWidth;
    public int itemNum;
    public int padding = 133; // 横线左右2个亦有线的长短
    public float lerpStrength = 1.5f; // 回弹力度
    public float minScale = 0.84f; // 放大前
    public float maxScale = 1f; // 放大后
    public float velocityThreshold = 50f; // speed threshold for enable dragging.
    System.Action<GameObject> _onCenterItem;
    ScrollRect _scrollRect;
    bool _dragging;
    bool _jumping;
    RectTransform _jumpingToItem;
    public float minLerpT = 0.1f;
    public float lerpT;
    public void Init(System.Action<GameObject> onCenterItem)
    {
        _scrollRect = GetComponent<ScrollRect>();
        _onCenterItem = onCenterItem;

        items = new RectTransform[content.childCount];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = content.GetChild(i).GetComponent<RectTransform>();
        }
        itemNum = items.Length;
        _item2CenterDistances = new float[items.Length];

        // Width is both paddings, one item width, and one gap per item plus one: padding 133,
        // width 100, three items and gap 200 give 1166.
        content.sizeDelta = new Vector2(padding * 2 + itemWidth + (items.Length + 1) * itemDistance, content.sizeDelta.y);
        content.anchoredPosition = new Vector2(0, 0);
        float startX = -content.sizeDelta.x / 2;
        for (int i = 0; i < items.Length; i++)
        {
            // Continuing that example, startX is -583, so the items land at -200, 0 and 200,
            // symmetric about x 0.
            items[i].anchoredPosition = new Vector2(padding + startX + itemWidth / 2f + itemDistance * (i + 1), 0);
        }
    }

    void Update()
    {
        for (int i = 0; i < items.Length; i++)
        {
            _item2CenterDistances[i] = Mathf.Abs(center.position.x - items[i].position.x);
        }

        float minItem2CenterDist = Mathf.Min(_item2CenterDistances);
        for (int i = 0; i < items.Length; i++)
        {
            // Exact ties go to the last matching index, because the loop keeps overwriting it.
            if (Math.Abs(minItem2CenterDist - _item2CenterDistances[i]) < 0.0001f)
            {
                _nearestItemIdx = i;
            }
        }
        // The index starts at -1, so the first Update always reports an item.
        if (_nearestItemIdx != _currCenterIdx)
        {
            _currCenterIdx = _nearestItemIdx;
            if (_onCenterItem != null)
            {
                _onCenterItem(items[_currCenterIdx].gameObject);
            }
        }

        ScaleItem();
    }

    void ScaleItem()
    {
        for (int i = 0; i < items.Length; i++)
        {
            // A distance of 0 gives maxScale 1, a distance of one itemDistance or more gives
            // minScale 0.84, and half of that distance gives 0.92.
            float scaleFactorInverseLerped = (1f - Mathf.Clamp01((_item2CenterDistances[i]) / Mathf.Abs(itemDistance))) * (maxScale - minScale) + minScale;
            items[i].transform.localScale = new Vector3(scaleFactorInverseLerped, scaleFactorInverseLerped, 1);
        }
    }

    void LerpToBtn(float position)
    {
        // The step fraction grows with frame time but never drops below minLerpT; at 0.1, content
        // at 0 heading for 100 moves to 10 on this call.
        lerpT = Time.deltaTime * lerpStrength;
        lerpT = lerpT < minLerpT ? minLerpT : lerpT;
        float newX = Mathf.Lerp(content.anchoredPosition.x, position, lerpT);
        Vector2 newPos = new Vector2(newX, content.anchoredPosition.y);
        content.anchoredPosition = newPos;
	}


    #region pubic methods
    public void StartDrag()
    {
        _dragging = true;
        _jumping = false;
    }

    public void EndDrag()
    {
        _dragging = false;
    }

    public void JumpTo(RectTransform item, bool immediately)
    {
        if (immediately)
        {
            // Negating the item's x moves the content so that the item sits where x 0 was; in the
            // Init layout, an item at 200 puts the content at -200.
            content.anchoredPosition = new Vector2(-item.anchoredPosition.x, content.anchoredPosition.y);
            return;
        }
        // A jump that is not immediate only records the destination and sets the flag.
        _jumping = true;
        _jumpingToItem = item;
    }
    #endregion
}
