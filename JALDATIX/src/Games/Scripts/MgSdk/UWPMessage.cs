/*
 * Numbers the kinds of message from 0: init, login and its result, buying and its outcomes,
 * purchase callback binding, app rating, and ads.
 */
namespace Games.Scripts.MgSdk
{
    public enum UWPMessage
    {
        InitSuccess             = 0,
        Login                   = 1,
        LoginResult             = 2,
        BuyProduct              = 3,
        BuyFailed               = 4,
        BuySuccess              = 5,
        BindPurchaseCallback    = 6,
        RateApp                 = 7,
        RewardVideo             = 8,
        InterAd                 = 9,
    }
}
