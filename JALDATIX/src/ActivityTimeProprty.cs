using System;

public class ActivityTimeProprty
{
    private int m_BeginTime;     //开始时间
    private int m_EndTime;       //结束时间
    private int m_DisplayTime;   //显示时间

    public ActivityTimeProprty(string begin, string end, string displayEnd)
    {
        if (!string.IsNullOrEmpty(begin))
        {
            BeginTime = NewTimeUtils.UtcDateTimeToTimeStamp(DateTime.Parse(begin));
        }

        if (!string.IsNullOrEmpty(end))
        {
            EndTime = NewTimeUtils.UtcDateTimeToTimeStamp(DateTime.Parse(end));
        }

        if (!string.IsNullOrEmpty(displayEnd))
        {
            DisplayTime = NewTimeUtils.UtcDateTimeToTimeStamp(DateTime.Parse(displayEnd));
        }
    }

    public bool IsOpen()
    {
        long now = GameUtils.GetServerTimeInSecond();
        if (DisplayTime > 0)
        {
            return now >= BeginTime && now <= DisplayTime;
        }
        return now >= BeginTime && now <= EndTime;
    }

    public bool IsDisplay()
    {
        long now = GameUtils.GetServerTimeInSecond();
        return now >= EndTime && now <= DisplayTime;
    }

    public string GetInstanceId()
    {
        return $"{BeginTime}_{EndTime}";
    }

    public int GetCountDown()
    {
        int now = (int)GameUtils.GetServerTimeInSecond();
        int countdown = 0;
        if (now >= BeginTime && now <= EndTime)
        {
            countdown = EndTime - now;
        }
        else if (now >= EndTime && now <= DisplayTime)
        {
            countdown = DisplayTime - now;
        }
        return countdown;
    }

    public int BeginTime { get => m_BeginTime; set => m_BeginTime = value; }
    public int EndTime { get => m_EndTime; set => m_EndTime = value; }
    public int DisplayTime { get => m_DisplayTime; set => m_DisplayTime = value; }

    public void DebugSetEndTime(string end)
    {
#if UNITY_EDITOR
        EndTime = NewTimeUtils.UtcDateTimeToTimeStamp(DateTime.Parse(end));
#endif
    }
}
