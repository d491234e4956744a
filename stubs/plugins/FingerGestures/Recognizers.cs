// Stand-in for the finger-gesture library's recognizers: tap, drag, long press, swipe, pinch and twist over the tracked fingers.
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
/// A finger held within MoveTolerance screen units for Duration seconds.
/// </summary>
public class LongPressRecognizer : GestureRecognizer<LongPressGesture>
{
    public float Duration = 1f;
    public float MoveTolerance = 10f;

    readonly HashSet<Finger> m_Candidates = new HashSet<Finger>();

    protected override string DefaultEventMessageName { get { return "OnLongPress"; } }

    internal override void ProcessFrame()
    {
        foreach (Finger f in FingerGestures.AllFingers)
        {
            if (f.WentDown) m_Candidates.Add(f);
            if (!m_Candidates.Contains(f)) continue;
            if (f.WentUp || Vector2.Distance(f.Position, f.StartPosition) > MoveTolerance)
            {
                m_Candidates.Remove(f);
                continue;
            }
            if (Time.time - f.StartTime < Duration - 1e-4f) continue;
            m_Candidates.Remove(f);
            Raise(Begin(new LongPressGesture(), f));
        }
    }
}

/// <summary>
/// A finger that went down and up within MaxDuration seconds, MinDistance screen units apart, at
/// MinVelocity screen units per second or faster.
/// </summary>
public class SwipeRecognizer : GestureRecognizer<SwipeGesture>
{
    public float MinDistance = 40f;
    public float MaxDuration = 0.5f;
    public float MinVelocity = 100f;

    protected override string DefaultEventMessageName { get { return "OnSwipe"; } }

    internal override void ProcessFrame()
    {
        foreach (Finger f in FingerGestures.AllFingers)
        {
            if (!f.WentUp) continue;
            Vector2 move = f.Position - f.StartPosition;
            float duration = Mathf.Max(Time.time - f.StartTime, 1e-3f);
            float velocity = move.magnitude / duration;
            if (move.magnitude < MinDistance || duration > MaxDuration || velocity < MinVelocity) continue;
            SwipeGesture g = Begin(new SwipeGesture(), f);
            g.Move = move;
            g.Velocity = velocity;
            Raise(g);
        }
    }
}

/// <summary>
/// Follows the first two fingers down; the gesture starts once their measure (gap or angle) has
/// changed by the threshold, reports each change, and ends when either lifts.
/// </summary>
public abstract class TwoFingerRecognizer<T> : GestureRecognizer<T> where T : ContinuousGesture, new()
{
    Finger m_A, m_B;
    float m_LastValue, m_Total;
    T m_Gesture;

    protected abstract float Measure(Vector2 a, Vector2 b);
    protected abstract float Difference(float now, float before);
    protected abstract float Threshold { get; }
    protected abstract void Fill(T gesture, float value, float delta, float total);

    internal override void ProcessFrame()
    {
        if (m_A != null && (!m_A.IsDown || !m_B.IsDown))
        {
            if (m_Gesture != null) Report(ContinuousGesturePhase.Ended, 0f);
            m_A = null; m_B = null; m_Gesture = null;
        }
        FingerGestures.FingerList touches = FingerGestures.Touches;
        if (m_A == null)
        {
            if (touches.Count < 2) return;
            m_A = touches[0]; m_B = touches[1];
            m_LastValue = Measure(m_A.Position, m_B.Position);
            m_Total = 0f;
            return;
        }
        float value = Measure(m_A.Position, m_B.Position);
        float delta = Difference(value, m_LastValue);
        m_LastValue = value;
        m_Total += delta;
        if (m_Gesture == null)
        {
            if (Mathf.Abs(m_Total) < Threshold) return;
            m_Gesture = new T();
            m_Gesture.StartPosition = (m_A.StartPosition + m_B.StartPosition) * 0.5f;
            m_Gesture.StartTime = Mathf.Max(m_A.StartTime, m_B.StartTime);
            Report(ContinuousGesturePhase.Started, m_Total);
        }
        else if (delta != 0f)
        {
            Report(ContinuousGesturePhase.Updated, delta);
        }
    }

    void Report(ContinuousGesturePhase phase, float delta)
    {
        m_Gesture.Position = (m_A.Position + m_B.Position) * 0.5f;
        m_Gesture.Phase = phase;
        Fill(m_Gesture, m_LastValue, delta, m_Total);
        Raise(m_Gesture);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_A = null; m_B = null; m_Gesture = null;
    }
}

/// <summary>
/// Two fingers moving apart or together by MinDistance screen units.
/// </summary>
public class PinchRecognizer : TwoFingerRecognizer<PinchGesture>
{
    public float MinDistance = 5f;

    protected override string DefaultEventMessageName { get { return "OnPinch"; } }
    protected override float Threshold { get { return MinDistance; } }
    protected override float Measure(Vector2 a, Vector2 b) { return Vector2.Distance(a, b); }
    protected override float Difference(float now, float before) { return now - before; }
    protected override void Fill(PinchGesture g, float value, float delta, float total)
    {
        g.Gap = value;
        g.Delta = delta;
    }
}

/// <summary>
/// Two fingers turning around each other by MinRotation degrees.
/// </summary>
public class TwistRecognizer : TwoFingerRecognizer<TwistGesture>
{
    public float MinRotation = 5f;

    protected override string DefaultEventMessageName { get { return "OnTwist"; } }
    protected override float Threshold { get { return MinRotation; } }
    protected override float Measure(Vector2 a, Vector2 b) { return Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg; }
    protected override float Difference(float now, float before)
    {
        return Mathf.Repeat(now - before + 180f, 360f) - 180f;
    }
    protected override void Fill(TwistGesture g, float value, float delta, float total)
    {
        g.DeltaRotation = delta;
        g.TotalRotation = total;
    }
}
