/*
 * Toggles top and bottom mask images as a vertical scroll view moves, showing each only while
 * content remains hidden in that direction; if no ScrollRect is found, both masks stay off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewMaskController : MonoBehaviour
{
    public ScrollRect scrollView;
    public Image topMask;
    public Image bottomMask;

    private RectTransform content;
    private float _scrollHeight = -1;

    void Start()
    {
        if (!scrollView)
        {
            scrollView = GetComponentInParent<ScrollRect>();
        }
        if (!scrollView)
        {
            topMask.enabled = false;
            bottomMask.enabled = false;
            return;
        }
        content = scrollView.content;
        // The viewport height is read once here, so later resizes are not reflected.
        _scrollHeight = scrollView.GetComponent<RectTransform>().rect.height;

        scrollView.onValueChanged.AddListener(OnScroll);

        topMask.enabled = false;
        bottomMask.enabled = true;
    }

    void OnDestroy()
    {
        if (scrollView)
        {
            scrollView.onValueChanged.RemoveListener(OnScroll);
        }
        content = null;
    }

    void OnScroll(Vector2 val)
    {
        if (content != null)
        {
            float cHeight = content.rect.height;
            topMask.enabled = scrollView.content.localPosition.y > 1;
            // With content 1000 high and a 400 viewport, the bottom mask hides once the content's
            // y reaches 600.
            bottomMask.enabled = scrollView.content.localPosition.y < (cHeight - _scrollHeight);
        }
    }
}
