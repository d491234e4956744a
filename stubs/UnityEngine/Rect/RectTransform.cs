// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility: a UI object's rectangle,
// anchored in its parent's rectangle and kept in step with the Transform's local position.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition = Vector2.zero;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        // The local x, y written from (or read into) m_AnchoredPosition last: a local position that
        // differs from it was set through the Transform, and the anchored position is read back from
        // it; otherwise the anchored values (which a view may also set directly) place the object.
        Vector2 m_SyncedLocal;
        bool m_Synced;

        public Vector2 anchorMin { get { return m_AnchorMin; } set { ChangeRect(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { ChangeRect(() => m_AnchorMax = value); } }
        public Vector2 pivot { get { return m_Pivot; } set { ChangeRect(() => m_Pivot = value); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { ChangeRect(() => m_SizeDelta = value); } }
        public Vector2 anchoredPosition
        {
            get { Sync(); return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; Apply(); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { m_AnchoredPosition = value; Apply(); Vector3 lp = localPosition; lp.z = value.z; localPosition = lp; }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                ChangeRect(() => { m_SizeDelta -= offset; m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot); });
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                ChangeRect(() => { m_SizeDelta += offset; m_AnchoredPosition += Vector2.Scale(offset, m_Pivot); });
            }
        }

        /// <summary>The rectangle in local space: the anchors' share of the parent's size plus sizeDelta, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect().size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 parentSize = ParentRect().size;
            ChangeRect(() => { Vector2 sd = m_SizeDelta; sd[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]); m_SizeDelta = sd; });
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            ChangeRect(() =>
            {
                float anchor = end ? 1f : 0f;
                m_AnchorMin[axis] = anchor; m_AnchorMax[axis] = anchor;
                m_SizeDelta[axis] = size;
                m_AnchoredPosition[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            });
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            for (RectTransform r = this; r != null; r = r.m_Parent as RectTransform) r.Sync();
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        // ---- keeping the anchored values and the local position in step ----
        Rect ParentRect()
        {
            RectTransform p = m_Parent as RectTransform;
            return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }
        /// <summary>The point in the parent that anchoredPosition is measured from: the anchors' rectangle at the pivot.</summary>
        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            Vector2 min = pr.min + Vector2.Scale(pr.size, m_AnchorMin);
            Vector2 max = pr.min + Vector2.Scale(pr.size, m_AnchorMax);
            return min + Vector2.Scale(max - min, m_Pivot);
        }
        void Sync()
        {
            Vector3 lp = localPosition;
            if (m_Synced && (lp.x != m_SyncedLocal.x || lp.y != m_SyncedLocal.y)) ReadBack();
            else Apply();
        }
        /// <summary>Brings this rect and every rect below it in step (the canvas update does it each frame).</summary>
        internal void SyncTree()
        {
            var tree = new List<RectTransform>();
            Collect(this, tree);
            foreach (RectTransform r in tree) r.Sync();
        }
        void ReadBack()
        {
            Vector3 lp = localPosition;
            m_AnchoredPosition = new Vector2(lp.x, lp.y) - AnchorReference();
            m_SyncedLocal = new Vector2(lp.x, lp.y);
            m_Synced = true;
        }
        /// <summary>Replacing a Transform keeps its position: the anchored position is read from it.</summary>
        internal override void OnAttached() { ReadBack(); }
        void Apply()
        {
            Vector2 p = AnchorReference() + m_AnchoredPosition;
            Vector3 lp = localPosition;
            localPosition = new Vector3(p.x, p.y, lp.z);
            m_SyncedLocal = p;
            m_Synced = true;
        }
        /// <summary>Changes this rectangle, keeping the anchored position of this object and of every
        /// rect below it (so stretched children follow their parent's new size, as in Unity).</summary>
        void ChangeRect(Action change)
        {
            var tree = new List<RectTransform>();
            Collect(this, tree);
            foreach (RectTransform r in tree) r.Sync();
            change();
            foreach (RectTransform r in tree) r.Apply();
        }
        static void Collect(RectTransform r, List<RectTransform> into)
        {
            into.Add(r);
            foreach (Transform c in r.m_Children) if (c is RectTransform cr) Collect(cr, into);
        }
        internal override void BeforeParentChange() { SyncTree(); }
        /// <summary>Keeping the world position reads the anchored position back from it; otherwise the
        /// anchored values stay and the local position follows (Instantiate under a parent).</summary>
        internal override void AfterParentChange(bool worldPositionStays)
        {
            var tree = new List<RectTransform>();
            Collect(this, tree);
            foreach (RectTransform r in tree)
            {
                if (worldPositionStays && r == this) r.ReadBack();
                else r.Apply();
            }
        }
        /// <summary>Sets a root canvas's rectangle to the given size (the screen, in canvas units).</summary>
        internal void SetRootSize(Vector2 size)
        {
            if (m_SizeDelta == size && m_AnchorMin == Vector2.zero && m_AnchorMax == Vector2.zero && m_Pivot == new Vector2(0.5f, 0.5f)) return;
            ChangeRect(() => { m_AnchorMin = Vector2.zero; m_AnchorMax = Vector2.zero; m_Pivot = new Vector2(0.5f, 0.5f); m_SizeDelta = size; });
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

        /// <summary>Where the ray through a screen point (from the camera, or straight into the screen
        /// without one) meets the rectangle's plane; false when it misses.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 origin, dir;
            if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
            else { origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)); dir = cam.transform.forward; }
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(dir, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            if (t < 0f) return false;
            worldPoint = origin + dir * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        internal static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }
    }
}
