// Stand-in for the finger-gesture library's raw finger events and their detectors (down, up, motion).
using System;
using System.Collections.Generic;
using UnityEngine;
using Finger = FingerGestures.Finger;

/// <summary>
/// Something that happened to one finger. Position is in screen coordinates.
/// </summary>
public class FingerEvent
{
    public Finger Finger { get; internal set; }
    public Vector2 Position { get; internal set; }
    public FingerEventDetector Detector { get; internal set; }
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
    public float TimeHeldDown { get; internal set; }
}

public class FingerMotionEvent : FingerEvent
{
    public FingerMotionPhase Phase { get; internal set; }
}

/// <summary>
/// A detector raises its events through its C# events and, when UseSendMessage is set, as messages
/// to its GameObject (or EventMessageTarget).
/// </summary>
public abstract class FingerEventDetector : FingerComponent
{
    protected T Make<T>(Finger f) where T : FingerEvent, new()
    {
        T e = new T();
        e.Finger = f;
        e.Position = f.Position;
        e.Detector = this;
        return e;
    }
}

public class FingerDownDetector : FingerEventDetector
{
    public string MessageName = "OnFingerDown";
    public event Action<FingerDownEvent> OnFingerDown;
    internal override int Order { get { return 0; } }

    internal override void ProcessFrame()
    {
        foreach (Finger f in FingerGestures.AllFingers)
        {
            if (!f.WentDown) continue;
            FingerDownEvent e = Make<FingerDownEvent>(f);
            if (OnFingerDown != null) OnFingerDown(e);
            Send(MessageName, e);
        }
    }
}

public class FingerUpDetector : FingerEventDetector
{
    public string MessageName = "OnFingerUp";
    public event Action<FingerUpEvent> OnFingerUp;
    internal override int Order { get { return 2; } }

    internal override void ProcessFrame()
    {
        foreach (Finger f in FingerGestures.AllFingers)
        {
            if (!f.WentUp) continue;
            FingerUpEvent e = Make<FingerUpEvent>(f);
            e.TimeHeldDown = Time.time - f.StartTime;
            if (OnFingerUp != null) OnFingerUp(e);
            Send(MessageName, e);
        }
    }
}

/// <summary>
/// For each finger down, reports moving frames through OnFingerMove and still frames through
/// OnFingerStationary, each with Started, Updated and Ended phases.
/// </summary>
public class FingerMotionDetector : FingerEventDetector
{
    public string MoveMessageName = "OnFingerMove";
    public string StationaryMessageName = "OnFingerStationary";
    public event Action<FingerMotionEvent> OnFingerMove;
    public event Action<FingerMotionEvent> OnFingerStationary;

    enum Motion { None, Moving, Still }
    readonly Dictionary<Finger, Motion> m_State = new Dictionary<Finger, Motion>();

    internal override void ProcessFrame()
    {
        foreach (Finger f in FingerGestures.AllFingers)
        {
            Motion state;
            if (f.WentDown) m_State[f] = Motion.None;
            if (!m_State.TryGetValue(f, out state)) continue;
            if (f.IsDown && !f.WentDown)
            {
                Motion now = f.Moved ? Motion.Moving : Motion.Still;
                if (now != state) End(f, state);
                Raise(f, now, now != state ? FingerMotionPhase.Started : FingerMotionPhase.Updated);
                m_State[f] = now;
            }
            else if (f.WentUp)
            {
                if (f.Moved && state == Motion.Moving) Raise(f, Motion.Moving, FingerMotionPhase.Updated);
                End(f, state);
                m_State.Remove(f);
            }
        }
    }

    void End(Finger f, Motion state)
    {
        if (state != Motion.None) Raise(f, state, FingerMotionPhase.Ended);
    }

    void Raise(Finger f, Motion motion, FingerMotionPhase phase)
    {
        FingerMotionEvent e = Make<FingerMotionEvent>(f);
        e.Phase = phase;
        Action<FingerMotionEvent> handler = motion == Motion.Moving ? OnFingerMove : OnFingerStationary;
        if (handler != null) handler(e);
        Send(motion == Motion.Moving ? MoveMessageName : StationaryMessageName, e);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_State.Clear();
    }
}
