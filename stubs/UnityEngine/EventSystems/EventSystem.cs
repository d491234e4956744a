// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, the EventSystem with its selection and
// pointer handling (raycast over UI graphics, then the pointer handlers that the objects implement),
// the event data and the handler interfaces. The host and the tests drive it through Tap, TypeText,
// PointerDown and PointerUp.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>Base of the UI components: the lifecycle messages as overridable methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() { m_Used = false; }
        public virtual void Use() { m_Used = true; }
        public virtual bool used { get { return m_Used; } }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
        public Vector3 worldPosition;
        public bool isValid { get { return gameObject != null; } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public List<GameObject> hovered = new List<GameObject>();
        /// <summary>The camera of the canvas that was pressed (null for an overlay canvas).</summary>
        public Camera pressEventCamera { get; internal set; }
        public Camera enterEventCamera { get { return pressEventCamera; } }
        internal GameObject m_ClickHandler;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        static readonly Dictionary<int, PointerState> s_Pointers = new Dictionary<int, PointerState>();
        static bool s_Hooked;

        [SerializeField] int m_DragThreshold = 10;
        [NonSerialized] GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        class PointerState
        {
            public PointerEventData data;
            public bool down;
            public int releasedFrame = -1;
            public GameObject overAtRelease;
        }

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => !s); return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set { if (s_Systems.Remove(value)) s_Systems.Insert(0, value); }
        }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, null); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            m_SelectionGuard = true;
            m_CurrentSelected = selected;
            m_SelectionGuard = false;
        }

        /// <summary>Whether the mouse pointer is over a UI object.</summary>
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        /// <summary>Whether the pointer (a finger id, or -1 for the mouse) is over a UI object: while it is
        /// down, and in the frame it was lifted.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            PointerState p;
            if (!s_Pointers.TryGetValue(pointerId, out p)) return false;
            if (p.down) return p.data.pointerEnter != null;
            return p.releasedFrame == Engine.FrameCount && p.overAtRelease != null;
        }

        internal override void OnEngineEnable()
        {
            if (!s_Hooked) { s_Hooked = true; Engine.AddResetHook(() => { s_Systems.Clear(); s_Pointers.Clear(); }); }
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }
        internal override void OnEngineDisable() { s_Systems.Remove(this); }

        // ---- the driver: what a finger does on the screen ----

        /// <summary>A finger tap on this object: pointer enter, down, up, click and exit, each to the
        /// object or its nearest ancestor that handles it, as Unity's input module sends them. The
        /// object must be active and not under a CanvasGroup that blocks raycasts. Returns whether a
        /// down, up or click handler received it (a Selectable that is not interactable does not count).
        /// The tap leaves no selection behind: the host's taps on the world do not pass through here,
        /// where in Unity their press would clear it.</summary>
        public static bool Tap(GameObject target)
        {
            if (target == null || !target.activeInHierarchy || !CanvasGroup.Allows(target, true)) return false;
            EventSystem es = current;
            var e = new PointerEventData(es) { pointerId = 0, button = PointerEventData.InputButton.Left };
            e.position = ScreenPositionOf(target);
            e.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = e.position, worldPosition = target.transform.position };
            Canvas canvas = Canvas.Nearest(target.transform);
            e.pressEventCamera = canvas != null ? canvas.EventCamera : Camera.main;
            bool received = Press(e, target);
            received |= Release(e, target);
            if (es != null) es.m_CurrentSelected = null;
            return received;
        }

        /// <summary>An InputField on the object (or below it) gets the text as if typed, each accepted
        /// character firing onValueChanged, and then submitted (onEndEdit). False without one.</summary>
        public static bool TypeText(GameObject target, string text)
        {
            if (target == null || !target.activeInHierarchy) return false;
            InputField field = target.GetComponent<InputField>();
            if (field == null || !field.isActiveAndEnabled) field = target.GetComponentInChildren<InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
            field.TypeAndSubmit(text ?? "");
            return true;
        }

        /// <summary>A pointer (finger id, or -1 for the mouse) goes down at a screen position: the UI
        /// graphic on top there gets enter and down, and the selection changes as in Unity (a press
        /// outside the selected object clears it). Returns the object hit, or null when the press is
        /// not on the UI. The input side calls this for every press, so that IsPointerOverGameObject
        /// and currentSelectedGameObject answer as on a phone.</summary>
        public static GameObject PointerDown(int pointerId, Vector2 screenPosition)
        {
            PointerState p;
            if (!s_Pointers.TryGetValue(pointerId, out p)) s_Pointers[pointerId] = p = new PointerState();
            var e = new PointerEventData(current) { pointerId = pointerId, button = PointerEventData.InputButton.Left, position = screenPosition };
            p.data = e; p.down = true; p.releasedFrame = -1; p.overAtRelease = null;
            Canvas canvas;
            GameObject hit = Raycast(screenPosition, out canvas);
            e.pointerCurrentRaycast = new RaycastResult { gameObject = hit, screenPosition = screenPosition, worldPosition = hit != null ? hit.transform.position : Vector3.zero };
            e.pressEventCamera = canvas != null ? canvas.EventCamera : null;
            if (hit != null) Press(e, hit);
            else Deselect(null, e);
            return hit;
        }

        /// <summary>The pointer is lifted at a screen position: up to the pressed object, click when
        /// lifted over the same click handler, then exit.</summary>
        public static void PointerUp(int pointerId, Vector2 screenPosition)
        {
            PointerState p;
            if (!s_Pointers.TryGetValue(pointerId, out p) || !p.down) return;
            PointerEventData e = p.data;
            e.delta = screenPosition - e.position;
            e.position = screenPosition;
            Canvas canvas;
            GameObject hit = Raycast(screenPosition, out canvas);
            p.overAtRelease = e.pointerEnter;
            Release(e, hit);
            p.down = false;
            p.releasedFrame = Engine.FrameCount;
        }

        // ---- sending the events ----

        static bool Press(PointerEventData e, GameObject over)
        {
            e.eligibleForClick = true;
            e.delta = Vector2.zero;
            e.dragging = false;
            e.pressPosition = e.position;
            e.pointerPressRaycast = e.pointerCurrentRaycast;
            Deselect(over, e);
            Enter(e, over);
            int count;
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(over, e, (h, d) => h.OnPointerDown(d), out count);
            GameObject click = GetHandler<IPointerClickHandler>(over);
            if (pressed == null) pressed = click;
            float time = Time.unscaledTime;
            e.clickCount = pressed == e.pointerPress && time - e.clickTime < 0.3f ? e.clickCount + 1 : 1;
            e.clickTime = time;
            e.pointerPress = pressed;
            e.rawPointerPress = over;
            e.m_ClickHandler = click;
            e.pointerDrag = GetHandler<IDragHandler>(over);
            return count > 0;
        }

        static bool Release(PointerEventData e, GameObject over)
        {
            int count = Execute<IPointerUpHandler>(e.pointerPress, e, (h, d) => h.OnPointerUp(d));
            GameObject click = GetHandler<IPointerClickHandler>(over);
            if (e.m_ClickHandler != null && e.m_ClickHandler == click && e.eligibleForClick)
                count += Execute<IPointerClickHandler>(click, e, (h, d) => h.OnPointerClick(d));
            if (e.pointerDrag != null && e.dragging) Execute<IEndDragHandler>(e.pointerDrag, e, (h, d) => h.OnEndDrag(d));
            e.eligibleForClick = false;
            e.pointerPress = null;
            e.rawPointerPress = null;
            e.m_ClickHandler = null;
            e.dragging = false;
            e.pointerDrag = null;
            foreach (GameObject g in e.hovered.ToArray()) Execute<IPointerExitHandler>(g, e, (h, d) => h.OnPointerExit(d));
            e.hovered.Clear();
            e.pointerEnter = null;
            return count > 0;
        }

        static void Enter(PointerEventData e, GameObject over)
        {
            if (e.pointerEnter == over) return;
            foreach (GameObject g in e.hovered.ToArray()) Execute<IPointerExitHandler>(g, e, (h, d) => h.OnPointerExit(d));
            e.hovered.Clear();
            e.pointerEnter = over;
            for (Transform t = over != null ? over.transform : null; t != null; t = t.parent)
            {
                e.hovered.Add(t.gameObject);
                Execute<IPointerEnterHandler>(t.gameObject, e, (h, d) => h.OnPointerEnter(d));
            }
        }

        /// <summary>A press clears the selection unless it lands on the selected object (a pressed
        /// Selectable then selects itself).</summary>
        static void Deselect(GameObject over, BaseEventData e)
        {
            EventSystem es = current;
            if (es == null) return;
            Selectable s = over != null ? over.GetComponentInParent<Selectable>() : null;
            GameObject handler = s != null ? s.gameObject : null;
            if (handler != es.m_CurrentSelected) es.SetSelectedGameObject(null, e);
        }

        /// <summary>The components of an object that take an event: enabled and active, as Unity sends them.</summary>
        static T[] Handlers<T>(GameObject go)
        {
            if (go == null) return new T[0];
            return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();
        }
        static int Execute<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> send)
        {
            int count = 0;
            foreach (T h in Handlers<T>(go))
            {
                try { send(h, e); }
                catch (Exception ex) { Debug.LogException(ex); }
                if (!(h is Selectable s) || s.IsInteractable()) count++;
            }
            return count;
        }
        static GameObject GetHandler<T>(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Length > 0) return t.gameObject;
            }
            return null;
        }
        static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> send, out int count)
        {
            GameObject h = GetHandler<T>(go);
            count = h != null ? Execute(h, e, send) : 0;
            return h;
        }

        // ---- where things are on the screen ----

        /// <summary>The screen point of an object: its rectangle's centre seen through its canvas, else
        /// its position through the main camera.</summary>
        public static Vector2 ScreenPositionOf(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            Canvas canvas = Canvas.Nearest(go.transform);
            if (rt != null && canvas != null)
            {
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                return RectTransformUtility.WorldToScreenPoint(canvas.EventCamera, (corners[0] + corners[2]) * 0.5f);
            }
            Camera main = Camera.main;
            Vector3 p = go.transform.position;
            return main != null ? (Vector2)main.WorldToScreenPoint(p) : new Vector2(p.x, p.y);
        }

        /// <summary>The UI graphic on top at a screen point, as Unity's GraphicRaycaster finds it: an
        /// active raycast target under a canvas with an enabled GraphicRaycaster, not under a group that
        /// blocks raycasts, whose rectangle holds the point; the higher sorting order, then the later in
        /// the hierarchy, lies on top.</summary>
        internal static GameObject Raycast(Vector2 screenPosition, out Canvas hitCanvas)
        {
            hitCanvas = null;
            Graphic best = null;
            Canvas bestCanvas = null;
            CanvasUpdate.s_Graphics.RemoveAll(g => !g);
            foreach (Graphic g in CanvasUpdate.s_Graphics)
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget) continue;
                Canvas c = Canvas.Nearest(g.transform);
                if (c == null || !c.isActiveAndEnabled) continue;
                GraphicRaycaster r = c.GetComponent<GraphicRaycaster>();
                if (r == null || !r.isActiveAndEnabled) continue;
                RectTransform rt = g.rectTransform;
                if (rt == null || !CanvasGroup.Allows(g.gameObject, true)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(rt, screenPosition, c.EventCamera)) continue;
                if (best == null || OnTop(g, c, best, bestCanvas)) { best = g; bestCanvas = c; }
            }
            hitCanvas = bestCanvas;
            return best != null ? best.gameObject : null;
        }
        static bool OnTop(Graphic a, Canvas ca, Graphic b, Canvas cb)
        {
            bool oa = ca.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay, ob = cb.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay;
            if (oa != ob) return oa;
            int sa = ca.EffectiveSortingOrder, sb = cb.EffectiveSortingOrder;
            if (sa != sb) return sa > sb;
            return CompareDrawOrder(a.transform, b.transform) > 0;
        }
        static List<int> Path(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }
        static int CompareDrawOrder(Transform a, Transform b)
        {
            List<int> pa = Path(a), pb = Path(b);
            for (int i = 0; i < Math.Min(pa.Count, pb.Count); i++) if (pa[i] != pb[i]) return pa[i].CompareTo(pb[i]);
            return pa.Count.CompareTo(pb.Count);
        }
    }
}
