/*
 * Defines the ad categories and the numbered placements where interstitial and rewarded-video ads
 * are requested. AdsType starts at 1, so a default AdsType of 0 matches no named category.
 */
namespace AdDefine
{
    public enum AdsType
    {
        Global              = 1,
        InterstitialMain    = 2,
        Interstitial        = 3,
        RewardMain          = 4,
        Reward              = 5,
    }

    public enum GameInterstitialAdsPlace
    {
        Enter_game          = 0,
        Background_back     = 1,
        Play_level_success  = 2,
        Play_level_fail     = 3,
        Setting             = 4,
        /// <summary>
        /// Count is 5, the number of placements declared above it (0 to 4), so it can size an array
        /// indexed by placement.
        /// </summary>
        Count               = 5,
    }

    public enum GameRewardVideoAdsPlace
    {
        Island                  = 0,
        Play_level_back         = 1,
        Level_double            = 2,
        DoubleDailyBonus        = 3,
        Energy_reward           = 4,
        Deliverying             = 5,
        CloseStore              = 6,
        DeliveryChangeReward    = 7,
        DailyFreeBox            = 8,
        Count                   = 89,
    }
}
