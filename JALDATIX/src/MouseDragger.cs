/*
 * Moves its GameObject to follow a drag. OnDragBegan records the starting world point, and each
 * OnDragging call shifts the object by the change since the last point, so a drag must begin
 * before it moves. Start removes this component if no Collider2D is found on the object or its
 * children.
 */
using UnityEngine;

/// <summary>
/// 拖拽功能
/// </summary>
public class MouseDragger : MonoBehaviour
{
    protected Collider2D m_Collider;

    protected virtual void Start()
    {
        m_Collider = GetComponentInChildren<Collider2D>();
        if (m_Collider == null)
        {
            Debug.LogError("Error: MouseDragger can NOT found Collider.");
            // Destroys only this component, so the GameObject stays in the scene.
            ReleaseSelf();
            return;
        }
    }

    protected virtual void OnDestroy()
    {

    }

    protected Vector3 lastPos = Vector3.zero;

    public virtual void OnDragBegan(Vector3 world)
    {
        lastPos = world;
    }

    public virtual void OnDragEnded(Vector3 world)
    {

    }

    public virtual void OnDragging(Vector3 world)
    {
        Vector3 tDelta = world - lastPos;
        // The object keeps its z position, and Translate moves it along its own axes by default.
        transform.Translate(tDelta.x, tDelta.y, 0);

        lastPos = world;
    }

    public virtual void ReleaseSelf()
    {
        Destroy(this);
    }

    public virtual void Release()
    {
        Destroy(this.gameObject);
    }
}
