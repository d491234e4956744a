/// <summary>
/// Ends a level after a fixed number of customer groups. The door closes when m_leaveCount reaches
/// CustomerCount, or CustomerCount plus ExtraCount in extra mode. StartExtra raises ExtraCount by a
/// props value and pushes that many round-robin items into the extra queue, 5 seconds apart and
/// starting now. OnCustomerBeginLeave lowers the waiting count and counts a departure only outside
/// extra mode. AllCustomerLeaveEvent fires when every timeline group has left, or when the door is
/// closed and nobody waits. In extra mode it fires when the extra queue is empty and nobody waits,
/// which also ends extra mode. GMFailure sets the leave count to the limit.
/// </summary>
public class CustomerManagerCountLimit : CustomerManagerBase
{
    public int ExtraCount; // for extra 
    public int CustomerCount { get; set; }

    protected override void InitCustomerComeQueue()
    {
        _customerComeQueue = new FixCustomerComeQueue(TimeLine);
    }

    public override void StartExtra()
    {
        bExtra = true;

        var pro = TableManager.GetPropsByID(11);
        ExtraCount += pro.value;

        if (_extraCustomerComeQueue == null)
        {
            _extraCustomerComeQueue = new ExtraCustomerComeQueue();
        }
        float interval = 5f;
        for (int i = 0; i < pro.value; i++)
        {
            _extraCustomerComeQueue.Push(_customerComeQueue.GetNextFromExQueue(), m_elapsedTime, interval);
        }
    }

    public override bool IsCloseDoor()
    {
        if (bExtra)
        {
            if (CustomerCount + ExtraCount == m_leaveCount)
            {
                return true;
            }
        }
        else if (CustomerCount == m_leaveCount)
        {
            return true;
        }

        return false;
    }

    public int GetRemainCount()
    {
        return CustomerCount + ExtraCount - m_comeCount;
    }

    protected override void TryCreateCustomer()
    {
        if (!IsCloseDoor())
        {
            if (bExtra)
            {
                TryPopCustomer(_extraCustomerComeQueue);
            }
            else
            {
                TryPopCustomer(_customerComeQueue);
            }
        }
    }

    public override void OnCustomerBeginLeave()
    {
        m_waitCustomerGroupCount--;
        if (bExtra)
        {
            if (_extraCustomerComeQueue.IsEmpty() && m_waitCustomerGroupCount == 0)
            {
                bExtra = false;
                EventManager.Instance.Trigger<AllCustomerLeaveEvent>().Trigger();
            }
        }
        else
        {
            m_leaveCount++;
            if (m_leaveCount == GetTotalCustomerCount())
            {
                EventManager.Instance.Trigger<AllCustomerLeaveEvent>().Trigger();
            }
            else
            {
                if (IsCloseDoor())
                {
                    if (m_waitCustomerGroupCount == 0)
                    {
                        EventManager.Instance.Trigger<AllCustomerLeaveEvent>().Trigger();
                    }
                }
            }
        }
    }

    public override void GMFailure()
    {
        if (bExtra)
        {
            m_leaveCount = CustomerCount + ExtraCount;
        }
        else
        {
            m_leaveCount = CustomerCount;
        }
    }
}
