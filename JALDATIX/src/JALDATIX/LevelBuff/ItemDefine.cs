using UnityEngine;
using JALDATIX.LevelBuff;
using JALDATIX.Framework;

public enum UpgradeType
{
    Cook        = 0,
    Food        = 1,
    None        = 2,
    // The cooker upgrade under the names the upgrade data code uses.
    content     = Cook,
    Upgrade_cook = Cook,
}

public enum UpgradePropertyType
{
    Capacity    = 0,
    CookTime    = 1,
    Coin        = 2,
    OutPutNum   = 3,
    BurnTime    = 4,
}

/// <summary>
/// Blocked is negative and Normal is 0, so a value above zero marks one of the P1 to P7 tiles.
/// </summary>
public enum TileState
{
    Blocked = -1,
    Normal  = 0,
    P1      = 1,
    P2      = 2,
    P3      = 3,
    P4      = 4,
    P5      = 5,
    P6      = 6,
    P7      = 7,
}

/// <summary>
/// Note: important!!This is for FG, don't change the number
/// </summary>
public enum MethodsType
{
    Chain           = 1, //连锁生产
    FastFood        = 2, // 饭盒
    Auto            = 3, // 自动生产
    Manu            = 4, // 手动生产
    Cook            = 5, // 加工
    Garbage         = 6, // 垃圾
    Warmer          = 7, // 保温
    Group           = 8, // 集合
    Multi           = 9, // 组装
    Exchange        = 10, // 交换
    MultiTiled      = 11, // 组装（排列）
    Combiner        = 12,
}

/// <summary>
/// Plain int constants rather than an enum so buff ids can be passed as raw ints, as in
/// GetBuffEndTime(int).
/// </summary>
public static class PlayerBuffType
{
    public const int Invalid       = -1; // 无效
    public const int LivesCostMinus1      = 1;  // 免费重玩
    public const int SuperCooker   = 2;  // 超级厨师
    public const int InstanceCook  = 3;  // 瞬间上菜
    public const int FastFeet   = 4;  // 加速
}

namespace JALDATIX.LevelBuff
{
    /// <summary>
    /// Only Coin is numbered; the rest follow as 1, 2 and 3, so inserting an entry shifts every
    /// later value.
    /// </summary>
    public enum LevelBuffType
    {
        Coin = 0,
        Patience,       // 不生气
        DishMoreTime,       // 需要做菜更加久
        LikeMoreTime,       // 喜欢等更久
    }
}

/**
 * 奖励包类型
 */
public enum RewardPackType
{
    DailyBonus = 1,   // 每日5格奖励
    Task = 2,         // 任务完成奖励
    VideoAds = 3,      // 观看视频奖励
    VipCustomer = 4// VIP积分奖励
}
