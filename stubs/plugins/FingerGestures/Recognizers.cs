// Stand-in for the finger-gesture library's recognizers: tap and drag over the tracked fingers; long press, swipe,
// pinch and twist by name only.
using System;
using System.Collections.Generic;
using UnityEngine;
using Finger = FingerGestures.Finger;

/// <summary>
/// A recognizer raises its gesture through OnGesture and, when UseSendMessage is set, as the message
/// EventMessageName (or the recognizer's default name) with the gesture as argument.
/// </summary>
public abstract class GestureRecognizer : FingerComponent
{
    public string EventMessageName = "";

    protected abstract string DefaultEventMessageName { get; }

    protected string MessageName
    {
        get { return string.IsNullOrEmpty(EventMessageName) ? DefaultEventMessageName : EventMessageName; }
    }
}

public abstract class GestureRecognizer<T> : GestureRecognizer where T : Gesture
{
    public event Action<T> OnGesture;

    protected void Raise(T gesture)
    {
        gesture.Recognizer = this;
        if (OnGesture != null) OnGesture(gesture);
        Send(MessageName, gesture);
    }

    protected static T Begin(T gesture, Finger f)
    {
        gesture.StartPosition = f.StartPosition;
        gesture.Position = f.Position;
        gesture.StartTime = f.StartTime;
        return gesture;
    }
}

/// <summary>
/// Down then up within MaxDuration seconds and MoveTolerance screen units; RequiredTaps such taps,
/// each within MaxDelayBetweenTaps of the previous one, make one gesture.
/// </summary>
public class TapRecognizer : GestureRecognizer<TapGesture>
{
    public int RequiredTaps = 1;
    public float MaxDuration = 0.5f;
    public float MoveTolerance = 10f;
    public float MaxDelayBetweenTaps = 0.3f;

    readonly HashSet<Finger> m_Candidates = new HashSet<Finger>();
    int m_Taps;
    float m_LastTapTime;
    Vector2 m_FirstTapPosition;

    protected override string DefaultEventMessageName { get { return "OnTap"; } }

    internal override void ProcessFrame()
    {
        foreach (Finger f in FingerGestures.AllFingers)
        {
            if (f.WentDown) m_Candidates.Add(f);
            if (!m_Candidates.Contains(f)) continue;
            if (Vector2.Distance(f.Position, f.StartPosition) > MoveTolerance || Time.time - f.StartTime > MaxDuration)
            {
                m_Candidates.Remove(f);
                continue;
            }
            if (!f.WentUp) continue;
            m_Candidates.Remove(f);
            if (m_Taps > 0 && (Time.time - m_LastTapTime > MaxDelayBetweenTaps || Vector2.Distance(f.Position, m_FirstTapPosition) > MoveTolerance * 4f))
            {
                m_Taps = 0;
            }
            if (m_Taps == 0) m_FirstTapPosition = f.Position;
            m_Taps++;
            m_LastTapTime = Time.time;
            if (m_Taps < Mathf.Max(1, RequiredTaps)) continue;
            TapGesture g = Begin(new TapGesture(), f);
            g.Taps = m_Taps;
            m_Taps = 0;
            Raise(g);
        }
    }
}

/// <summary>
/// Starts once a finger has moved MoveTolerance screen units from where it went down, reports each
/// frame it moves, and ends when it lifts.
/// </summary>
public class DragRecognizer : GestureRecognizer<DragGesture>
{
    public float MoveTolerance = 10f;

    readonly HashSet<Finger> m_Candidates = new HashSet<Finger>();
    readonly Dictionary<Finger, DragGesture> m_Active = new Dictionary<Finger, DragGesture>();

    protected override string DefaultEventMessageName { get { return "OnDrag"; } }

    internal override void ProcessFrame()
    {
        foreach (Finger f in FingerGestures.AllFingers)
        {
            if (f.WentDown) m_Candidates.Add(f);
            DragGesture g;
            if (m_Active.TryGetValue(f, out g))
            {
                if (f.Moved || f.WentUp) Report(g, f, f.WentUp ? ContinuousGesturePhase.Ended : ContinuousGesturePhase.Updated);
            }
            else if (m_Candidates.Contains(f) && Vector2.Distance(f.Position, f.StartPosition) > MoveTolerance)
            {
                m_Candidates.Remove(f);
                g = Begin(new DragGesture(), f);
                g.Position = f.StartPosition;
                m_Active[f] = g;
                Report(g, f, ContinuousGesturePhase.Started);
                if (f.WentUp) Report(g, f, ContinuousGesturePhase.Ended);
            }
            if (f.WentUp)
            {
                m_Candidates.Remove(f);
                m_Active.Remove(f);
            }
        }
    }

    void Report(DragGesture g, Finger f, ContinuousGesturePhase phase)
    {
        g.DeltaMove = f.Position - g.Position;
        g.Position = f.Position;
        g.Phase = phase;
        Raise(g);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_Candidates.Clear();
        m_Active.Clear();
    }
}

/// <summary>
/// The game looks the long-press, swipe, pinch and twist recognizers up on its input object and
/// listens to them, but nothing adds them, so they recognise nothing.
/// </summary>
public class LongPressRecognizer : GestureRecognizer<LongPressGesture>
{
    protected override string DefaultEventMessageName { get { return "OnLongPress"; } }
    internal override void ProcessFrame() { }
}

public class SwipeRecognizer : GestureRecognizer<SwipeGesture>
{
    protected override string DefaultEventMessageName { get { return "OnSwipe"; } }
    internal override void ProcessFrame() { }
}

public class PinchRecognizer : GestureRecognizer<PinchGesture>
{
    protected override string DefaultEventMessageName { get { return "OnPinch"; } }
    internal override void ProcessFrame() { }
}

public class TwistRecognizer : GestureRecognizer<TwistGesture>
{
    protected override string DefaultEventMessageName { get { return "OnTwist"; } }
    internal override void ProcessFrame() { }
}
