/*
 * Scene singleton that implements GestureListener with empty virtual handlers, so subclasses
 * override only the gestures they need. It also offers a check for whether the first touch lands
 * on UI.
 */
using UnityEngine;

public class GestureSingleton : SingletonOnce<GestureSingleton>, GestureListener
{
    public virtual void OnTap(TapGesture g)
    {
    }

    public virtual void OnDoubleTap(TapGesture g)
    {
    }

    public virtual void OnDrag(DragGesture g)
    {
    }

    public virtual void OnPinch(PinchGesture g)
    {
    }

    public virtual void OnTwist(TwistGesture g)
    {
    }

    public virtual void OnSwipe(SwipeGesture g)
    {
    }

    public virtual void OnLongPress(LongPressGesture g)
    {
    }

    public virtual void OnFingerDown(FingerDownEvent e)
    {
    }

    public virtual void OnFingerUp(FingerUpEvent e)
    {
    }

    public virtual void OnFingerMove(FingerMotionEvent e)
    {
    }

    public virtual bool IsTouchedOnGUI()
    {
        Debug.Log("IsTouchedOnGui native");
        // Only touches count: with none, e.g. mouse clicks in the editor, the method returns
        // false.
        if (Input.touchCount > 0)
        {
            // Only the first touch, and only in its Began or Ended phase, is tested, so a finger
            // held or moving over UI yields false.
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                Debug.LogFormat("IsTouchedOnGui native touch count:{0}:touch phase:{1}", Input.touchCount,
                    Input.GetTouch(0).phase);
                // Passing the fingerId makes the EventSystem test that touch's pointer rather than
                // the mouse pointer.
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    Debug.Log("IsTouchedOnGui native touch over UI");
                    return true;
                }
            }
        }

        return false;
    }
}
