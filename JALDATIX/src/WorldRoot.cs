/*
 * Base for world-map anchors: each one listens for key-claimed events between Start and OnDestroy,
 * and OnEdgeChanged picks Show or Recycle by nearness to the visible range.
 */
using UnityEngine;

public class WorldRoot : MonoBehaviour, IEventHandler<WorldKeyClaimedEvent>
{
    protected static readonly int SAFE_GAP = 256;
    
    #region PROPERTIES

    /// <summary>
    /// Adds the parent's and grandparent's local x only when both exist; with only a parent, just
    /// this object's own x is returned.
    /// </summary>
    public virtual float LocalOffsetX
    {
        get
        {
            float offx = 0;
            offx = transform.localPosition.x;
            if (transform.parent != null && transform.parent.parent != null)
            {
                offx += transform.parent.localPosition.x + transform.parent.parent.localPosition.x;
            }
            return offx;
        }
    }
    #endregion

    protected virtual void Start()
    {
        EventManager.Instance.Subscribe<WorldKeyClaimedEvent>(this);
    }

    protected virtual void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<WorldKeyClaimedEvent>(this);
    }

    public virtual void Recycle()
    {
    }

    public virtual void Show()
    {
    }

    public virtual void OnEdgeChanged(float minEdge, float maxEdge, float offsetX)
    {
        int halfSafeGap = SAFE_GAP;
        offsetX += transform.localPosition.x;
        // The window spans SAFE_GAP * 0.5 = 128 on either side. Example: offset 0 and local x 1000
        // give 872 to 1128, so a maxEdge of 800 recycles the anchor while 900 shows it.
        float a = offsetX - halfSafeGap * 0.5f;
        float b = offsetX + halfSafeGap * 0.5f;
        if (a > maxEdge || b < minEdge)
        {
            Recycle();
        }
        else
        {
            Show();
        }
    }

    public virtual void OnNotify(WorldKeyClaimedEvent data)
    {
    }
}
