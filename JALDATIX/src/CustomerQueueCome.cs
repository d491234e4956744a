// time : 来店时间
// item : 来店人信息


public class QueueItem
{
    public LevelTimelineItem Item;
    /// <summary>
    /// Absolute arrival time on the manager's m_elapsedTime clock, not a gap.
    /// </summary>
    public float Time;

    public QueueItem(LevelTimelineItem item, float time)
    {
        Item = item;
        Time = time;
    }
}

/// <summary>
/// The defaults hold nothing; subclasses supply the items and the due check.
/// </summary>
public class CustomerQueueCome
{
    public virtual bool IsEmpty()
    {
        return false;
    }

    public virtual QueueItem TryPeek(float elapsedTime)
    {
        return null;
    }

    public virtual void Dequeue()
    {
    }

    public virtual QueueItem Peek()
    {
        return null;
    }
}
