using UnityEngine;

/// <summary>
/// Hover state of a finger
/// </summary>
public enum FingerHoverPhase
{
    None    = 0,
    Enter   = 1,
    Exit    = 2,
}

/// <summary>
/// State of the motion of a finger
/// </summary>
public enum FingerMotionPhase
{
    None    = 0,
    Started = 1,
    Updated = 2,
    Ended   = 3,
}
