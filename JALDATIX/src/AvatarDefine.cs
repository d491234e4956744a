/// <summary>
/// The avatarType column of the avatar table: the tab an item shows on. Clothes are type 0 (the outfits whose
/// textures are preloaded); None is no tab.
/// </summary>
public enum AvatarType
{
    None        = -1,
    Clothes     = 0,
    HairStyle   = 1,
    Adornment   = 2,
    Decorate    = 3,
}

/// <summary>
/// The isDefault column of the avatar table: 1 marks the item a new player wears.
/// </summary>
public enum AvatarDefaultType
{
    DEFAULT = 1,
}

/// <summary>
/// The priceType and foreverPriceType columns of the avatar table, as the buy button's icons are ordered
/// (0 coin, 1 diamond, 2 coupon). Constants, since the shop switches on the column's int.
/// </summary>
public static class EnumAvatarPriceType
{
    public const int Coin = 0;
    public const int Diamomd = 1;
    public const int Coupon = 2;
}

/// <summary>
/// The same price kinds as seen when an owned item is bought again: a cash (diamond) price is refunded as
/// coupons at the coupon rate, a coupon price as itself.
/// </summary>
public enum AvatarPriceType
{
    CASH    = 1,
    COUPON  = 2,
}

/// <summary>
/// Price kinds past the buy button's icons: Unlock marks an item that is not sold and opens by play.
/// </summary>
public enum PriceType
{
    Unlock = 3,
}

/// <summary>
/// What a tap did to a dress-up product: selected it or took it off.
/// </summary>
public enum AvatarOperation
{
    Check,
    Uncheck,
}
