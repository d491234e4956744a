using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Made on first use (or taken from the scene) as a SingletonPersistent: a camera canvas with a
/// scaler and a raycaster, and one full-screen layer per kind of window, in drawing order Level,
/// Top, Pop, Guide, Tip, MsgBox, Effect, Loading, Indicator, then the touch blocker, then Debug.
/// The pop layer holds a dimming mask kept just below the shown pop window; a tap on it closes
/// that window when the window allows it (CanCloseByMask).
/// </summary>
public class UIRoot : SingletonPersistent<UIRoot>
{
    /// <summary>
    /// The layout the UI was designed for; the scaler fits it to the screen's height.
    /// </summary>
    public static readonly Vector2 DesignResolution = new Vector2(1136, 640);
    public const int SortingOrder = 100;

    public Transform m_Level;
    public Transform m_Top;
    public Transform m_Pop;
    public Transform m_Guide;
    public Transform m_Tip;
    public Transform m_MsgBox;
    public Transform m_Effect;
    public Transform m_Loading;
    public Transform m_Indicator;
    public Transform m_Debug;

    public GameObject m_Mask;
    public GameObject m_TouchBlock;

    private Canvas m_Canvas;

    protected override void Awake()
    {
        base.Awake();
        if (Instance != this)
        {
            return;
        }
        Build();
    }

    private void Build()
    {
        if (GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }
        m_Canvas = GetComponent<Canvas>();
        if (m_Canvas == null)
        {
            m_Canvas = gameObject.AddComponent<Canvas>();
            m_Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            m_Canvas.sortingOrder = SortingOrder;
        }
        if (GetComponent<CanvasScaler>() == null)
        {
            CanvasScaler scaler = gameObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = DesignResolution;
            scaler.matchWidthOrHeight = 1f;
        }
        if (GetComponent<GraphicRaycaster>() == null)
        {
            gameObject.AddComponent<GraphicRaycaster>();
        }
        ResetWorldCamera();

        if (m_Level == null) m_Level = CreateLayer("Level", transform);
        if (m_Top == null) m_Top = CreateLayer("Top", transform);
        if (m_Pop == null) m_Pop = CreateLayer("Pop", transform);
        if (m_Guide == null) m_Guide = CreateLayer("Guide", transform);
        if (m_Tip == null) m_Tip = CreateLayer("Tip", transform);
        if (m_MsgBox == null) m_MsgBox = CreateLayer("MsgBox", transform);
        if (m_Effect == null) m_Effect = CreateLayer("Effect", transform);
        if (m_Loading == null) m_Loading = CreateLayer("Loading", transform);
        if (m_Indicator == null) m_Indicator = CreateLayer("Indicator", transform);

        if (m_TouchBlock == null)
        {
            m_TouchBlock = CreateLayer("TouchBlock", transform).gameObject;
            m_TouchBlock.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            m_TouchBlock.SetActive(false);
        }
        if (m_Debug == null) m_Debug = CreateLayer("Debug", transform);

        if (m_Mask == null)
        {
            m_Mask = CreateLayer("Mask", m_Pop).gameObject;
            m_Mask.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
            m_Mask.AddComponent<Button>().onClick.AddListener(OnMaskClick);
            m_Mask.SetActive(false);
        }
    }

    private static Transform CreateLayer(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = go.GetComponent<RectTransform>();
        rt.SetParent(parent, false);
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.anchoredPosition = Vector2.zero;
        rt.sizeDelta = Vector2.zero;
        return rt;
    }

    /// <summary>
    /// How much narrower than the design the screen is (1 when it is as wide or wider); level UI
    /// roots are scaled by it so they fit across.
    /// </summary>
    public float HeightScale
    {
        get
        {
            if (Screen.height <= 0)
            {
                return 1f;
            }
            float aspect = (float)Screen.width / Screen.height;
            float designAspect = DesignResolution.x / DesignResolution.y;
            return aspect < designAspect ? aspect / designAspect : 1f;
        }
    }

    /// <summary>
    /// Draws the UI through the current scene's main camera; called after each scene change.
    /// </summary>
    public void ResetWorldCamera()
    {
        if (m_Canvas != null)
        {
            m_Canvas.worldCamera = Camera.main;
        }
    }

