// Stand-in for the finger-gesture library's core: tracks the fingers from UnityEngine.Input once a frame and drives the recognizers and detectors.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the touches once a frame from a hook on the
/// engine's frame loop, then lets every enabled recognizer and detector look at the fingers.
/// </summary>
public static class FingerGestures
{
    /// <summary>
    /// One finger (a touch's fingerId). Positions are screen coordinates.
    /// </summary>
    public class Finger
    {
        public int Index { get; private set; }
        public bool IsDown { get; private set; }
        public Vector2 Position { get; private set; }
        public Vector2 StartPosition { get; private set; }
        public Vector2 PreviousPosition { get; private set; }
        public Vector2 DeltaPosition { get { return Position - PreviousPosition; } }
        public float StartTime { get; private set; }

        // What happened to the finger in the frame being processed.
        internal bool WentDown;
        internal bool WentUp;
        internal bool Moved;

        internal Finger(int index) { Index = index; }

        internal void BeginFrame()
        {
            WentDown = false; WentUp = false; Moved = false;
            PreviousPosition = Position;
        }
        internal void Press(Vector2 pos)
        {
            IsDown = true; WentDown = true;
            Position = pos; StartPosition = pos; PreviousPosition = pos;
            StartTime = Time.time;
        }
        internal void MoveTo(Vector2 pos)
        {
            if (pos == Position) return;
            Moved = true;
            Position = pos;
        }
        internal void Release()
        {
            IsDown = false; WentUp = true;
        }
    }

    /// <summary>
    /// A read-only list of fingers.
    /// </summary>
    public class FingerList : IEnumerable<Finger>
    {
        internal readonly List<Finger> m_List = new List<Finger>();

        public int Count { get { return m_List.Count; } }
        public Finger this[int index] { get { return m_List[index]; } }
        public IEnumerator<Finger> GetEnumerator() { return m_List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_List.GetEnumerator(); }
    }

    static readonly SortedDictionary<int, Finger> s_Fingers = new SortedDictionary<int, Finger>();
    static readonly FingerList s_Touches = new FingerList();
    static readonly List<FingerComponent> s_Components = new List<FingerComponent>();
    static readonly HashSet<int> s_Seen = new HashSet<int>();
    static bool s_Hooked;
    static bool s_ResetHookAdded;

    /// <summary>The fingers currently down, by index.</summary>
    public static FingerList Touches
    {
        get { EnsureHooked(); return s_Touches; }
    }

    internal static IEnumerable<Finger> AllFingers { get { return s_Fingers.Values; } }

    internal static void Register(FingerComponent c)
    {
        EnsureHooked();
        if (s_Components.Contains(c)) return;
        // Down detectors run first and up detectors last, so a finger's events keep their order.
        int i = s_Components.Count;
        while (i > 0 && s_Components[i - 1].Order > c.Order) i--;
        s_Components.Insert(i, c);
    }

    internal static void Unregister(FingerComponent c)
    {
        s_Components.Remove(c);
    }

    static void EnsureHooked()
    {
        if (!s_ResetHookAdded)
        {
            s_ResetHookAdded = true;
            Engine.AddResetHook(OnEngineReset);
        }
        if (s_Hooked) return;
        s_Hooked = true;
        Engine.OnFrame += OnFrame;
    }

    // Engine.Reset drops every frame hook; the next recognizer or Touches read hooks again.
    static void OnEngineReset()
    {
        s_Hooked = false;
        s_Fingers.Clear();
        s_Touches.m_List.Clear();
        s_Components.Clear();
    }

    static void OnFrame()
    {
        ReadInput();
        foreach (FingerComponent c in s_Components.ToArray())
        {
            if (!c || !c.isActiveAndEnabled) continue;
            try { c.ProcessFrame(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    static Finger GetFinger(int index)
    {
        Finger f;
        if (!s_Fingers.TryGetValue(index, out f))
        {
            f = new Finger(index);
            s_Fingers[index] = f;
        }
        return f;
    }

    static void ReadInput()
    {
        foreach (Finger f in s_Fingers.Values) f.BeginFrame();
        s_Seen.Clear();
        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
            Touch t = Input.GetTouch(i);
            Finger f = GetFinger(t.fingerId);
            s_Seen.Add(t.fingerId);
            if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                if (!f.IsDown) continue;
                f.MoveTo(t.position);
                f.Release();
            }
            else if (!f.IsDown) f.Press(t.position);
            else f.MoveTo(t.position);
        }
        // A touch is reported every frame it is down; one that is gone without an Ended phase has lifted.
        s_Touches.m_List.Clear();
        foreach (Finger f in s_Fingers.Values)
        {
            if (f.IsDown && !s_Seen.Contains(f.Index)) f.Release();
            if (f.IsDown) s_Touches.m_List.Add(f);
        }
    }
}

/// <summary>
/// Base of the recognizers and detectors: registered with the frame driver while enabled, and
/// raising their results by SendMessage to their GameObject (or EventMessageTarget).
/// </summary>
public abstract class FingerComponent : MonoBehaviour
{
    public bool UseSendMessage = true;
    public GameObject EventMessageTarget;

    protected virtual void OnEnable()
    {
        FingerGestures.Register(this);
    }

    protected virtual void OnDisable()
    {
        FingerGestures.Unregister(this);
    }

    internal abstract void ProcessFrame();
    internal virtual int Order { get { return 1; } }

    protected void Send(string message, object arg)
    {
        if (!UseSendMessage || string.IsNullOrEmpty(message)) return;
        GameObject target = EventMessageTarget ? EventMessageTarget : gameObject;
        target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }
}
