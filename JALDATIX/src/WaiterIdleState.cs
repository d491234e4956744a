/// <summary>
/// Built with the task just finished (by the walking state), the first idle tick with nothing
/// queued lets that task follow up where the waiter stands (a cooker that was emptied starts its
/// next round). A queued task always comes first.
/// </summary>
public class WaiterIdleState : WaiterState
{
    private BasicTask m_FinishedTask;

    public WaiterIdleState()
    {
    }

    public WaiterIdleState(BasicTask finishedTask)
    {
        m_FinishedTask = finishedTask;
    }

    public override void OnEnter(Waiter waiter)
    {
        if (waiter.renderer != null)
        {
            waiter.renderer.Stand();
        }
    }

    public override void Update(Waiter waiter, float dt)
    {
        if (waiter.taskQueue.Count > 0)
        {
            m_FinishedTask = null;
            BasicTask task = waiter.DequeueTask();
            if (task != null)
            {
                task.Begin();
            }
            return;
        }

        if (m_FinishedTask != null)
        {
            BasicTask finished = m_FinishedTask;
            m_FinishedTask = null;
            finished.OnIdle();
        }
    }
}
