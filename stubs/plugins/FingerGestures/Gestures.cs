// Stand-in for the finger-gesture library's gesture results: what a recognizer hands to its handlers.
using UnityEngine;

/// <summary>
/// Phase of a gesture that lasts over several frames (drag).
/// </summary>
public enum ContinuousGesturePhase
{
    None    = 0,
    Started = 1,
    Updated = 2,
    Ended   = 3,
}

/// <summary>
/// A recognised gesture. Positions are screen coordinates.
/// </summary>
public abstract class Gesture
{
    public Vector2 Position { get; internal set; }
    public Vector2 StartPosition { get; internal set; }
    public float StartTime { get; internal set; }
    public float ElapsedTime { get { return Time.time - StartTime; } }
    public GestureRecognizer Recognizer { get; internal set; }
}

public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; internal set; }
}

public class TapGesture : Gesture
{
    public int Taps { get; internal set; }
}

public class LongPressGesture : Gesture
{
}

public class DragGesture : ContinuousGesture
{
    /// <summary>Move since the previous report of this drag.</summary>
    public Vector2 DeltaMove { get; internal set; }
    public Vector2 TotalMove { get { return Position - StartPosition; } }
}

public class SwipeGesture : Gesture
{
}

public class PinchGesture : ContinuousGesture
{
}

public class TwistGesture : ContinuousGesture
{
}
