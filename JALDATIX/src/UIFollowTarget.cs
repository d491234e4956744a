/*
 * 将一个2D物体或者3D显示为物体上的UI
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIFollowTarget : MonoBehaviour
{
    public Canvas m_Canvas;
    public Camera m_GameCamera;
    public Transform m_Target;

    public CanvasMode canvasMode = CanvasMode.Camera;

    private Transform trans;
    private Vector3 vPos = Vector3.zero;

    /// <summary>
    /// Caches the transform here as well as in Start, so Follow can place the UI immediately, even
    /// if Init is called before Start has run.
    /// </summary>
    public void Init(Canvas canvas, Camera targetCamera, Transform target)
    {
        m_Canvas = canvas;
        m_Target = target;
        m_GameCamera = targetCamera;
        trans = transform;
        Follow();
    }
    void Start()
    {
        trans = transform;
    }

    // Update is called once per frame
    void Update()
    {
        Follow();
    }
    /// <summary>
    /// Projects the target's world position to screen pixels through m_GameCamera; does nothing
    /// while m_Target is null.
    /// </summary>
    void Follow()
    {
        if (m_Target != null)
        {
            switch (canvasMode)
            {
                // World mode leaves the position unchanged.
                case CanvasMode.World:
                    break;
                case CanvasMode.Camera:
                    {
                        Vector3 vScreenPos = m_GameCamera.WorldToScreenPoint(m_Target.position);
                        // Maps the screen point onto the canvas plane as seen by the canvas
                        // camera; if that fails, the UI keeps its last position.
                        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_Canvas.transform as RectTransform, vScreenPos, m_Canvas.worldCamera, out vPos))
                        {
                            trans.position = vPos;
                        }
                    }
                    break;
                case CanvasMode.Overlay:
                    // For an overlay canvas, screen pixels are used directly as world positions.
                    vPos = m_GameCamera.WorldToScreenPoint(m_Target.position);
                    trans.position = vPos;
                    break;
            }
        }
    }
}
