// Stand-in for Unity's Input: touches, mouse button 0 (made from the touches), keys and axes. There is no
// device: the host and the tests inject what a person does through the driver calls (SetTouch, SetKeyDown,
// SetAxis), each for the next frame only, and the game reads it back through Unity's read side.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Injected input keyed by the frame it belongs to (Engine.FrameCount during that frame); Engine.Frame ends it.
        static readonly Dictionary<int, List<Touch>> s_Touches = new Dictionary<int, List<Touch>>();
        static readonly Dictionary<KeyCode, int> s_KeyDownFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, KeyValuePair<int, float>> s_Axes = new Dictionary<string, KeyValuePair<int, float>>();
        static readonly Dictionary<int, Vector2> s_LastPosition = new Dictionary<int, Vector2>();
        static Vector2 s_MousePosition;
        static int s_MouseFrame = -1;
        static int s_EndedFrame = -1;

        static Input() { Engine.AddResetHook(Clear); }

        static int NextFrame { get { return Engine.FrameCount + 1; } }
        /// <summary>The frame whose input is read: none once the engine has ended the frame.</summary>
        static int ReadFrame { get { return s_EndedFrame == Engine.FrameCount ? -3 : Engine.FrameCount; } }

        /// <summary>Called by the engine at the end of each frame: that frame's input is gone.</summary>
        internal static void EndFrame()
        {
            lock (s_Touches)
            {
                FoldMouse();
                s_EndedFrame = Engine.FrameCount;
                foreach (int old in new List<int>(s_Touches.Keys)) if (old <= s_EndedFrame) s_Touches.Remove(old);
            }
        }

        // ---- driver side: the host and the tests ----

        /// <summary>A finger at a screen position (pixels, origin bottom left) in the given phase, for the next frame only.</summary>
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            lock (s_Touches)
            {
                int frame = NextFrame;
                if (!s_Touches.TryGetValue(frame, out List<Touch> list)) s_Touches[frame] = list = new List<Touch>();
                list.RemoveAll(t => t.fingerId == fingerId);
                Vector2 delta = phase != TouchPhase.Began && s_LastPosition.TryGetValue(fingerId, out Vector2 last) ? position - last : Vector2.zero;
                s_LastPosition[fingerId] = position;
                if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) s_LastPosition.Remove(fingerId);
                list.Add(new Touch { fingerId = fingerId, position = position, rawPosition = position, deltaPosition = delta, deltaTime = Engine.FrameStep, tapCount = 1, phase = phase });
            }
        }
        /// <summary>A key pressed for the next frame (GetKeyDown and GetKey true then) and let go in the frame after (GetKeyUp).</summary>
        public static void SetKeyDown(KeyCode key) { lock (s_Touches) s_KeyDownFrame[key] = NextFrame; }
        /// <summary>An axis value for the next frame only.</summary>
        public static void SetAxis(string axisName, float value) { lock (s_Touches) s_Axes[axisName] = new KeyValuePair<int, float>(NextFrame, value); }
        /// <summary>Forgets all injected input (a new run).</summary>
        public static void Clear()
        {
            lock (s_Touches)
            {
                s_Touches.Clear(); s_KeyDownFrame.Clear(); s_Axes.Clear(); s_LastPosition.Clear();
                s_MousePosition = Vector2.zero; s_MouseFrame = -1; s_EndedFrame = -1;
            }
        }

        // ---- read side ----
        static List<Touch> Current()
        {
            lock (s_Touches) return s_Touches.TryGetValue(ReadFrame, out List<Touch> list) ? list : new List<Touch>();
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static int touchCount { get { return Current().Count; } }
        public static Touch[] touches { get { return Current().ToArray(); } }
        public static Touch GetTouch(int index)
        {
            List<Touch> list = Current();
            if (index < 0 || index >= list.Count) throw new UnityException("Index out of bounds.");
            return list[index];
        }

        /// <summary>The first touch's position this frame, else the last position a touch had.</summary>
        public static Vector3 mousePosition
        {
            get
            {
                lock (s_Touches) { FoldMouse(); return s_MousePosition; }
            }
        }
        static void FoldMouse()
        {
            foreach (var kv in s_Touches)
            {
                if (kv.Key <= ReadFrame && kv.Key > s_MouseFrame && kv.Value.Count > 0) { s_MouseFrame = kv.Key; s_MousePosition = kv.Value[0].position; }
            }
        }
        static bool FirstTouch(out Touch touch)
        {
            List<Touch> list = Current();
            touch = list.Count > 0 ? list[0] : default(Touch);
            return list.Count > 0;
        }
        public static bool GetMouseButtonDown(int button) { return button == 0 && FirstTouch(out Touch t) && t.phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && FirstTouch(out Touch t) && (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled); }
        public static bool GetMouseButton(int button) { return button == 0 && FirstTouch(out Touch t) && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled; }

        static int KeyFrame(KeyCode key)
        {
            if (key == KeyCode.Mouse0) return -2;
            lock (s_Touches) return s_KeyDownFrame.TryGetValue(key, out int f) ? f : -2;
        }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButtonDown(0) : KeyFrame(key) == ReadFrame; }
        public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButton(0) : KeyFrame(key) == ReadFrame; }
        public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 ? GetMouseButtonUp(0) : KeyFrame(key) + 1 == ReadFrame; }
        /// <summary>Any key or touch held this frame (a touch counts as mouse button 0).</summary>
        public static bool anyKey
        {
            get
            {
                if (GetMouseButton(0)) return true;
                lock (s_Touches) foreach (int f in s_KeyDownFrame.Values) if (f == ReadFrame) return true;
                return false;
            }
        }
        public static bool anyKeyDown
        {
            get
            {
                if (GetMouseButtonDown(0)) return true;
                lock (s_Touches) foreach (int f in s_KeyDownFrame.Values) if (f == ReadFrame) return true;
                return false;
            }
        }

        public static float GetAxisRaw(string axisName)
        {
            lock (s_Touches) return s_Axes.TryGetValue(axisName, out var v) && v.Key == ReadFrame ? v.Value : 0f;
        }
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
    }
}
