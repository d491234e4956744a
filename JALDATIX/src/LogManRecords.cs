using System;
using System.Collections.Generic;
using GameLog;
using SimpleJSON;

[Serializable]
public class EnterLevel : EventLog
{
    public int mapId;
    public int levelId;
    public string levelTag;
    public long levelStartTime;
}

[Serializable]
public class ItemChange : EventLog
{
    public string item;
    public int delta;
    public int current;
    public string itemChangeReason;
    public string param;
    public string param1;
    /// <summary>
    /// Amount of the latest purchase of this item when this is the first spend after it, else the purchase
    /// total of the player.
    /// </summary>
    public float last_iap;
    public int maxlevelid;
}

[Serializable]
public class LoginLog : EventLog
{
    public string info;
}

[Serializable]
public class PurchaseLog : EventLog
{
    public string productId;
    public float price;
}

[Serializable]
public class UIClickInfo : EventLog
{
    public int eventId;
    /// <summary>
    /// 1 on the island, 0 elsewhere.
    /// </summary>
    public int location;
    public string arg1;
    public string arg2;
    public string arg3;
}

/// <summary>
/// A first-time step of a new player; the step's name is the event itself.
/// </summary>
[Serializable]
public class UserStepNew : EventLog
{
}

[Serializable]
public class ErrorInfo : EventLog
{
    public string protocol;
    public string type;
    public int errNumber;
    public string errMsg;
}

[Serializable]
public class EnergyExchangeInfo : EventLog
{
    public string action;
    public int involvedFriendCount;
}

[Serializable]
public class ShowAd : EventLog
{
    public string type;
    public string placement;
}

[Serializable]
public class LikeUsInfo : EventLog
{
    public string action;
}

[Serializable]
public class DailyBonusInfo : EventLog
{
    public int days;
    public List<Props> rewardList;

    /// <summary>
    /// The rewards go as {id, amount} pairs (a prop's sprite is not part of the record).
    /// </summary>
    public override string ToJson(string type)
    {
        JSONObject root = new JSONObject();
        root["days"] = days;
        JSONArray list = new JSONArray();
        if (rewardList != null)
        {
            foreach (Props p in rewardList)
            {
                JSONObject item = new JSONObject();
                item["id"] = p.id;
                item["amount"] = p.amount;
                list[-1] = item;
            }
        }
        root["rewardList"] = list;
        return root.ToString();
    }
}

[Serializable]
public class AppStartParam : EventLog
{
    /// <summary>
    /// The start parameter the app was opened with (a local notification's id), and "online" or "offline".
    /// </summary>
    public string startParam;
    public string network;
}

[Serializable]
public class MapUnlockInfo : EventLog
{
    public int mapId;
    public int curCoin;
    public int curDiamond;
}

[Serializable]
public class StartDelivery : EventLog
{
    public int tier;
}

[Serializable]
public class DeliveryReward : EventLog
{
    public int tier;
    public int rewardId;
    public int rewardCount;
}

/// <summary>
/// A generic event (survey answers, challenge steps): its kind, name and id, and up to four arguments.
/// </summary>
[Serializable]
public class EventInfo : EventLog
{
    [Serializable]
    public class EventArgData
    {
        public string PopType;
        public string Arg1;
        public string Arg2;
        public string Arg3;
        public string Arg4;
    }

    public string EventType;
    public string EventName;
    public string EventId;
    public EventArgData ArgData = new EventArgData();
}
