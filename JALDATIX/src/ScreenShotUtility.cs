/*
 * Captures the area of a UI RectTransform into a Texture2D, passes it to a callback, and then
 * destroys the helper object that did the work. GetScreenShot or GetScreenShotEx creates that
 * object and sets the rect, callback and mode. Start runs after the factory returns, so those
 * fields are already set, and it starts the matching coroutine. Simple reads the rect's screen
 * area from the frame. Extension moves the rect under a private canvas on the "Outline" layer,
 * renders it with its own camera into a temporary render texture, and restores the rect before
 * reading the pixels.
 */
using UnityEngine;
using System.Collections;

public class ScreenShotUtility : MonoBehaviour
{
    protected System.Action<Texture2D> m_Callback;
    protected RectTransform m_Rect;

    protected ShotType m_Type;

    public enum ShotType
    {
        Simple,
        Extension,
    }

    void Start()
    {
        if (m_Type == ShotType.Extension)
        {
            StartCoroutine(MakeScreenShotEx());
            return;
        }
        StartCoroutine(MakeScreenShot());
    }

    IEnumerator MakeScreenShot()
    {
        /* NOTE
         * ScreenShot from UI is very tricky ;
         * There are some limitations. (ScreenPoint, Blending, ...)
         */
        
        Vector3[] corners = new Vector3[4];
        // GetWorldCorners returns the corners as bottom-left, top-left, top-right, bottom-right,
        // so indices 0 and 2 are opposite corners.
        m_Rect.GetWorldCorners(corners);

        Camera cam = Camera.main;
        Canvas canvas = m_Rect.GetComponentInParent<Canvas>();
        if (canvas != null && canvas.worldCamera != null)
        {
            cam = canvas.worldCamera;
        }

        Vector3 lb = cam.WorldToScreenPoint(corners[0]);
        Vector3 rt = cam.WorldToScreenPoint(corners[2]);

        // For example, lb (100,50) and rt (300,170) give a 200x120 texture.
        int width = Mathf.RoundToInt(Mathf.Abs(rt.x - lb.x));
        int height = Mathf.RoundToInt(Mathf.Abs(rt.y - lb.y));

        var snap = new Texture2D(width, height, TextureFormat.RGBA32, false);

        // ReadPixels must wait until rendering of this frame has finished, or it would capture an
        // incomplete image.
        yield return new WaitForEndOfFrame();

        // Screen coordinates start at the bottom-left, which matches the lb corner used as the
        // origin here.
        snap.ReadPixels(new Rect(lb.x, lb.y, width, height), 0, 0);
        snap.Apply();

        if (m_Callback != null)
        {
            m_Callback(snap);
        }

        // Only the helper object is destroyed here, not the captured rect.
        Destroy(gameObject);
    }

    static readonly string LAYER_NAME = "Outline";

