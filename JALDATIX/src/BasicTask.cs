using System.Collections.Generic;

/// <summary>
/// Begin is called when the task's turn comes (WaiterIdleState): with no tiles to go to the task
/// acts at once, otherwise the waiter walks and the task acts on arrival (OnArrived). Clean cancels
/// a task that is queued or under way, so it does nothing more. OnIdle is the task's chance to follow
/// up when the waiter is still idle at its place on the next tick.
/// </summary>
public class BasicTask
{
    protected readonly Waiter m_Waiter;
    private bool m_Cleaned;
    private bool m_Arrived;

    public BasicTask(Waiter waiter)
    {
        m_Waiter = waiter;
    }

    public bool IsCleaned
    {
        get { return m_Cleaned; }
    }

    protected bool IsArrived
    {
        get { return m_Arrived; }
    }

    public void Begin()
    {
        if (m_Cleaned || m_Waiter == null)
        {
            return;
        }
        List<Tile2> targets = GetTargets();
        if (targets == null || targets.Count == 0)
        {
            Arrive();
            return;
        }
        m_Waiter.ChangeState(new WaiterWalkingState(targets, this));
    }

    public void Arrive()
    {
        if (m_Cleaned || m_Arrived)
        {
            return;
        }
        m_Arrived = true;
        OnArrived();
    }

    public virtual void Clean()
    {
        m_Cleaned = true;
    }

    /// <summary>
    /// Where the waiter must go; null or empty to act where it stands.
    /// </summary>
    protected virtual List<Tile2> GetTargets()
    {
        return null;
    }

    protected virtual void OnArrived()
    {
    }

    public virtual void OnIdle()
    {
    }
}
