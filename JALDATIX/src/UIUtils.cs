using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers for UI controls: alpha, labels, positions, width, gray look, active state,
/// scrolling to an item.
/// </summary>
public static class UIUtils
{
    static Material s_GrayMaterial;

    public static void SetAlpha(Graphic graphic, float alpha)
    {
        if (graphic == null)
        {
            return;
        }
        Color c = graphic.color;
        c.a = alpha;
        graphic.color = c;
    }

    /// <summary>
    /// Sets the first label under the button (inactive ones included).
    /// </summary>
    public static void SetButtonText(Button button, string text)
    {
        SetText(button, text);
    }

    /// <summary>
    /// Sets the first label on or under the component, such as the number on a badge image.
    /// </summary>
    public static void SetText(Component owner, string text)
    {
        if (owner == null)
        {
            return;
        }
        Text label = owner.GetComponentInChildren<Text>(true);
        if (label != null)
        {
            label.text = text;
        }
    }

    public static void SetActive(Component owner, bool active)
    {
        if (owner != null && owner.gameObject.activeSelf != active)
        {
            owner.gameObject.SetActive(active);
        }
    }

    public static void SetLocalPositionX(Transform transform, float x)
    {
        Vector3 p = transform.localPosition;
        p.x = x;
        transform.localPosition = p;
    }

    public static void SetLocalPositionY(Transform transform, float y)
    {
        Vector3 p = transform.localPosition;
        p.y = y;
        transform.localPosition = p;
    }

    public static void SetWidth(RectTransform transform, float width)
    {
        Vector2 size = transform.sizeDelta;
        size.x = width;
        transform.sizeDelta = size;
    }

    /// <summary>
    /// Draws the graphic in gray through a shared gray material; RecoverGray puts the default
    /// material back.
    /// </summary>
    public static void SetGray(Graphic image)
    {
        if (image == null)
        {
            return;
        }
        if (s_GrayMaterial == null)
        {
            s_GrayMaterial = new Material(Shader.Find("UI/Gray"));
            s_GrayMaterial.name = "UIGray";
        }
        image.material = s_GrayMaterial;
    }

    public static void RecoverGray(Graphic image)
    {
        if (image != null)
        {
            image.material = null;
        }
    }

    /// <summary>
    /// Scrolls so that the target sits in the middle of the view, as far as the content allows.
    /// </summary>
    public static void ScrollRectFocusTo(ScrollRect scrollRect, RectTransform target)
    {
        if (scrollRect == null || target == null || scrollRect.content == null)
        {
            return;
        }
        RectTransform view = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
        if (view == null)
        {
            return;
        }
        Vector2 viewCenter = view.rect.center;
        Bounds item = Utils.TransformBoundsTo(target, view);
        if (scrollRect.vertical)
        {
            float pos = scrollRect.verticalNormalizedPosition - Utils.NormalizeScrollDistance(scrollRect, 1, viewCenter.y - item.center.y);
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(pos);
        }
        if (scrollRect.horizontal)
        {
            float pos = scrollRect.horizontalNormalizedPosition - Utils.NormalizeScrollDistance(scrollRect, 0, viewCenter.x - item.center.x);
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(pos);
        }
    }
}
