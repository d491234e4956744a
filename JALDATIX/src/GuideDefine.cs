/*
 * Defines the tutorial guide vocabulary: what a guide step does, what triggers a step, what starts
 * a guide, and the IDs of the UI guides.
 */
using UnityEngine;

public enum GuideStepActionType
{
    /// <summary>
    /// Action values start at 1, so an unset field of 0 matches no action.
    /// </summary>
    Customer            = 1,
    Mask                = 2,
    MaskCooker          = 3,
    MaskCustomer        = 4,
    MaskCustomerLike    = 5,
    MaskCustomerOrder   = 6,
    MaskPatientProp     = 7,
    MaskTimeMode        = 8,
    MaskCombo           = 9,

    // The same values under the names the guide step runner uses.
    ShowCustomer                = Customer,
    /// <summary>
    /// Each alias equals its base member, so the two names compare equal. A switch can't list both,
    /// and ToString may return either name.
    /// </summary>
    ShowMask                    = Mask,
    ShowCookTool                = MaskCooker,
    ShowCustomerRoomMask        = MaskCustomer,
    ShowCustomerOrderMask       = MaskCustomerLike,
    ShowCustomerOrderFrameMask  = MaskCustomerOrder,
    ShowDiamondFood             = MaskPatientProp,
    ShowTimeCountDown           = MaskTimeMode,
    ShowComboCountDown          = MaskCombo,
}

public enum GuideStepTriggerType
{
    /// <summary>
    /// Invalid is -1, not 0, because 0 is already Auto, and Auto is the value an unset field holds.
    /// </summary>
    Invalid             = -1,
    Auto                = 0,
    TouchAny            = 1,
    TouchMask           = 2,
    WithFood            = 3,
    WithoutFood         = 4,
    CustomerCheckout    = 5,
    CustomerLeave       = 6,
    CustomerOrdered     = 7,
    CookerHasOutput     = 8,
    CookerCooking       = 9,
    WithFood2           = 10,
    CookerHasInput      = 11,

    // The same values under the names the guide step runner uses.
    None                = Auto,
    /// <summary>
    /// These aliases follow a different order from their bases. For example, PushFood is 3 and
    /// TouchFood is 7, so the numbering says nothing about the order of steps.
    /// </summary>
    PushFood            = WithFood,
    RecycleFood         = WithoutFood,
    RecycleTwice        = WithFood2,
    OrderReady          = CustomerCheckout,
    PatienceZero        = CustomerLeave,
    TouchFood           = CustomerOrdered,
    CookShow            = CookerHasOutput,
    CookCompleted       = CookerCooking,
    AddMaterial         = CookerHasInput,
}

public enum GuideTriggerType
{
    Invalid     = -1,
    Default     = 0,
    EnterLevel  = 1,
    FoodBurn    = 2,
    EnterGame   = 3,
}

/// <summary>
/// The UI guide IDs start at 50001, and 50006 has no member, so casting 50006 gives an unnamed
/// value.
/// </summary>
public enum UIGuideStep
{
    Invalid         = -1,
    SuperCooker     = 50001,
    DoubleCoins     = 50002,
    InstanceCook    = 50003,
    MagicalShoes    = 50004,
    Upgrade         = 50005,
    Delivery        = 50007,
    KeyGuide        = 50008,
}
