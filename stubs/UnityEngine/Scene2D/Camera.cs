// Stand-in for Unity's Camera: Camera.main, its settings, and the screen/viewport/world conversions worked out
// for an orthographic view from Screen's size, the camera's transform and orthographicSize (a perspective
// camera is treated the same way). Render() draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Enabled = new List<Camera>();
        static bool s_Hooked;

        float m_Aspect = -1f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }

        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in s_Enabled)
                {
                    if (c.m_Destroyed || !c.isActiveAndEnabled) continue;
                    if (c.gameObject.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                // Unity gives null when no enabled camera is tagged MainCamera. This stub falls
                // back to the first enabled camera instead, so code that checks Camera.main for
                // null may act differently here.
                return first;
            }
        }
        /// <summary>The camera being rendered with: none, since nothing renders (null during Update in Unity too).</summary>
        public static Camera current { get { return null; } }

        internal override void OnEngineEnable()
        {
            if (!s_Hooked) { s_Hooked = true; Engine.AddResetHook(() => { s_Enabled.Clear(); }); }
            if (!s_Enabled.Contains(this)) s_Enabled.Add(this);
        }
        internal override void OnEngineDisable() { s_Enabled.Remove(this); }

        /// <summary>Nothing is drawn: a render leaves the target texture as it was.</summary>
        public void Render() { }

        // ---- sizes ----
        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight);
            }
        }
        public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }
        public void ResetAspect() { m_Aspect = -1f; }

        // ---- conversions: viewport (0..1) <-> world through the camera's view box ----
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfH = orthographicSize, halfW = halfH * aspect;
            Vector3 local = new Vector3((v.x * 2f - 1f) * halfW, (v.y * 2f - 1f) * halfH, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            float halfH = orthographicSize, halfW = halfH * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(halfW != 0f ? local.x / halfW * 0.5f + 0.5f : 0.5f, halfH != 0f ? local.y / halfH * 0.5f + 0.5f : 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (s.x - p.x) / p.width : 0f, p.height != 0f ? (s.y - p.y) / p.height : 0f, s.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
    }
}
