// Stand-in for Unity's UnityEngine.Canvas, CanvasGroup and RenderMode, and the canvas update that
// Unity runs before drawing: root canvases sized to the screen, layout groups and size fitters
// arranged, graphics' meshes rebuilt (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_PlaneDistance = 100f;
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] float m_ScaleFactor = 1f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }

        /// <summary>True when no enabled canvas sits above this one.</summary>
        public bool isRootCanvas { get { return ParentCanvas(this) == null; } }
        public Canvas rootCanvas { get { Canvas c = this; for (Canvas p = ParentCanvas(c); p != null; p = ParentCanvas(p)) c = p; return c; } }

        /// <summary>Lays out every UI object now, as Unity does before drawing.</summary>
        public static void ForceUpdateCanvases() { CanvasUpdate.Run(); }

        internal override void OnEngineEnable() { CanvasUpdate.Add(CanvasUpdate.s_Canvases, this); }
        internal override void OnEngineDisable() { CanvasUpdate.s_Canvases.Remove(this); }

        static Canvas ParentCanvas(Canvas c)
        {
            Transform p = c.transform.parent;
            return p != null ? Nearest(p) : null;
        }
        /// <summary>The nearest enabled canvas on this object or above it.</summary>
        internal static Canvas Nearest(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                Canvas c = t.gameObject.GetComponent<Canvas>();
                if (c != null && c.enabled) return c;
            }
            return null;
        }
        /// <summary>The camera that a canvas's UI is seen through; null for an overlay (screen pixels are world units).</summary>
        internal Camera EventCamera
        {
            get
            {
                Canvas root = rootCanvas;
                if (root.m_RenderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (root.m_RenderMode == RenderMode.ScreenSpaceCamera) return root.m_Camera;
                return root.m_Camera != null ? root.m_Camera : Camera.main;
            }
        }
        /// <summary>The sorting order that decides which canvas lies on top: the nearest overriding or root canvas's.</summary>
        internal int EffectiveSortingOrder
        {
            get
            {
                for (Canvas c = this; c != null; c = ParentCanvas(c)) if (c.m_OverrideSorting || ParentCanvas(c) == null) return c.m_SortingOrder;
                return m_SortingOrder;
            }
        }

        /// <summary>A root screen-space canvas covers the screen: its size is the screen in canvas units
        /// (scaled by its CanvasScaler); an overlay lies in screen pixels, a camera canvas in front of its camera.</summary>
        internal void UpdateRoot()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || m_RenderMode == RenderMode.WorldSpace) return;
            Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            Vector2 screen = cam != null ? new Vector2(cam.pixelWidth, cam.pixelHeight) : new Vector2(Screen.width, Screen.height);
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            if (scaler != null && scaler.enabled)
            {
                m_ScaleFactor = scaler.ComputeScaleFactor(screen);
                m_ReferencePixelsPerUnit = scaler.referencePixelsPerUnit;
            }
            float s = m_ScaleFactor > 0f ? m_ScaleFactor : 1f;
            rt.SetRootSize(screen / s);
            if (cam == null)
            {
                rt.position = new Vector3(screen.x / 2f, screen.y / 2f, 0f);
                rt.rotation = Quaternion.identity;
                rt.localScale = Vector3.one * s;
            }
            else
            {
                float k = screen.y > 0f ? 2f * cam.orthographicSize * s / screen.y : 1f;
                rt.position = cam.transform.position + cam.transform.forward * m_PlaneDistance;
                rt.rotation = cam.transform.rotation;
                rt.localScale = Vector3.one * k;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }

        /// <summary>Whether the enabled groups on this object and above (up to one that ignores its parents) allow interaction / raycast hits.</summary>
        internal static bool Allows(GameObject go, bool raycasts)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (raycasts ? !g.m_BlocksRaycasts : !g.m_Interactable) return false;
                    stop |= g.m_IgnoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }
    }

    /// <summary>The per-frame canvas update (after LateUpdate) and Canvas.ForceUpdateCanvases.</summary>
    internal static class CanvasUpdate
    {
        internal static readonly List<Canvas> s_Canvases = new List<Canvas>();
        internal static readonly List<Graphic> s_Graphics = new List<Graphic>();
        internal static readonly List<Behaviour> s_Layouts = new List<Behaviour>();
        internal static readonly HashSet<Graphic> s_Dirty = new HashSet<Graphic>();
        static bool s_Running;

        static CanvasUpdate()
        {
            Engine.OnLateFrame += Frame;
            Engine.AddResetHook(() =>
            {
                s_Canvases.Clear(); s_Graphics.Clear(); s_Layouts.Clear(); s_Dirty.Clear();
                Engine.OnLateFrame += Frame;
            });
        }
        internal static void Add<T>(List<T> list, T item) { if (!list.Contains(item)) list.Add(item); }

        static void Frame()
        {
            try { Run(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void Run()
        {
            if (s_Running) return;
            s_Running = true;
            try
            {
                s_Canvases.RemoveAll(c => !c);
                foreach (Canvas c in s_Canvases.ToArray())
                {
                    if (!c || !c.isActiveAndEnabled || !c.isRootCanvas) continue;
                    c.UpdateRoot();
                    if (c.transform is RectTransform rt) rt.SyncTree();
                }

                // Deepest first, so a parent's size fitter sees its children's sizes; on one object the
                // fitter sizes it before its layout group arranges the children.
                s_Layouts.RemoveAll(l => !l);
                foreach (Behaviour l in s_Layouts.Where(l => l.isActiveAndEnabled).OrderByDescending(l => Depth(l.transform)).ThenBy(l => l is LayoutGroup ? 1 : 0).ToArray())
                {
                    if (l is ContentSizeFitter f) f.Fit();
                    else if (l is LayoutGroup g) g.Arrange();
                }

                Graphic[] dirty = s_Dirty.ToArray();
                s_Dirty.Clear();
                foreach (Graphic g in dirty) if (g && g.isActiveAndEnabled) g.Rebuild();
            }
            finally { s_Running = false; }
        }

        static int Depth(Transform t) { int d = 0; for (; t != null; t = t.parent) d++; return d; }
    }
}
