/*
 * Drives customer arrival and AI for one level. IniData stores the timeline, builds the arrival
 * queue through the subclass hook and may pick a VIP slot; Update is then called each frame.
 * Update advances m_elapsedTime unless the timeline is paused or full patience is running.
 * UpdateDelta then offers a free dine area as m_takeoutMoveNumber, turns the next due queue item
 * into a takeout customer and updates every AI. Customers stay in ais from CustomerCome until
 * their onLeaveEnded callback removes them. Their onLeaveBegan reports to the virtual
 * OnCustomerBeginLeave, which subclasses use to count departures alongside their own close-door
 * rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
public class CustomerManagerBase
{
    private float m_startTime = 0.0f;
    protected float m_elapsedTime = 0.0f;
    private float m_pausedTime = 0.0f; // paused time accumulated during timeline pausing
    private bool m_bTimelinePaused = false;
    private bool m_bCustomerPaused = false;
    private bool m_bAiPaused = false;
    private Movenumber m_takeoutMoveNumber = null;
    private int m_totalCustomerCount = 0;
    protected int m_comeCount = 0; // 来了多少组顾客（不是人数）
    protected int m_leaveCount = 0; // 走了多少组顾客（不是人数）
    protected int m_waitCustomerGroupCount = 0; // 未进店 + 排队点餐 + 排队取餐的顾客（不包括未找到座位的）
    protected int m_beforeLeaveCustomerGroupCount = 0; // 未开始离店动画的顾客
    protected List<AICustomer> ais = new List<AICustomer>();
    protected bool bExtra;
    protected FixCustomerComeQueue _customerComeQueue;
    protected ExtraCustomerComeQueue _extraCustomerComeQueue;
    protected TableMap mapConfig;
    public TableTimeline TimeLine;
    private bool m_UseFullPatient;
    private float m_FullPatientTime;
    /// <summary>
    /// -1 means no VIP this level. Otherwise it is a zero-based arrival index compared with
    /// m_comeCount before the increment, so index 3 gives the fourth dine customer full patience.
    /// </summary>
    protected int m_VipIndex = -1;

    /// <summary>
    /// Must assign _customerComeQueue, because Start calls Init on it right after this; the base
    /// version assigns nothing.
    /// </summary>
    protected virtual void InitCustomerComeQueue()
    {
    }

    public void IniData(TableTimeline timeLine)
    {
        // TimeLine has to be set before Start, because a subclass's InitCustomerComeQueue builds
        // the queue from it.
        this.TimeLine = timeLine;

        TableLevel level = LevelManager.Instance.CurrentWorlMap.GetTableLevelByStageId(timeLine.id);
        mapConfig = TableManager.GetMapByID(level.mapId);

        Start();

        // Generate index of VIP customer
        if (Singleton<VipCustomerManager>.Instance.IsActive(level.mapId, level.id))
        {
            // Integer Range excludes the maximum, so with 10 timeline items the index is 0 to 9.
            m_VipIndex = UnityEngine.Random.Range(0, timeLine.leveltimelineitems.Count);
            Debug.LogFormat("QA-DEBUG: VIP index[start from 0] = {0}", m_VipIndex);
            Singleton<VipCustomerManager>.Instance.MarkUsed();
        }
    }

    public void Start()
    {
        InitCustomerComeQueue();

        _customerComeQueue.Init();

        bExtra = false;
        m_comeCount = 0;

        m_elapsedTime = 0.0f;
        m_pausedTime = 0.0f;
    }

    public void Stop()
    {
    }

    /// <summary>
    /// Ends every live customer, frees its dine area and resets all counters, then drops both
    /// queues, so IniData must run again before the next Update.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < ais.Count; i++)
        {
            if (ais[i].customer.dineArea != null)
            {
                ais[i].customer.dineArea.Clear();
            }
            ais[i].customer.HideOrderFrame(true);
            ais[i].customer.HideThinkFrame();
            ais[i].customer.OnLeaveEnded();
        }
        ais.Clear();

        bExtra = false;
        m_comeCount = 0;
        m_elapsedTime = 0.0f;
        m_pausedTime = 0.0f;
        m_totalCustomerCount = 0;
        m_leaveCount = 0;
        m_waitCustomerGroupCount = 0;
        m_beforeLeaveCustomerGroupCount = 0;

        _customerComeQueue = null;
        _extraCustomerComeQueue = null;
    }

    /// <summary>
    /// Zero or negative dt does nothing. While the timeline is paused only m_pausedTime grows.
    /// While full patience is active, m_FullPatientTime counts down in place of m_elapsedTime,
    /// which holds queued arrivals back. With 2 s left and dt 0.5, the fourth frame reaches 0, ends
    /// the period and fires PatientEndEvent. Creation and AI run in every case.
    /// </summary>
    public void Update(float dt)
    {
        if (dt <= 0.0f)
        {
            return;
        }

        if (m_bTimelinePaused)
        {
            m_pausedTime += dt;
        }
        else
        {
            if (m_UseFullPatient)
            {
                m_FullPatientTime -= dt;
                if (m_FullPatientTime <= 0)
                {
                    m_FullPatientTime = 0;
                    m_UseFullPatient = false;
                    EventManager.Instance.Trigger<PatientEndEvent>().Data().Trigger();
                }
            }
            else
            {
                m_elapsedTime += dt;
            }
        }

        UpdateDelta(dt);
    }

    /// <summary>
    /// These flags are separate from the timeline flag: PauseCustomer stops move-number dispatch
    /// and arrivals, and PauseAI stops AI updates.
    /// </summary>
    public void UpdateDelta(float dt)
    {
        if (!m_bCustomerPaused)
        {
            DispatchTakeoutMoveNumber();
            CheckCreateCustomer();
        }

        if (!m_bAiPaused)
        {
            UpdateAi(dt);
        }
    }

    public void UpdateAi(float dt)
    {
        if (ais != null && ais.Count > 0)
        {
            // Iterates a snapshot so that a customer removed from ais during its own Update, for
            // instance by onLeaveEnded calling RemoveCustomer, cannot shift this loop's indices.
            List<AICustomer> copy = new List<AICustomer>(ais);
            for (int i = 0; i < copy.Count; i++)
            {
                copy[i].Update(dt);
            }
        }
    }

    /// <summary>
    /// Restarts m_pausedTime so that it measures only the current pause.
    /// </summary>
    public void PauseTimeline()
    {
        m_bTimelinePaused = true;
        m_pausedTime = 0.0f;
    }

    public void ResumeTimeline(float elapsedTime = 0.0f)
    {
        m_bTimelinePaused = false;
        m_pausedTime = 0.0f;
        m_startTime -= elapsedTime;
    }

    public void PauseCustomer(bool isAnimationPaused = false)
    {
        m_bCustomerPaused = true;
        if (isAnimationPaused)
        {
            for (int i = 0; i < ais.Count; i++)
            {
                if (ais[i].customer != null)
                {
                    ais[i].customer.Pause();
                }
            }
        }
    }

    public void ResumeCustomer(bool isAnimationResumed = false)
    {
        m_bCustomerPaused = false;
        if (isAnimationResumed)
        {
            for (int i = 0; i < ais.Count; i++)
            {
                if (ais[i].customer != null)
                {
                    ais[i].customer.Resume();
                }
            }
        }
    }

    public void PauseAI()
    {
        m_bAiPaused = true;
    }

    public void ResumeAI()
    {
        m_bAiPaused = false;
    }

    /// <summary>
    /// Asks every AI to leave, even after one accepts, and returns true if at least one did.
    /// </summary>
    public bool ForceAllCuntomerLeave(bool isAngry = true)
    {
        bool b = false;
        for (int i = 0; i < ais.Count; i++)
        {
            if (ais[i].ForceLeave(isAngry))
            {
                b = true;
            }
        }
        return b;
    }

    /// <summary>
    /// Only EnterRoom customers, and AtBar customers whose Customer has not left, count as present.
    /// Any other state counts as gone, and an empty list gives true.
    /// </summary>
    public bool IsAllCuntomerLeaved()
    {
        bool bAllLeaved = true;
        for (int i = 0; i < ais.Count; i++)
        {
            if (ais[i].state == CustomerState.EnterRoom)
            {
                bAllLeaved = false;
                break;
            }
            if (ais[i].state == CustomerState.AtBar && !ais[i].customer.IsLeaved())
            {
                bAllLeaved = false;
                break;
            }
        }
        return bAllLeaved;
    }

    private void CheckCreateCustomer()
    {
        LevelManager.Instance.GetMap().RandomDineAreaIterator();
        TryCreateCustomer();
    }

    protected virtual void TryCreateCustomer()
    {
        if (!IsCloseDoor())
        {
            TryPopCustomer(_customerComeQueue);
        }
    }

    /// <summary>
    /// Caches the queue's ComeCount on the first call. Zero doubles as not cached, so Clear forces
    /// a re-read and an empty timeline re-reads every time.
    /// </summary>
    public int GetTotalCustomerCount()
    {
        if (m_totalCustomerCount == 0)
        {
            m_totalCustomerCount = _customerComeQueue.ComeCount;
        }
        return m_totalCustomerCount;
    }

    public virtual void OnCustomerBeginLeave()
    {
    }

    /// <summary>
    /// Ignored when the door is closed or the current move number is held by a customer (bUsing);
    /// otherwise it replaces it, including with null.
    /// </summary>
    public void SetMoveNumber(Movenumber mv)
    {
        if (IsCloseDoor())
        {
            return;
        }
        if (m_takeoutMoveNumber != null && m_takeoutMoveNumber.bUsing)
        {
            return;
        }
        m_takeoutMoveNumber = mv;
    }

    private float GetNextCustomerTime()
    {
        return _customerComeQueue.GetNextCustomerTime();
    }

    /// <summary>
    /// TryDeduceNewFoodGuide as shown returns false, so this gives -1 as the area preference.
    /// </summary>
    public int GetNextCustomerPreferedMoveNumber()
    {
        QueueItem head = _customerComeQueue.Peek();
        if (head != null && TryDeduceNewFoodGuide(head.Item, true))
        {
            return 0;
        }

        return -1;
    }

    /// <summary>
    /// Returns true whenever the head item is due, even when no unused move number is ready and no
    /// customer was made; the item then stays at the head for the next frame. A used move number is
    /// marked bUsing so that SetMoveNumber keeps it.
    /// </summary>
    public bool TryPopCustomer(CustomerQueueCome customerComeQueue)
    {
        QueueItem head = customerComeQueue.TryPeek(m_elapsedTime);
        if (head != null)
        {
            if (m_takeoutMoveNumber != null && !m_takeoutMoveNumber.bUsing)
            {
                customerComeQueue.Dequeue();
                var needGuide = TryDeduceNewFoodGuide(head.Item, false);
                CreateDineCustomer(head.Item, m_takeoutMoveNumber, null, needGuide);
                m_takeoutMoveNumber.bUsing = true;
            }

            return true;
        }

        return false;
    }

    public bool TryDeduceNewFoodGuide(LevelTimelineItem ct, bool justpeek)
    {
        return false;
    }

    /// <summary>
    /// Counts only the main queue, not the extra queue; 0 when no queue exists.
    /// </summary>
    public int GetRemainCustomer()
    {
        if (null != _customerComeQueue)
        {
            return _customerComeQueue.CustomerQueue.Count;
        }

        return 0;
    }

    /// <summary>
    /// Runs each unpaused frame. It first drops an unused move number while keeping a held one,
    /// then offers a new Movenumber if the map has an empty dine area.
    /// </summary>
    public void DispatchTakeoutMoveNumber()
    {
        SetMoveNumber(null);

        var map = LevelManager.Instance.GetMap();
        DineArea emptyArea = map.GetEmptyDinaArea(GetNextCustomerPreferedMoveNumber());
        if (emptyArea != null)
        {
            SetMoveNumber(new Movenumber(emptyArea));
        }
    }

    private void CreateDineCustomer(LevelTimelineItem itemCfg, Movenumber mv, Food forceFood, bool foodGuide)
    {
        // Checked before CustomerCome increments m_comeCount, so m_comeCount is this customer's
        // zero-based index.
        bool bUsePatientFull = m_comeCount == m_VipIndex;
        var inoutData = LevelManager.Instance.GetMap().GetInOutData();

        Customer customer = new Customer(itemCfg, bUsePatientFull) { inOutData = inoutData };
        AICustomer customerAI = new AICustomerTakeout();
        customerAI.customer = customer;
        customerAI.number = mv;

        customerAI.onLeaveBegan = () =>
        {
            OnCustomerBeginLeave();
        };
        customerAI.onLeaveEnded = () =>
        {
            RemoveCustomer(customerAI);
        };
        
        // The dine area is ordered before the AI is built and started.
        customerAI.number.dineArea.Order();
        
        CustomerCome(customerAI);
    }

    /// <summary>
    /// The area is wrapped without a null check and CreateGuideCustomer orders it at once, so
    /// posIndex must name an empty area.
    /// </summary>
    public Movenumber DispatchGuideMoveNumber(int posIndex)
    {
        var map = LevelManager.Instance.GetMap();
        var emptyDineArea = map.GetEmptyDinaArea(posIndex);

        Movenumber mv = new Movenumber(emptyDineArea);
        return mv;
    }

    /// <summary>
    /// Guide customers bypass CustomerCome and have no onLeaveBegan. They therefore change no
    /// counters, do not count toward the VIP index and never reach OnCustomerBeginLeave.
    /// </summary>
    public AICustomer CreateGuideCustomer(int customerType, int posIndex, List<int> foods)
    {
        LevelTimelineItem item = new LevelTimelineItem();
        item.time = 0;
        item.customerType = customerType;
        item.foods = foods.ToArray();

        var inoutData = LevelManager.Instance.GetMap().GetInOutData();

        Customer customer = new Customer(item, false) { inOutData = inoutData };
        AICustomer customerAI = new AICustomerGuide();
        customerAI.customer = customer;
        customerAI.number = DispatchGuideMoveNumber(posIndex);
        customerAI.onLeaveBegan = null;
        customerAI.onLeaveEnded = () => { RemoveCustomer(customerAI); };

        customerAI.number.dineArea.Order();

        customerAI.Build();
        customerAI.Start();
        ais.Add(customerAI);
        return customerAI;
    }

    /// <summary>
    /// Each group raises both waiting counters; subclasses lower m_waitCustomerGroupCount in
    /// OnCustomerBeginLeave.
    /// </summary>
    private void CustomerCome(AICustomer customerAi)
    {
        m_comeCount++;

        customerAi.Build();

        customerAi.Start();

        ais.Add(customerAi);
        m_waitCustomerGroupCount++;
        m_beforeLeaveCustomerGroupCount++;
    }

    public void RemoveCustomer(AICustomer customerAi)
    {
        ais.Remove(customerAi);
    }

    /// <summary>
    /// Returns the live list, so changes made by a caller affect what UpdateAi iterates.
    /// </summary>
    public List<AICustomer> GetCustomerList()
    {
        return ais;
    }

    public List<AICustomer> GetBarCustomerList()
    {
        List<AICustomer> aiCustomers = new List<AICustomer>();
        for (int i = 0; i < ais.Count; i++)
        {
            if (ais[i].state == CustomerState.AtBar)
            {
                aiCustomers.Add(ais[i]);
            }
        }
        return aiCustomers;
    }

    public virtual bool IsCloseDoor()
    {
        return false;
    }

    public virtual void StartExtra()
    {
    }

    /// <summary>
    /// False while a full-patience period runs; otherwise true if any customer is ordering without
    /// full patience.
    /// </summary>
    public bool CanUsePatientFull()
    {
        if (m_UseFullPatient)
        {
            return false;
        }
        for (int i = 0; i < ais.Count; i++)
        {
            var c = ais[i].customer;
            if (!c.IsPatienceFull && c.IsOrderState())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only ordering customers with patience left and a non-empty order are topped up, but the
    /// timer starts in any case and freezes m_elapsedTime for fullPatientTime seconds.
    /// </summary>
    public void PatientFullCustomer(int fullPatientTime)
    {
        for (int i = 0; i < ais.Count; i++)
        {
            var c = ais[i].customer;
            if (c.IsOrderState() && c.patience > 0 && !c.IsOrderEmpty())
            {
                c.PatientFull(fullPatientTime);
            }
        }

        m_FullPatientTime = fullPatientTime;
        m_UseFullPatient = true;
    }

    /// <summary>
    /// Unlike PatientFullCustomer, this starts no timer and ignores current patience.
    /// </summary>
    public void PatientFullByTryAgain()
    {
        for (int i = 0; i < ais.Count; i++)
        {
            var c = ais[i].customer;
            if (c.IsOrderState() && !c.IsOrderEmpty())
            {
                c.PatientFullByTryAgain();
            }
        }
    }

    /// <summary>
    /// True when any customer who is still present and has patience left sits at or below the
    /// diamondFoodRecommend fraction of MaxPatience, for example 20 of 100 against 0.25.
    /// </summary>
    public bool NeedRecommendDiamondFood()
    {
        for (int i = 0; i < ais.Count; i++)
        {
            var c = ais[i].customer;
            if (!c.IsLeaved() && c.patience > 0)
            {
                if (c.patience / c.MaxPatience <= Singleton<Globals>.Instance.V.diamondFoodRecommend)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public virtual void GMFailure()
    {
    }
}
