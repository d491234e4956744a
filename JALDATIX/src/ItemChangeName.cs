/// <summary>
/// Names the source or reason attached to an item change as fixed strings, covering rewards,
/// purchases, ads, social actions, energy grants and shop refreshes. Callers pass these values
/// rather than literals, so each constant's value is the exact text that leaves the game, while the
/// identifier is only a compile-time alias. Several identifiers differ from their values, so search
/// by value when matching logged records back to code. Every member except HARD_REWARD is a const.
/// </summary>
public static class ItemChangeName
{
    public const string LEVEL_REWARD = "level_reward";
    public const string THANK_LETTER = "thank_letter";
    public const string PLAY_LEVEL = "play_level";
    public const string LEVEL_WIN = "level_win";
    public const string ACHIEVEMENT = "achievement";
    public const string LEVEL_UP = "level_up";
    /// <summary>
    /// The value keeps a capital B, unlike most values here; exact, case-sensitive matching needs
    /// the same casing.
    /// </summary>
    public const string DAILY_BONUS = "daily_Bonus";
    public const string DAILY_BONUS_ACCUMULATED = "daily_Bonus_Accumulated";
    public const string BUY_CLOTH = "buy_cloth";
    public const string BUY_CLOTH_EXTRA = "buy_cloth_extra";
    public const string BUY_CLOTH_RETURN = "buy_cloth_return";
    public const string ENERGY = "buy_energy";
    /// <summary>
    /// Only "ads" is given here, with no placement or purpose suffix.
    /// </summary>
    public const string ADS = "ads";
    public const string BUYITEM = "buy_item";
    public const string BUYONEITEM = "buy_one_item";
    public const string IAP = "iap";
    public const string UPGRDADE = "upgrade";
    public const string UPGRDADE_BUY = "upgrade_buy";
    public const string DIAMONDFOOD = "diamond_food";
    public const string BUY_MORE = "buy_more";
    public const string BINDING_FB = "binding_fb";
    public const string REWARD_LETTER = "reward_letter";
    public const string REWARD_KEY = "reward_key";
    public const string USEITEM = "use_item";
    public const string INVITE_FRIENDS = "invite_friends";
    /// <summary>
    /// The value carries a "_payback" suffix that the identifier omits.
    /// </summary>
    public const string FRIEND_HELP = "friend_help_payback";
    public const string SOCIAL = "social";              // 分享奖励
    public const string SOCIAL_SHARE = "social_share";  // 分享图片
    public const string VIP_CUSTOMER = "vip_customer";
    public const string PROMOTION = "promotion_reward";
    public const string CREATE_PROFILE = "create_profile";
    /// <summary>
    /// The three DELIVERY constants send values beginning "tvshopping_".
    /// </summary>
    public const string DELIVERY_REFRESH = "tvshopping_refresh";
    public const string DELIVERY_GET_REWARD = "tvshopping_reward";
    public const string DELIVERY_CHANGE_REWARD = "tvshopping_change";
    public const string WATCH_VIDEO_ENERGY = "watch_video_energy";
    public const string ADD_BY_TIME = "add_by_time";
    public const string LEVEL_REWARD_VEDIO = "level_reward_video";
    public const string MORE_CUSTOMER = "more_customer";
    public const string MORE_TIME = "more_time";
    public const string TRY_AGAIN = "try_again";
    public const string NEW_PLAYER_ENERGY = "new_player_energy";
    public const string NEW_MAP = "new_map";
    /// <summary>
    /// Word order differs between these two values: "buy_dailyenergy" against "dailyenergy_reward".
    /// </summary>
    public const string DAILY_ENERGY_BUY = "buy_dailyenergy";
    public const string DAILY_ENERGY_REWARD = "dailyenergy_reward";
    public const string SURVEY_REWARD = "survey_reward";
    public const string CHALLENGE_REWARD = "challenge_reward";                  
    public const string ENERGY_BUFF_FREE_REWARD = "energy_buff_free_reward";
    public const string NEWS_REWARD = "news_reward";
    public const string WORLD_CHEF_REWARD = "worldchef_rank_reward";
    /// <summary>
    /// The value is "invite_friend_reward", a different string from INVITE_FRIENDS'
    /// "invite_friends".
    /// </summary>
    public const string REFERRAL_REWARD = "invite_friend_reward";
    public const string BONUS_LEVEL_REFRESH = "bonus_level_refresh";
    public const string BONUS_LEVEL_CLAIM = "bonus_level_reward";
    public const string BUY_DAILY_STORE = "buy_dailydeals";
    /// <summary>
    /// The free and ad-based daily boxes use "dailybox" values, while paid purchases use
    /// "dailydeals".
    /// </summary>
    public const string BUY_DAILY_STORE_FREE = "free_dailybox";
    public const string BUY_DAILY_STORE_FREEAD = "freeAd_dailybox";
    public const string BUY_DAILY_STORE_EXTRA = "buy_dailydeals_extra";
    /// <summary>
    /// The value does not encode the level number that appears in the identifier.
    /// </summary>
    public const string GIVE_INFI_ENERGY_IF_LACK_BEFORE_LEVEL_2081 = "add_special_energy";
    public const string WORLD_TASK_REWARD = "world_task";
    public const string BUY_PIGGY_BANK = "buy_piggy_bank";

    /// <summary>
    /// Being static rather than const, this can be reassigned at runtime and cannot appear as a
    /// switch case label.
    /// </summary>
    public static string HARD_REWARD = "hardlevel_bonus";
}
