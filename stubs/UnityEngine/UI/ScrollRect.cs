// Stand-in for Unity's UI ScrollRect: a content rectangle moved inside a viewport by drags or by the
// normalized position (0..1 of how far it is scrolled), onValueChanged after the content moved.
// Drags move the content with the pointer (clamped for MovementType.Clamped); there is no coasting.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only pointer drags and the normalized position move the content. Unity's ScrollRect also
    /// implements IScrollHandler for the mouse wheel and can drive linked scrollbars, neither of
    /// which exists in this stub.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStartLocal;
        [NonSerialized] Vector2 m_ContentStartPosition;
        [NonSerialized] Vector2 m_PrevPosition;
        [NonSerialized] bool m_HasPrev;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        public void StopMovement() { m_Velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStartLocal = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocal);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            if (!m_Dragging) OnBeginDrag(eventData);
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, eventData.pressEventCamera, out local)) return;
            Vector2 old = m_Content.anchoredPosition;
            Vector2 position = m_ContentStartPosition + (local - m_PointerStartLocal);
            if (!m_Horizontal) position.x = old.x;
            if (!m_Vertical) position.y = old.y;
            m_Content.anchoredPosition = position;
            // Elastic is treated like Unrestricted here: the content can be dragged past the edges
            // and stays there. Unity's Elastic instead springs the content back after the drag.
            if (m_MovementType == MovementType.Clamped) Clamp();
            float dt = Time.unscaledDeltaTime;
            if (dt > 0f) m_Velocity = (m_Content.anchoredPosition - old) / dt;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }

        /// <summary>After everything moved this frame: onValueChanged when the content moved.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            Vector2 p = m_Content.anchoredPosition;
            if (m_HasPrev && p != m_PrevPosition) m_OnValueChanged.Invoke(normalizedPosition);
            m_PrevPosition = p;
            m_HasPrev = true;
        }

        /// <summary>The viewport's and the content's rectangles, both in the viewport's local space.</summary>
        void GetBounds(out Rect view, out Rect content)
        {
            RectTransform vr = ViewRect;
            view = vr.rect;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 c in corners)
            {
                Vector2 l = vr.InverseTransformPoint(c);
                min = Vector2.Min(min, l); max = Vector2.Max(max, l);
            }
            content = new Rect(min, max - min);
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            Rect view, content;
            GetBounds(out view, out content);
            float hidden = content.size[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > content.min[axis] + 0.001f ? 1f : 0f;
            return (view.min[axis] - content.min[axis]) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Rect view, content;
            GetBounds(out view, out content);
            float hidden = content.size[axis] - view.size[axis];
            float offset = view.min[axis] - value * hidden - content.min[axis];
            if (Mathf.Abs(offset) <= 0.01f) return;
            Vector3 lp = m_Content.localPosition;
            lp[axis] += offset;
            m_Content.localPosition = lp;
        }

        /// <summary>Keeps the content covering the viewport: its left and top edges win when it is smaller.</summary>
        void Clamp()
        {
            Rect view, content;
            GetBounds(out view, out content);
            Vector3 lp = m_Content.localPosition;
            if (content.xMin > view.xMin) lp.x += view.xMin - content.xMin;
            else if (content.xMax < view.xMax) lp.x += view.xMax - content.xMax;
            if (content.yMax < view.yMax) lp.y += view.yMax - content.yMax;
            else if (content.yMin > view.yMin) lp.y += view.yMin - content.yMin;
            m_Content.localPosition = lp;
        }
    }
}
