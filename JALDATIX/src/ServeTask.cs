using System.Collections.Generic;

/// <summary>
/// The waiter's task from a tap on a customer: walk to the customer's table and serve what it
/// ordered.
/// </summary>
public class ServeTask : BasicTask
{
    private readonly Customer m_Customer;

    public ServeTask(Waiter waiter, Customer customer) : base(waiter)
    {
        m_Customer = customer;
    }

    /// <summary>
    /// The service tiles of the customer's table, else the table's own tile. A customer that has
    /// already left its table gives nothing to walk to, and the task does nothing.
    /// </summary>
    protected override List<Tile2> GetTargets()
    {
        List<Tile2> tiles = new List<Tile2>();
        DineArea dine = m_Customer != null ? m_Customer.dineArea : null;
        if (dine == null || dine.data == null)
        {
            return tiles;
        }
        if (dine.data.ses != null && dine.data.ses.Count > 0)
        {
            tiles.AddRange(dine.data.ses);
        }
        else
        {
            tiles.Add(dine.data.p);
        }
        return tiles;
    }

    protected override void OnArrived()
    {
        if (m_Customer == null || m_Customer.dineArea == null || m_Customer.IsLeaved())
        {
            return;
        }
        m_Customer.OnServed(m_Waiter);
    }
}