    IEnumerator MakeScreenShotEx()
    {
        // An inactive object would not render, so its state is saved, forced on, and restored
        // after capture.
        var oActive = m_Rect.gameObject.activeSelf;
        if (!m_Rect.gameObject.activeSelf)
        {
            m_Rect.gameObject.SetActive(true);
        }

        //< SIZE
        int width = Mathf.RoundToInt(m_Rect.rect.width);
        int height = Mathf.RoundToInt(m_Rect.rect.height);
        //>

        //< CAMERA
        var cam = gameObject.AddComponent<Camera>();
        cam.renderingPath = RenderingPath.Forward;
        cam.enabled = false;                    // Disable now, will use Render()
        cam.backgroundColor = new Color(0, 0, 0, 0);
        cam.clearFlags = CameraClearFlags.SolidColor;
        // The camera sees only the Outline layer, so other scene content is left out of the
        // capture.
        cam.cullingMask = LayerMask.GetMask(LAYER_NAME);
        cam.rect = new Rect(0, 0, 1, 1);        // Full size
        float scaleFactor = 1.0f;
        var originalLayer = m_Rect.gameObject.layer;
        var oParent = m_Rect.parent;
        var oSibling = m_Rect.GetSiblingIndex();
        var oAnchorMin = m_Rect.anchorMin;
        var oAnchorMax = m_Rect.anchorMax;
        var oSizeDelta = m_Rect.sizeDelta;
        var oPosition = m_Rect.transform.position;
        var oScale = m_Rect.transform.localScale;

        var parentCanvas = m_Rect.GetComponentInParent<Canvas>();
        if (parentCanvas != null)
        {
            scaleFactor = parentCanvas.referencePixelsPerUnit;
        }
        //>

        //< CANVAS
        var clonedCanvas = new GameObject("ShotCanvas");
        clonedCanvas.transform.SetParent(gameObject.transform);
        clonedCanvas.layer = LayerMask.NameToLayer(LAYER_NAME);

        var canvas = clonedCanvas.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = cam;
        // The transparent clear color and solid clear leave empty areas as alpha zero.
        canvas.sortingOrder = -1000;

        var scaler = clonedCanvas.AddComponent<UnityEngine.UI.CanvasScaler>();
        scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ConstantPixelSize;
        scaler.referenceResolution = new Vector2(width, height);
        scaler.referencePixelsPerUnit = scaleFactor;
        //>

        //< CLONE        
        m_Rect.SetParent(canvas.transform);
        m_Rect.Reset();
        m_Rect.localScale = oScale;
        m_Rect.gameObject.layer = LayerMask.NameToLayer(LAYER_NAME);

        // The layout is forced to rebuild and one frame is waited so the rect is drawn under its
        // new canvas.
        Canvas.ForceUpdateCanvases();
        yield return null;
        //>

        //< SNAP!
        cam.targetTexture = RenderTexture.GetTemporary(width, height, 16);
        yield return null;
        // The camera is disabled, so Render is the only way it draws.
        cam.Render();
        //>

        //< REVERT
        m_Rect.gameObject.layer = originalLayer;
        // The panel goes back to its old parent, sibling index, anchors, size, position, scale and
        // active state before the callback runs, so the on-screen UI is restored.
        m_Rect.SetParent(oParent);
        m_Rect.SetSiblingIndex(oSibling);
        m_Rect.Reset();
        m_Rect.anchorMin = oAnchorMin;
        m_Rect.anchorMax = oAnchorMax;
        m_Rect.sizeDelta = oSizeDelta;
        m_Rect.position = oPosition;
        m_Rect.localScale = oScale;
        m_Rect.gameObject.SetActive(oActive);

        Canvas.ForceUpdateCanvases();

        //>

        //< READ PIXELS

        var currentRT = RenderTexture.active;
        RenderTexture.active = cam.targetTexture;

        var snap = new Texture2D(width, height, TextureFormat.RGBA32, false);
        snap.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        snap.Apply();

        RenderTexture.active = currentRT;
        //>

        //< CLEAN
        RenderTexture.ReleaseTemporary(cam.targetTexture);

        if (m_Callback != null)
        {
            m_Callback(snap);
        }

        Destroy(gameObject);
        //>
    }

    /// <summary>
    /// Nothing is captured here: capture happens when Start runs on the new object.
    /// </summary>
    public static void GetScreenShot(RectTransform rect, System.Action<Texture2D> callback)
    {
        var go = new GameObject("ScreenShot");
        var util = go.AddComponent<ScreenShotUtility>();
        util.m_Rect = rect;
        util.m_Callback = callback;
        util.m_Type = ShotType.Simple;
    }

    public static void GetScreenShotEx(RectTransform rect, System.Action<Texture2D> callback)
    {
        var go = new GameObject("ScreenShot");
        var util = go.AddComponent<ScreenShotUtility>();
        util.m_Rect = rect;
        util.m_Callback = callback;
        util.m_Type = ShotType.Extension;
    }
}
