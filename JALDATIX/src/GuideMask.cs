/*
 * Draws a guide mask whose material cuts a circular hole around a target, given either a
 * RectTransform or a world point and a radius. Both ChangeTarget overloads set worldCenter and
 * TargetRadius and show the window. ShowGudider then converts the centre into mask-local space and
 * passes it and the radius to the material's "_Center" and "_Silder" properties. It also places
 * and scales m_Guider to match. IsTouchMask tests whether a screen touch falls inside the hole,
 * and OnDestroy zeroes both material properties.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GuideMask : UIGuideWindow
{
    public Image TransparentImage;
    public GameObject m_Guider;
    public float m_DesignRadius = 80;

    public int m_GradientRadius = 10; //正常情况下渐变的半径

    private Vector2 worldCenter = Vector2.zero;

    public float TargetRadius { get; set; }

    private Vector4 center = Vector4.zero;
    private Material material;
    private Image m_Image;
    private Canvas _canvas;

    private Color originColor = Color.black;
    Color transparent = new Color(1, 1, 1, 0);

    private Canvas m_Canvas
    {
        get
        {
            if (_canvas == null)
            {
                _canvas = GetComponentInParent<Canvas>();
            }
            return _canvas;
        }
    }

    private bool m_IsTransparent = false;

    private bool IsTransparent
    {
        set
        {
            if (m_IsTransparent != value)
            {
                m_IsTransparent = value;
                // The Image colour is written only when the flag flips: fully transparent when
                // set, or the colour captured in Awake when cleared.
                m_Image.color = m_IsTransparent ? transparent : originColor;
            }
        }
    }
    public Vector2 WorldCenter
    {
        get
        {
            return this.worldCenter;
        }
    }
    public override void Awake()
    {
        base.Awake();
        m_Image = GetComponent<Image>();
        material = m_Image.material;
        originColor = m_Image.color;
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        if (material != null)
        {
            material.SetVector("_Center", Vector4.zero);
            material.SetFloat("_Silder", 0);
        }
    }

    void ShowGudider()
    {
        Vector3 t_centerPos = transform.InverseTransformPoint(worldCenter);
        t_centerPos.z = 0;
        center.x = t_centerPos.x;
        center.y = t_centerPos.y;
        material.SetVector("_Center", center);
        // A non-positive radius closes the hole to 0. Otherwise the gradient width is added, so
        // radius 50 with m_GradientRadius 10 gives 60.
        material.SetFloat("_Silder", TargetRadius <= 0 ? 0 : (TargetRadius + m_GradientRadius));
        m_Guider.SetActive(false);
        m_Guider.transform.localPosition = t_centerPos;
        Vector3 t_scale = m_Guider.transform.localScale;
        // Scale is the ratio to the design radius, so a target radius of 40 against the default 80
        // gives 0.5 on x and y.
        t_scale.x = TargetRadius / m_DesignRadius;
        t_scale.y = t_scale.x;
        m_Guider.transform.localScale = t_scale;
        m_Guider.SetActive(true);
    }

    /// <summary>
    /// 通过ui位置引导
    /// </summary>
    /// <param name="rectTransform"></param>
    public void ChangeTarget(RectTransform rectTransform)
    {
        IsTransparent = false;
        // The radius is half the larger side, so a 200 by 100 rect gets 100 and the circle spans
        // the whole width.
        TargetRadius = Mathf.Max(rectTransform.rect.width, rectTransform.rect.height) / 2;
        worldCenter = new Vector2(rectTransform.transform.position.x, rectTransform.transform.position.y);
        // Moves the centre from the pivot to the rect middle: pivot (0,0) on width 200 adds 100 to
        // x at unit scale.
        worldCenter.x += (0.5f - rectTransform.pivot.x) * rectTransform.rect.width * rectTransform.lossyScale.x;
        worldCenter.y += (0.5f - rectTransform.pivot.y) * rectTransform.rect.height * rectTransform.lossyScale.y;
        Show();
        ShowGudider();
    }

    public void ChangeTarget(Vector2 worldPoint, int radius, bool isTransparent = false)
    {
        IsTransparent = isTransparent;
        this.worldCenter = worldPoint;
        TargetRadius = radius;
        Show();
        ShowGudider(); ;
    }
    Vector2 WordToCanvasPos(Canvas canvas, Vector3 world)
    {
        Vector2 canvasPos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, world, canvas.worldCamera, out canvasPos);
        return canvasPos;
    }
    public bool IsTouchMask(Vector2 screenPoint)
    {
        // Without a canvas, a canvas camera or a positive radius there is no hole, so every touch
        // counts as outside.
        if (m_Canvas == null || TargetRadius <= 0 || m_Canvas.worldCamera == null) return false;
        Vector3 screenToWorldPoint = Vector3.zero;
        screenToWorldPoint = m_Canvas.worldCamera.ScreenToWorldPoint(screenPoint);

        Vector3 localTouch = transform.InverseTransformPoint(screenToWorldPoint);
        // Both points are taken into mask-local space, so the distance uses the same units as
        // TargetRadius. A touch exactly on the radius counts as inside.
        Vector3 localCenter = transform.InverseTransformPoint(worldCenter);
        if (Vector2.Distance(new Vector2(localTouch.x, localTouch.y), new Vector2(localCenter.x, localCenter.y)) > TargetRadius)
        {
            return false;
        }
        return true;
    }
    public void SetTransparent(bool visible)
    {
        // When visible is true, the mask image and guider are hidden and TransparentImage is
        // shown; false reverses all three.
        m_Image.enabled = !visible;
        TransparentImage.gameObject.SetActive(visible);
        m_Guider.SetActive(!visible);
    }
}
