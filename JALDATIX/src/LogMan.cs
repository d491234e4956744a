/*
 * Builds analytics events from pooled objects, sends each to the channel, and batches server
 * payloads. SendToServer adds one JSON action to a buffer. A flushing call wraps the whole buffer
 * into a content payload and queues it, and Update then sends one queued payload per second.
 * SendToServerSpecial skips both the buffer and the queue.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.Networking;
using GameLog;

public class LogMan : Singleton<LogMan>
{
    /// <summary>
    /// Actions waiting for the next flushing call. Non-flushing events such as ShowAd wait here and
    /// go out together with the next flushing event.
    /// </summary>
    private List<string> m_AllLogToSend = new List<string>();

    /// <summary>
    /// Maps item type to the amount granted by the last in-app purchase, until the next spend of
    /// that item reads it.
    /// </summary>
    private Dictionary<string, int> lastIAPItemCount = new Dictionary<string, int>();

    private List<UserStepType> m_UserStepUploaded = new List<UserStepType>();

    private bool IsLoginStatSend;

    public static readonly int LOG_TIMEOUT = 5;

    /// <summary>
    /// Finished payloads waiting to be sent. Update takes one every SendInterval seconds.
    /// </summary>
    private List<string> SendList = new List<string>();
    private float SendInterval = 1f;
    private float sendTimes = 0f;

    /// <summary>
    /// Keeps a stack of ids for nested shop openings, so Current returns the innermost open shop's
    /// id.
    /// </summary>
    public class IDContext
    {
        public string MakeId()
        {
            // Random.Range with int bounds excludes the maximum, so the suffix runs from 1 to
            // 9999.
            return $"{Utils.GetDateString()}_{Random.Range(1, 10000)}";
        }

        public void Push()
        {
            m_Id.Push(MakeId());
        }

        public void Pop()
        {
            if (m_Id.Count > 0)
            {
                m_Id.Pop();
            }
        }

        public string Current()
        {
            if (m_Id.Count > 0)
            {
                return m_Id.StackPeek();
            }
            // Returns an empty id when no shop is open.
            return "";
        }

        private List<string> m_Id = new List<string>();
    }

    public LogMan.IDContext CurrentShopOpenId = new LogMan.IDContext();

    public void EnterLevelRecord(int map, int level, string tag = "None")
    {
        EnterLevel enterLevel = ObjectPool.Get<EnterLevel>().AllocTyped();

        enterLevel.levelId = level;
        enterLevel.mapId = map;
        enterLevel.levelTag = tag;
        enterLevel.levelStartTime = Utils.TotalMilliseconds();
        SendToServer(enterLevel, "EnterLevel", true);

        // The object can go back to the pool right after sending, because SendToServer has already
        // turned it into a JSON string.
        ObjectPool.Get<EnterLevel>().Free(enterLevel); // 释放
    }

    public void LevelInfoRecord(LevelEndInfo logData)
    {
        SendToServer(logData, "EndLevel", true);
    }

    public void ItemChangeRecord(string itemType, int delta, string reason, string param, int current, string param1 = "")
    {
        ItemChange itemChange = ObjectPool.Get<ItemChange>().AllocTyped();

        itemChange.item = itemType;
        itemChange.delta = delta;
        // A null or empty reason is logged as "-1".
        itemChange.itemChangeReason = string.IsNullOrEmpty(reason) ? "-1" : reason;
        itemChange.param = param;
        itemChange.param1 = param1;
        itemChange.current = current;
        itemChange.last_iap = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.tp;
        itemChange.maxlevelid = Singleton<BackgroundDataManager>.Instance.MaxLevelId;

        // A purchase grant stores its amount. The next spend of the same item reports that amount
        // as last_iap and removes the entry. Example: iap +50 then -10 logs last_iap 50, and a
        // later -5 falls back to the stored currency value. A delta of 0 touches neither branch.
        if (reason == "iap" && delta > 0)
        {
            if (lastIAPItemCount.ContainsKey(itemType))
            {
                lastIAPItemCount[itemType] = delta;
            }
            else
            {
                lastIAPItemCount.Add(itemType, delta);
            }
        }
        else if (delta < 0)
        {
            if (lastIAPItemCount.ContainsKey(itemType))
            {
                itemChange.last_iap = lastIAPItemCount[itemType];
                lastIAPItemCount.Remove(itemType);
            }
        }

        SendToServer(itemChange, "ItemChange", true);

        ObjectPool.Get<ItemChange>().Free(itemChange); // 释放
    }

    public void LoginRecord(string tag)
    {
        LoginLog login = ObjectPool.Get<LoginLog>().AllocTyped();

        login.info = tag;
        // Login and purchase events are sent at once instead of being batched.
        SendToServerSpecial(login, "LoginLog");

        ObjectPool.Get<LoginLog>().Free(login); // 释放
    }

    public void PopupShop()
    {
        // Must be paired with CloseShop, or the id stack keeps growing.
        CurrentShopOpenId.Push();
    }

    public void CloseShop()
    {
        CurrentShopOpenId.Pop();
    }

    public void PurchaseRecord(string productId, float price)
    {
        PurchaseLog log = ObjectPool.Get<PurchaseLog>().AllocTyped();

        log.productId = productId;
        log.price = price;
        SendToServerSpecial(log, "PurchaseLog");

        ObjectPool.Get<PurchaseLog>().Free(log); // 释放
    }

    public void UIClickRecord(UIClick id, string arg1 = "", string arg2 = "", string arg3 = "")
    {
        UIClickInfo click = ObjectPool.Get<UIClickInfo>().AllocTyped();
        click.location = Singleton<BackgroundDataManager>.Instance.IsInIsland ? 1 : 0;

        click.eventId = (int)id;

        click.arg1 = arg1;
        click.arg2 = arg2;
        click.arg3 = arg3;

        SendToServer(click, "UiClick", true);

        ObjectPool.Get<UIClickInfo>().Free(click);
    }

    public void UserStepRecord(UserStepType step, bool getData = true)
    {
    }

    public void UserStepRecordNew(string step)
    {
        UserStepNew log = ObjectPool.Get<UserStepNew>().AllocTyped();

        // Goes only to the channel, not to the log server.
        SentToChannel(log, step);
        ObjectPool.Get<UserStepNew>().Free(log);
    }

    public void ErrorRecord(string protocol, string errortype, int errorno, string errormsg)
    {
        ErrorInfo errorInfo = ObjectPool.Get<ErrorInfo>().AllocTyped();

        errorInfo.protocol = protocol;
        errorInfo.type = errortype;
        errorInfo.errNumber = errorno;
        // Cuts the message to 99 characters. A null message would throw here.
        if (errormsg.Length > 99)
        {
            errormsg = errormsg.Substring(0, 99);
        }
        errorInfo.errMsg = errormsg;
        SendToServer(errorInfo, "ErrorInfo", true);

        ObjectPool.Get<ErrorInfo>().Free(errorInfo); // 释放
    }

    public void EnergyExchangeRecord(string action, int count)
    {
        EnergyExchangeInfo info = ObjectPool.Get<EnergyExchangeInfo>().AllocTyped();

        info.action = action;
        info.involvedFriendCount = count;
        SendToServer(info, "EnergyExchange");

        ObjectPool.Get<EnergyExchangeInfo>().Free(info); // 释放
    }

    public void ShowAdRecord(AdDefine.AdsType adsType, string placement)
    {
        ShowAd showAdLog = ObjectPool.Get<ShowAd>().AllocTyped();

        showAdLog.type = adsType.ToString();
        showAdLog.placement = placement;
        SendToServer(showAdLog, "ShowAd");

        ObjectPool.Get<ShowAd>().Free(showAdLog); // 释放
    }

    public void LikeUsRecord(string action)
    {
        LikeUsInfo info = ObjectPool.Get<LikeUsInfo>().AllocTyped();

        info.action = action;
        SendToServer(info, "LikeUs");

        ObjectPool.Get<LikeUsInfo>().Free(info); // 释放
    }

    public void DailyBonusRecord(int days, List<Props> reward)
    {
        DailyBonusInfo info = ObjectPool.Get<DailyBonusInfo>().AllocTyped();

        info.days = days;
        List<Props> list = new List<Props>();
        // Copies id and amount into new Props objects so the log doesn't hold the caller's reward
        // objects. A null reward list would throw.
        foreach (Props rewardProp in reward)
        {
            Props p = new Props();
            p.id = rewardProp.id;
            p.amount = rewardProp.amount;
            list.Add(p);
        }
        info.rewardList = list;
        SendToServer(info, "DailyBonus");

        ObjectPool.Get<DailyBonusInfo>().Free(info); // 释放
    }

    public void LoginStat()
    {
        // Sets the flag once per instance, so later calls return early.
        if (IsLoginStatSend)
            return;
        IsLoginStatSend = true;
    }

    public void LogAppStart()
    {
        AppStartParam param = ObjectPool.Get<AppStartParam>().AllocTyped();

        param.startParam = Singleton<SchemeParams>.Instance.GetParam("ID_NOTIFICATION_LOCAL");

        // Decides online or offline from Unity's reachability flag at startup.
        bool isOffline = Application.internetReachability == NetworkReachability.NotReachable;
        param.network = isOffline ? "offline" : "online";
        SendToServer(param, "AppStart", true);

        ObjectPool.Get<AppStartParam>().Free(param);

        Dictionary<string, string> networkDic = new Dictionary<string, string>();
        networkDic.Add("network", isOffline ? "offline" : "online");
    }

    public void MapUnlockRecord(int mapId)
    {
        MapUnlockInfo mapUnlock = ObjectPool.Get<MapUnlockInfo>().AllocTyped();

        mapUnlock.mapId = mapId;
        mapUnlock.curCoin = Singleton<CoinManager>.Instance.GetCoin(false);
        mapUnlock.curDiamond = Singleton<DiamondManager>.Instance.GetDiamond(false);
        SendToServer(mapUnlock, "MapUnlock", true);

        ObjectPool.Get<MapUnlockInfo>().Free(mapUnlock);
    }

    /// <summary>
    /// 问卷调查埋点
    /// </summary>
    /// <param name="eventId"></param>
    public void SurveyRecord(string eventId, string arg1="", string arg2="", string arg3="")
    {
        this.EventRecord("question", "foodchoice", eventId, "click", arg1, arg2, arg3);
    }

    /// <summary>
    /// 发货埋点
    /// </summary>
    public void StartDelivery(int tier)
    {
        StartDelivery log = ObjectPool.Get<StartDelivery>().AllocTyped();

        log.tier = tier;
        SendToServer(log, "StartDelivery", true);

        ObjectPool.Get<StartDelivery>().Free(log);
    }

    /// <summary>
    /// 发货奖励埋点
    /// </summary>
    /// <param name="tier"></param>
    public void DeliveryReward(int tier, int rewardId, int count)
    {
        DeliveryReward log = ObjectPool.Get<DeliveryReward>().AllocTyped();

        log.tier = tier;
        log.rewardId = rewardId;
        log.rewardCount = count;
        SendToServer(log, "DeliveryReward", true);

        ObjectPool.Get<DeliveryReward>().Free(log);
    }

    public void ChallengeRecord(string eventId, string popType, string arg1 = "", string arg2 = "", string arg3 = "", string arg4 = "")
    {
        this.EventRecord("pk", "challenge", eventId, popType, arg1, arg2, arg3, arg4);
    }

    public void EventRecord(string eventType, string eventName, string eventId, string popType, string arg1 = "", string arg2 = "", string arg3 = "", string arg4 = "")
    {
        // Built with new, not taken from the pool, so nothing is freed afterwards.
        EventInfo log = new EventInfo()
        {
            EventType = eventType,
            EventName = eventName,
            EventId = eventId,
        };
        log.ArgData.PopType = popType;
        log.ArgData.Arg1 = arg1;
        log.ArgData.Arg2 = arg2;
        log.ArgData.Arg3 = arg3;
        log.ArgData.Arg4 = arg4;
        SendToServer(log, "Event", true);
    }

    private void SentToChannel(GameLog.EventLog log, string eventName)
    {
        log.SendChannelEvent(eventName);
    }

    private void SendToServer(GameLog.EventLog log, string type, bool flush = false)
    {
        SentToChannel(log, type);

        string data = log.ToJson(type);
        // Each action is an object holding the type and the already-serialized value.
        m_AllLogToSend.Add($"{{\"type\":\"{type}\",\"value\":{data}}}");

        // Without flush, the action stays buffered.
        if (m_AllLogToSend.Count == 0 || !flush)
            return;

        string actions = "";
        bool first = false;
        // Joins the actions with commas. The flag puts a separator before every entry except the
        // first.
        for (int i = 0; i < m_AllLogToSend.Count; i++)
        {
            if (first)
            {
                actions += ",";
            }
            actions += m_AllLogToSend[i];
            first = true;
        }

        string content = $"\"content\":{{\"projName\":\"{Config.LogProjName}\",\"actions\":[{actions}]}}";
        // The buffer is cleared once its actions are captured, so each action is queued only once.
        m_AllLogToSend.Clear();

        SendList.Add($"{{{content}}}");
    }

    private void SendToServerSpecial(GameLog.EventLog log, string type)
    {
        string data = log.ToJson(type);
        SentToChannel(log, data);

        string value = $"\"type\":\"{type}\",\"value\":{data}";

        string actions = $"{{{value}}}";
        string content = $"{{\"content\":{{\"projName\":\"{Config.LogProjName}\",\"actions\":[{actions}]}}}}";

        // Sent directly to the primary log URL. Queued payloads go to LOG_SERVER_URL_2 instead.
        _Send(content, Config.GetServerURL(ServerURLType.LOG_SERVER_URL));
    }

    public void Update()
    {
        if (SendList.Count > 0)
        {
            // Example: three queued payloads go out on the first frame and then 1s and 2s later.
            sendTimes -= Time.deltaTime;
            if (sendTimes <= 0)
            {
                sendTimes = SendInterval;
                string content = SendList.Dequeue();
                _Send(content, Config.GetServerURL(ServerURLType.LOG_SERVER_URL_2));
            }
        }
        else
        {
            // The timer resets while the queue is empty, so the next payload goes out on the next
            // frame instead of waiting a full interval.
            sendTimes = 0;
        }
    }

    private void _Send(string content, string url)
    {
    }
}
