/*
 * Turns a timeline into arrival queues. ResetQueue fills CustomerQueue with items whose Time is
 * the running sum of each item's gap. It copies all but the first into ExCustomerQueue, which
 * GetNextFromExQueue hands out round-robin for extra customers. CycleCustomerComeQueue refills
 * itself when emptied, continuing from the last arrival time. ExtraCustomerComeQueue holds pushed
 * items with arrival times a fixed interval apart. Managers call TryPeek with elapsed time and
 * Dequeue an item once it is used.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 按配置表生成的来客队列
/// 固定长度，2021.2.3
/// </summary>
public class FixCustomerComeQueue : CustomerQueueCome
{
    protected TableTimeline TimeLine;

    public Queue<QueueItem> CustomerQueue;
    public int ComeCount;
    public List<QueueItem> ExCustomerQueue;
    protected int _exQueueIndex = 0;
    public FixCustomerComeQueue(TableTimeline timeLine)
    {
        TimeLine = timeLine;
        CustomerQueue = new Queue<QueueItem>();
        ExCustomerQueue = new List<QueueItem>();
    }

    public void Init()
    {
        ResetQueue(0);
    }

    protected void ResetQueue(float sumTime)
    {
        CustomerQueue.Clear();
        ExCustomerQueue.Clear();

        var customers = TimeLine.leveltimelineitems;
        for (int i = 0; i < customers.Count; i++)
        {
            // Gaps of 2, 3 and 5 from sumTime 0 give arrivals at 2, 5 and 10 seconds.
            sumTime += customers[i].time;
            QueueItem item = new QueueItem(customers[i], sumTime);
            CustomerQueue.Enqueue(item);
            // 额外队列，不包括初始地推顾客
            if (i > 0)
            {
                ExCustomerQueue.Add(item);
            }
        }
        ComeCount = CustomerQueue.Count;
    }

    /// <summary>
    /// 【获取队首顾客元素】
    /// 
    /// 只读
    /// </summary>
    /// <returns></returns>
    public override QueueItem Peek()
    {
        if (CustomerQueue != null && CustomerQueue.Count > 0)
        {
            return CustomerQueue.Peek();
        }
        return null;
    }

    /// <summary>
    /// 【尝试获取队首顾客元素】
    /// 
    /// 只读
    /// 如果队首顾客信息所对应的最小来店时间过来设定值时,发返回队首的顾客元素
    /// </summary>
    /// <param name="elapsedTime"></param>
    /// <returns></returns>
    public override QueueItem TryPeek(float elapsedTime)
    {
        if (CustomerQueue != null && CustomerQueue.Count > 0)
        {
            QueueItem queueItem = CustomerQueue.Peek();
            if (queueItem.Time <= elapsedTime)
            {
                return queueItem;
            }
        }
        return null;
    }

    public override void Dequeue()
    {
        CustomerQueue.Dequeue();
    }

    /// <summary>
    /// Wraps to the start after the last item. It needs at least two timeline items, because the
    /// first is never added here.
    /// </summary>
    public QueueItem GetNextFromExQueue()
    {
        if (ExCustomerQueue.Count <= _exQueueIndex)
        {
            _exQueueIndex = 0;
        }

        var result = ExCustomerQueue[_exQueueIndex];
        _exQueueIndex++;

        return result;
    }

    public override bool IsEmpty()
    {
        return CustomerQueue.Count == 0;
    }

    public float GetNextCustomerTime()
    {
        if (CustomerQueue.Count > 0)
        {
            return CustomerQueue.Peek().Time;
        }
        return -1;
    }
}

public class CycleCustomerComeQueue : FixCustomerComeQueue
{
    public CycleCustomerComeQueue(TableTimeline timeLine) : base(timeLine) { }

    /// <summary>
    /// When the last item leaves, the timeline restarts from that item's Time, so gaps 2, 3, 5
    /// ending at 10 continue at 12, 15 and 20.
    /// </summary>
    public override void Dequeue()
    {
        QueueItem item = CustomerQueue.Dequeue();
        if (CustomerQueue.Count == 0)
        {
            float sumTime = item == null ? 0 : item.Time;
            ResetQueue(sumTime);
        }
    }
}

// 额外来店队列
public class ExtraCustomerComeQueue : CustomerQueueCome
{
    public int _comeCount;
    private List<QueueItem> m_customerQueue;
    private List<float> m_comeTime;
    public ExtraCustomerComeQueue()
    {
        m_customerQueue = new List<QueueItem>();
        m_comeTime = new List<float>();
    }

    public override bool IsEmpty()
    {
        return m_customerQueue.Count == 0 || m_comeTime.Count == 0;
    }

    /// <summary>
    /// time is used only when no arrival times are held; each later push lands interval after the
    /// previous one. Three pushes at elapsed 30 with interval 5 give 30, 35 and 40.
    /// </summary>
    public void Push(QueueItem item, float time, float interval)
    {
        m_customerQueue.Add(item);
        if (m_comeTime.Count == 0)
        {
            m_comeTime.Add(time);
        }
        else
        {
            m_comeTime.Add(m_comeTime[m_comeTime.Count - 1] + interval);
        }
    }

    public override QueueItem TryPeek(float elapsedTime)
    {
        if (m_comeTime.Count > 0 && m_comeTime[0] <= elapsedTime)
        {
            return m_customerQueue[0];
        }
        return null;
    }

    /// <summary>
    /// Both lists must lose their first entry together so they stay aligned, since TryPeek reads
    /// index 0 of each.
    /// </summary>
    public override void Dequeue()
    {
        m_comeTime.Dequeue();
        m_customerQueue.Dequeue();
    }
}
