/// <summary>
/// Empty seats are handed to arriving customers (Map.GetEmptyDinaArea). Order reserves the seat as
/// soon as a customer is assigned to it, Sit marks the customer seated, and Leave or Clear free it
/// again. DinePos is the seat's index in the map's dinners list.
/// </summary>
public class DineArea
{
    public enum State
    {
        Empty,
        Ordered,
        Seated,
    }

    public DinnerData data;
    private readonly int m_DinePos;
    private State m_State = State.Empty;

    public DineArea(DinnerData data, int dinePos)
    {
        this.data = data;
        m_DinePos = dinePos;
    }

    public int DinePos
    {
        get { return m_DinePos; }
    }

    public State GetState()
    {
        return m_State;
    }

    /// <summary>
    /// Reserves an empty seat; a seat already reserved or taken keeps its state, so the repeated
    /// call made on the walk to the seat changes nothing.
    /// </summary>
    public void Order()
    {
        if (m_State == State.Empty)
        {
            m_State = State.Ordered;
        }
    }

    public void Sit()
    {
        m_State = State.Seated;
    }

    /// <summary>
    /// The seated customer has gone (or paid and is leaving): the seat is free for the next one.
    /// </summary>
    public void Leave()
    {
        m_State = State.Empty;
    }

    /// <summary>
    /// Drops any reservation, whatever the state: used when a customer is removed before sitting
    /// or when the level clears its customers.
    /// </summary>
    public void Clear()
    {
        m_State = State.Empty;
    }
}
