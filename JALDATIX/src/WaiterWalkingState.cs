using System.Collections.Generic;

/// <summary>
/// The way is set on entering (LiteRole.FindPath picks the nearest tile and the straight walk); a
/// waiter already there arrives at once. A task cleaned on the way (level reset, celebration, guide)
/// stops the walk, and nothing is done on arrival.
/// </summary>
public class WaiterWalkingState : WaiterState
{
    private readonly List<Tile2> m_EndPoints;
    private readonly BasicTask m_Task;
    private bool m_Arrived;
    private bool m_Finished;

    public WaiterWalkingState(List<Tile2> endPoints, BasicTask task = null)
    {
        m_EndPoints = endPoints ?? new List<Tile2>();
        m_Task = task;
    }

    public override void OnEnter(Waiter waiter)
    {
        waiter.walkingTime = 0;
        m_Arrived = m_EndPoints.Count == 0 || !waiter.FindPath(m_EndPoints);
    }

    public override void Update(Waiter waiter, float dt)
    {
        if (m_Finished)
        {
            return;
        }
        if (m_Task != null && m_Task.IsCleaned)
        {
            m_Finished = true;
            waiter.ChangeState(new WaiterIdleState());
            return;
        }

        if (!m_Arrived)
        {
            m_Arrived = waiter.WalkStep(dt);
        }
        if (m_Arrived)
        {
            m_Finished = true;
            waiter.ChangeState(new WaiterIdleState(m_Task));
            if (m_Task != null)
            {
                m_Task.Arrive();
            }
        }
    }
}
