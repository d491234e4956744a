/*
 * Shared enumerations for festival purchases, friend tables, game modes, gifts, goals, red-point
 * badges, store tabs, tips and world stages; they hold only named integer values and no behavior.
 */
using UnityEngine;

public enum FestivalPurchaseType
{
    ONCE    = 0,
    DAILY   = 1,
}

/// <summary>
/// Numbering starts at 1, so the default value 0 of a FriendTableType field matches no member.
/// </summary>
public enum FriendTableType
{
    SendGift    = 1,
    Invite      = 2,
    AskGift     = 3,
}

public enum GameMode
{
    CountLimit  = 0,
    TimeLimit   = 1,
    Spin        = 2,
    // The customer-count limit under the names the level code uses.
    QuotaLimit  = CountLimit,
    GuestLimit  = CountLimit,
}

public enum GiftState
{
    Send    = 0,
    Claimed = 1,
    Asked   = 2,
    Helped  = 3,
}

public enum GiftType
{
    Energy              = 0,
    FriendHelpReward    = 1,
}

/// <summary>
/// Starts at 1 like FriendTableType, so a zero-initialized GoalMode is not a valid goal.
/// </summary>
public enum GoalMode
{
    Coin    = 1,
    Dish    = 2,
    Like    = 3,
}

public enum RedPointRefreshType
{
    ReadNews    = 0,
    Avata       = 1,
    DailyStore  = 2,
}

public enum RedPointType
{
    None    = 0,
    New     = 1,
    Number  = 2,
    Point   = 3,
}

public enum StoreProductType
{
    Diamond     = 0,
    RewardPack  = 1,
}

public enum StoreTableType
{
    Diamond     = 0,
    Props       = 1,
    DailyStore  = 2,
    // The same tabs under the names the store buttons use.
    Daily       = DailyStore,
    Gold        = Diamond,
    Fans        = Diamond,
}

public enum TipType
{
    Down    = 0,
    Up      = 1,
    Left    = 2,
}

public enum WorldStageType
{
    QingMu      = 1,
    ChiTong     = 2,
    BaiYin      = 3,
    HuangJin    = 4,
}
