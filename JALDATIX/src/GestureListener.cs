/*
 * Declares a listener with one callback for each recognized gesture and each raw finger event,
 * along with enums for recognizer state, reset timing and twist method.
 */
using UnityEngine;

public interface GestureListener
{
    void OnTap(TapGesture g);
    void OnDoubleTap(TapGesture g);
    void OnDrag(DragGesture g);
    void OnPinch(PinchGesture g);
    void OnTwist(TwistGesture g);
    void OnSwipe(SwipeGesture g);
    void OnLongPress(LongPressGesture g);
    void OnFingerDown(FingerDownEvent e);
    void OnFingerUp(FingerUpEvent e);
    void OnFingerMove(FingerMotionEvent e);
}

public enum GestureRecognitionState
{
    Ready           = 0,
    Started         = 1,
    InProgress      = 2,
    Failed          = 3,
    Ended           = 4,
    /// <summary>
    /// Recognized has the same value, 4, as Ended. A switch therefore can't hold case labels for
    /// both, and ToString may return either name.
    /// </summary>
    Recognized      = 4,
    FailAndRetry    = 5,
}

public enum GestureResetMode
{
    Default             = 0,
    NextFrame           = 1,
    EndOfTouchSequence  = 2,
}

public enum TwistMethod
{
    Standard    = 0,
    Pivot       = 1,
}
