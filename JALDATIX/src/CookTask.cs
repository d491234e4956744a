using System.Collections.Generic;

/// <summary>
/// The waiter's task from a tap on a cooker: walk to the cooker's area and work it (give, start, or
/// collect food).
/// </summary>
public class CookTask : BasicTask
{
    private readonly AreaBase m_Area;

    public CookTask(Waiter waiter, AreaBase area) : base(waiter)
    {
        m_Area = area;
    }

    protected override List<Tile2> GetTargets()
    {
        return m_Area.GetServiceTiles();
    }

    /// <summary>
    /// The tap marker goes first: a cooker group removes the marker of the sub-cooker that
    /// BeginCook then takes from its queue.
    /// </summary>
    protected override void OnArrived()
    {
        Content content = m_Area.CookContent;
        if (content == null)
        {
            return;
        }
        content.RemoveClickCheck();
        content.BeginCook(m_Waiter);
    }

    /// <summary>
    /// A cooker that the waiter just emptied flags that it wants the waiter again
    /// (MethodsProto.CheckWaiterWait); with the waiter still idle there, it starts its next round.
    /// </summary>
    public override void OnIdle()
    {
        Content content = m_Area.CookContent;
        if (IsCleaned || content == null)
        {
            return;
        }
        List<Content> contents = content.GetAllUnlockedContents();
        for (int i = 0; i < contents.Count; i++)
        {
            List<Methods> methods = contents[i].MethodsList;
            for (int j = 0; j < methods.Count; j++)
            {
                if (methods[j] != null)
                {
                    methods[j].CheckWaiterWait();
                }
            }
        }
    }

    /// <summary>
    /// A task cancelled before it got there takes its tap marker away.
    /// </summary>
    public override void Clean()
    {
        base.Clean();
        if (!IsArrived && m_Area.CookContent != null)
        {
            m_Area.CookContent.RemoveClickCheck();
        }
    }
}
