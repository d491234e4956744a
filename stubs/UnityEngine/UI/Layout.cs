// Stand-in for Unity's UI layout: HorizontalLayoutGroup, VerticalLayoutGroup and GridLayoutGroup
// place their active children (each keeping its own size, or the grid's cell size) in a row, a
// column or a grid inside the padding, by the child alignment; ContentSizeFitter sizes an object to
// its layout group's or text's preferred size; LayoutElement can take a child out of the layout.
// The canvas update arranges them every frame and on Canvas.ForceUpdateCanvases.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        internal override void OnEngineEnable() { CanvasUpdate.Add(CanvasUpdate.s_Layouts, this); }
        internal override void OnEngineDisable() { CanvasUpdate.s_Layouts.Remove(this); }

        /// <summary>The children that take part: active, with a RectTransform, not ignoring layout.</summary>
        internal List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            foreach (Transform t in transform)
            {
                if (!(t is RectTransform rt) || !t.gameObject.activeInHierarchy) continue;
                LayoutElement le = t.gameObject.GetComponent<LayoutElement>();
                if (le != null && le.isActiveAndEnabled && le.ignoreLayout) continue;
                list.Add(rt);
            }
            return list;
        }
        internal abstract Vector2 PreferredSize();
        internal abstract void Arrange();

        /// <summary>Where a block of the given size starts along an axis (0 from the left, 1 from the top), by the alignment.</summary>
        protected float StartOffset(int axis, float requiredSpace)
        {
            Rect r = rectTransform.rect;
            float available = (axis == 0 ? r.width - m_Padding.horizontal : r.height - m_Padding.vertical);
            int a = (int)m_ChildAlignment;
            float align = axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + (available - requiredSpace) * align;
        }
        protected static void SetChildAlongAxis(RectTransform child, int axis, float pos, float size)
        {
            child.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }
    }

    /// <summary>
    /// Each child keeps its current rect size here and is only positioned. Unity's horizontal and
    /// vertical groups can also size children from their layout properties and stretch them to fill
    /// the space (childControlWidth/Height and childForceExpandWidth/Height). This stub has
    /// neither, so children never grow or shrink.
    /// </summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        internal Vector2 PreferredAlong(int axis)
        {
            List<RectTransform> children = Children();
            float along = 0f, across = 0f;
            foreach (RectTransform c in children)
            {
                Vector2 s = c.rect.size;
                along += s[axis];
                across = Math.Max(across, s[1 - axis]);
            }
            if (children.Count > 1) along += m_Spacing * (children.Count - 1);
            Vector2 size = Vector2.zero;
            size[axis] = along; size[1 - axis] = across;
            return size + new Vector2(m_Padding.horizontal, m_Padding.vertical);
        }
        internal void ArrangeAlong(int axis)
        {
            List<RectTransform> children = Children();
            Vector2 pref = PreferredAlong(axis);
            float pos = StartOffset(axis, pref[axis] - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical));
            foreach (RectTransform c in children)
            {
                Vector2 s = c.rect.size;
                SetChildAlongAxis(c, axis, pos, s[axis]);
                SetChildAlongAxis(c, 1 - axis, StartOffset(1 - axis, s[1 - axis]), s[1 - axis]);
                pos += s[axis] + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override Vector2 PreferredSize() { return PreferredAlong(0); }
        internal override void Arrange() { ArrangeAlong(0); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override Vector2 PreferredSize() { return PreferredAlong(1); }
        internal override void Arrange() { ArrangeAlong(1); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }

        /// <summary>Columns for n cells: fixed, from a fixed row count, or as many as fit the width
        /// (a square-ish grid when sizing the object itself).</summary>
        int Columns(int n, bool forPreferred)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (n + m_ConstraintCount - 1) / m_ConstraintCount);
            if (forPreferred) return Math.Max(1, (int)Math.Ceiling(Math.Sqrt(n)));
            float width = rectTransform.rect.width - m_Padding.horizontal;
            return Math.Max(1, (int)Math.Floor((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }
        Vector2 Required(int cols, int rows)
        {
            return new Vector2(cols * m_CellSize.x + Math.Max(0, cols - 1) * m_Spacing.x, rows * m_CellSize.y + Math.Max(0, rows - 1) * m_Spacing.y);
        }

        internal override Vector2 PreferredSize()
        {
            int n = Children().Count;
            int cols = Columns(n, false);
            int rows = (n + cols - 1) / cols;
            return new Vector2(Required(Columns(n, true), 1).x, Required(1, rows).y) + new Vector2(m_Padding.horizontal, m_Padding.vertical);
        }

        /// <summary>
        /// Cells always fill left to right, row by row, from the upper left. Unity's
        /// GridLayoutGroup also has startCorner and startAxis to change that order, which this stub
        /// lacks.
        /// </summary>
        internal override void Arrange()
        {
            List<RectTransform> children = Children();
            int n = children.Count;
            if (n == 0) return;
            int cols = Math.Min(Columns(n, false), n);
            int rows = (n + cols - 1) / cols;
            Vector2 required = Required(cols, rows);
            float x0 = StartOffset(0, required.x), y0 = StartOffset(1, required.y);
            for (int i = 0; i < n; i++)
            {
                SetChildAlongAxis(children[i], 0, x0 + (m_CellSize.x + m_Spacing.x) * (i % cols), m_CellSize.x);
                SetChildAlongAxis(children[i], 1, y0 + (m_CellSize.y + m_Spacing.y) * (i / cols), m_CellSize.y);
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        [SerializeField] FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        internal override void OnEngineEnable() { CanvasUpdate.Add(CanvasUpdate.s_Layouts, this); }
        internal override void OnEngineDisable() { CanvasUpdate.s_Layouts.Remove(this); }

        /// <summary>Sizes the object on each fitted axis to what its layout group, text or layout element prefers.</summary>
        internal void Fit()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            Vector2? pref = null;
            LayoutGroup group = GetComponent<LayoutGroup>();
            Text text = GetComponent<Text>();
            LayoutElement element = GetComponent<LayoutElement>();
            // Here a layout group comes first, then a Text, and a LayoutElement counts only when
            // neither is present. In Unity a LayoutElement whose preferred size is 0 or more wins,
            // because it has the higher layout priority by default.
            if (group != null && group.isActiveAndEnabled) pref = group.PreferredSize();
            else if (text != null && text.isActiveAndEnabled) pref = new Vector2(text.preferredWidth, text.preferredHeight);
            else if (element != null && element.isActiveAndEnabled) pref = new Vector2(element.preferredWidth, element.preferredHeight);
            if (pref == null) return;
            // MinSize is handled here exactly like PreferredSize. In Unity, MinSize sizes the
            // object to its minimum layout size instead.
            if (m_HorizontalFit != FitMode.Unconstrained && pref.Value.x >= 0f && Math.Abs(rt.rect.width - pref.Value.x) > 0.001f)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pref.Value.x);
            if (m_VerticalFit != FitMode.Unconstrained && pref.Value.y >= 0f && Math.Abs(rt.rect.height - pref.Value.y) > 0.001f)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pref.Value.y);
        }
    }
}
