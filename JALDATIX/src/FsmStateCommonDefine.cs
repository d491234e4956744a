using UnityEngine;

/// <summary>
/// Value 3 is skipped, so code matching on numbers must not assume the values are contiguous.
/// </summary>
public enum RoleAnimState
{
    Stand       = 0,
    Walk        = 1,
    Sit         = 2,
    Celebrate   = 4,
    Idle        = 5,
    Leave       = 6,
}


public enum MethodStateType
{
    Invalid  = 0,
    Lock     = 1,
    Idle     = 2,
    Prepare  = 3,
    Cooking  = 4,
    Done     = 5,
    Burn     = 6,
    None     = Invalid,
}


public enum FoodAction
{
    Default = 0,
    Working = 1,
    Done    = 2,
    Burn    = 3,
}

/// <summary>
/// Ordered from worst to best mood, so a higher value means a happier customer and stages can be
/// compared numerically.
/// </summary>
public enum PatienceStage
{
    // 生气
    Angry = 0,
    // 生气
    Upset = 1,
    // 正常
    Normal = 2,
    // 高兴
    Happy = 3,
    // 满足
    Smile = 4,
    // The worst stage, as the customer renderer names it.
    VeryUpset = Angry
}

