/*
 * Keeps this UI object at a target transform's position plus an offset and reapplies that on each
 * ScreenResizeEvent; Follow sets the target, subscribes, and places the object at once.
 */
using UnityEngine;

public class CanvasItemPositionFitter : MonoBehaviour, IEventHandler<ScreenResizeEvent>
{
    //跟随目标    
    protected Transform m_Target;
    protected Vector3 m_Offset = Vector3.zero;

    protected virtual void OnDestroy()
    {
        m_Target = null;
        EventManager.Instance.Unsubscribe<ScreenResizeEvent>(this);
    }

    public void Follow(Transform target, Vector3 offset)
    {
        m_Target = target;
        m_Offset = offset;

        EventManager.Instance.Unsubscribe<ScreenResizeEvent>(this);
        EventManager.Instance.Subscribe<ScreenResizeEvent>(this);

        // The message is never read, so passing null just forces an immediate placement.
        OnNotify(null);
    }

    public void OnNotify(ScreenResizeEvent msg)
    {
        if (m_Target == null)
        {
            return;
        }

        Vector3 position = m_Target.position + m_Offset;
        transform.position = position;
        transform.ResetPositionZ();
    }
}
