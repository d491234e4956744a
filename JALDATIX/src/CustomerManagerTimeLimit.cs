/// <summary>
/// Ends a level by time. The door closes once m_elapsedTime exceeds LevelTime, or LevelTime plus
/// LevelExtraTime in extra mode, and GetRemainTime goes negative after that. The cycling queue
/// repeats the timeline until then. StartExtra adds a props value to LevelExtraTime and, on its
/// first call only, pushes one extra item due now; arrivals still come from the main queue through
/// the base TryCreateCustomer.
/// </summary>
public class CustomerManagerTimeLimit : CustomerManagerBase
{
    public float LevelTime { get; set; }
    public float LevelExtraTime { get; set; }
    
    protected override void InitCustomerComeQueue()
    {
        _customerComeQueue = new CycleCustomerComeQueue(TimeLine);
    }
    
    public override void StartExtra()
    {
        bExtra = true;

        var pro = TableManager.GetPropsByID(12);
        LevelExtraTime += pro.value;
        if (_extraCustomerComeQueue == null)
        {
            _extraCustomerComeQueue = new ExtraCustomerComeQueue();

            float interval = 5f;
            _extraCustomerComeQueue.Push(_customerComeQueue.GetNextFromExQueue(), m_elapsedTime, interval);
        }
    }

    public override bool IsCloseDoor()
    {
        if (bExtra)
        {
            if ((m_elapsedTime > LevelTime + LevelExtraTime))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if ((m_elapsedTime > LevelTime))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public float GetRemainTime()
    {
        if (!bExtra)
        {
            return LevelTime - m_elapsedTime;
        }
        else
        {
            return LevelTime + LevelExtraTime - m_elapsedTime;
        }
    }
}