    #region Touch block
    /// <summary>
    /// A transparent cover over all windows but the debug layer that swallows every tap while on.
    /// </summary>
    public void SetTouchBlock(bool block)
    {
        if (m_TouchBlock != null && m_TouchBlock.activeSelf != block)
        {
            m_TouchBlock.SetActive(block);
        }
    }

    public bool IsTouchBlocked()
    {
        return m_TouchBlock != null && m_TouchBlock.activeSelf;
    }
    #endregion

    #region Pop layer and its mask
    /// <summary>
    /// Puts a pop window on top of the pop layer. With maskNow (no pop window is shown) the mask
    /// goes under it at once.
    /// </summary>
    public void AddChildToPopNode(Transform child, bool maskNow)
    {
        child.SetParent(m_Pop, false);
        child.SetAsLastSibling();
        if (maskNow)
        {
            PlaceMaskUnder(child);
        }
    }

    /// <summary>
    /// A sub window goes inside the shown pop window (which then shows and closes it with itself);
    /// with none shown, it goes on the pop layer like a pop window.
    /// </summary>
    public void AddChildToCurrentPopNode(UISubPopWindow window)
    {
        UIPopWindow top = Singleton<UIManager>.Instance.GetTopPopWindow();
        if (top != null && top != window)
        {
            window.transform.SetParent(top.transform, false);
            window.transform.SetAsLastSibling();
            top.AddSubWindow(window);
        }
        else
        {
            window.transform.SetParent(m_Pop, false);
            window.transform.SetAsLastSibling();
            PlaceMaskUnder(window.transform);
        }
    }

    public void AddChildToMsgNode(Transform child)
    {
        child.SetParent(m_MsgBox, false);
        child.SetAsLastSibling();
    }

    /// <summary>
    /// Called when a pop window shows: the mask moves just below it. Windows elsewhere (message
    /// boxes, sub windows inside a window) leave the mask where it is.
    /// </summary>
    public void SetMaskToCurrentPopNode(UIPopWindow window)
    {
        if (window != null && window.transform.parent == m_Pop)
        {
            PlaceMaskUnder(window.transform);
        }
    }

    /// <summary>
    /// Shows the mask over everything on the pop layer, blocking taps until a window opens on it.
    /// </summary>
    public void ShowMask()
    {
        if (m_Mask == null)
        {
            return;
        }
        m_Mask.SetActive(true);
        m_Mask.transform.SetAsLastSibling();
    }

    /// <summary>
    /// No pop window left: the mask goes back to the bottom of the pop layer, hidden.
    /// </summary>
    public void SetMaskAtFirst()
    {
        if (m_Mask == null)
        {
            return;
        }
        m_Mask.transform.SetAsFirstSibling();
        m_Mask.SetActive(false);
    }

    public void ResetMask()
    {
        SetMaskAtFirst();
    }

    /// <summary>
    /// A window of the given kind is closing. When it is the last pop window shown, the mask goes
    /// at once rather than after the closing animation.
    /// </summary>
    public void RemoveChiled(UIBase.UIType type)
    {
        if (type == UIBase.UIType.PopWindow && CountShownPopWindows() <= 1)
        {
            SetMaskAtFirst();
        }
    }

    private int CountShownPopWindows()
    {
        int count = 0;
        foreach (Transform child in m_Pop)
        {
            if (child.gameObject.activeSelf && child.GetComponent<UIPopWindow>() != null)
            {
                count++;
            }
        }
        return count;
    }

    private void PlaceMaskUnder(Transform window)
    {
        if (m_Mask == null)
        {
            return;
        }
        Transform mask = m_Mask.transform;
        int index = window.GetSiblingIndex();
        mask.SetSiblingIndex(mask.GetSiblingIndex() < index ? index - 1 : index);
        m_Mask.SetActive(true);
    }

    private void OnMaskClick()
    {
        UIPopWindow top = Singleton<UIManager>.Instance.GetTopPopWindow();
        if (top != null && top.CanCloseByMask && top.gameObject.activeInHierarchy)
        {
            // The window's own close handler runs, as if its close button was pressed.
            top.SendMessage("OnBtnClose", SendMessageOptions.DontRequireReceiver);
        }
    }
    #endregion
}
