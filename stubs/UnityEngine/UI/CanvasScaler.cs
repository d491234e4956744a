// Stand-in for Unity's UI CanvasScaler (the scale of a root canvas from the screen size) and
// GraphicRaycaster (marks a canvas whose graphics a pointer can hit; EventSystem does the raycast).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] float m_MatchWidthOrHeight;
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Math.Max(0.01f, value); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

        /// <summary>The canvas scale for a screen size: fixed, matched to the reference resolution
        /// (width and height blended on a log scale by matchWidthOrHeight), or from the screen's dpi.</summary>
        internal float ComputeScaleFactor(Vector2 screen)
        {
            switch (m_UiScaleMode)
            {
                case ScaleMode.ScaleWithScreenSize:
                    if (m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f || screen.x <= 0f || screen.y <= 0f) return 1f;
                    double logW = Math.Log(screen.x / m_ReferenceResolution.x, 2), logH = Math.Log(screen.y / m_ReferenceResolution.y, 2);
                    return (float)Math.Pow(2, logW + (logH - logW) * m_MatchWidthOrHeight);
                case ScaleMode.ConstantPhysicalSize:
                    return Screen.dpi > 0f ? Screen.dpi / 96f : 1f;
                default:
                    return m_ScaleFactor;
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
