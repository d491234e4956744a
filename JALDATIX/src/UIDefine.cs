/// <summary>
/// Prefab paths relative to a resource root; several entries share one path so variants can diverge
/// later without touching callers.
/// </summary>
public static class UIDef
{
    /// <summary>
    /// Each constant is a const string, so its value is copied into every compiled use site;
    /// renaming a folder means changing the string here and rebuilding every assembly that refers
    /// to it.
    /// </summary>
    public const string UILoading = "loading/Prefabs/loading";
    /// <summary>
    /// UILogin and UILoginCopy are two distinct prefabs in the same login folder, so changing one
    /// layout does not affect the other.
    /// </summary>
    public const string UILogin = "login/Prefabs/login";
    public const string UILoginCopy = "login/Prefabs/login_copy";
    /// <summary>
    /// The update screen is loaded from the login folder, next to the two login prefabs, not from a
    /// folder of its own.
    /// </summary>
    public const string UIUpdating = "login/Prefabs/update";
    public const string UIIndicator = "loading/Prefabs/indicator_spin";
    public const string UIChooseProfile = "setting/Prefabs/Select_the_progress";
    /// <summary>
    /// Folder segments mix cases, as in Common here and loading or login above, so copy each path
    /// exactly rather than normalizing its case.
    /// </summary>
    public const string UIMsgBox = "Common/Prefabs/common_notice";
    public const string UIMsgBoxWithTexture = "Common/Prefabs/common_notice_image";
    public const string UINetworkMsgBox = "Common/Prefabs/common_offline";
    public const string UITextureMsgBox = "Common/Prefabs/Get_common";
    public const string UIDiamondExchange = "Common/Prefabs/diamond_exchange";
    public const string UIShowBoxRewards = "Common/Prefabs/common_open_box";
    /// <summary>
    /// Nested one level deeper than most entries: the Prefabs folder sits under Island/top_ui,
    /// while UIIsland below uses Island/Prefabs directly.
    /// </summary>
    public const string UIIslandTop = "Island/top_ui/Prefabs/top_ui";
    public const string UIIsland = "Island/Prefabs/island_scene";
    public const string UIMapUnlock = "Island/Prefabs/Buy_restaurant";
    public const string UIMapFinish = "level_up/Prefabs/chapter_achievement";
    public const string UICoinNotEnoughAndBuy = "Common/Prefabs/coin_not_enough_and_buy";
    public const string UIStoryFrame = "Story/Prefabs/StoryFrame";
    public const string UIGuideDialog = "Story/Prefabs/beginner_frame";
    public const string UIGuideArrow = "Story/Prefabs/arrow";
    public const string UIGuideMask = "Story/Prefabs/GuideMask";
    public const string UIGuider = "Story/Prefabs/UIGuider";
    public const string UIGuiderSkip = "Story/Prefabs/skip";
    public const string UITargetMask = "Story/Prefabs/TargetMask";
    public const string UIStore = "store/Prefabs/store";
    public const string UIStoreEnergy = "store/Prefabs/Buy_life";
    public const string UIStoreProps = "store/Prefabs/Buy_buff";
    public const string UIRemoveAds = "store/Prefabs/RemoveAds";
    public const string UIRemoveAdsItem = "store/Prefabs/RemoveAdsItem";
    /// <summary>
    /// This entry and the five after it share the map/choose_level/Prefabs folder, so reorganizing
    /// that folder touches all six paths.
    /// </summary>
    public const string UIWorldLevelIcon = "map/choose_level/Prefabs/choose_level_icon";
    public const string UIWorldUpgradeIcon = "map/choose_level/Prefabs/upgrade_icon";
    public const string UIWorldChest = "map/choose_level/Prefabs/level_chest";
    public const string UIWorldNextOrBackIcon = "map/choose_level/Prefabs/next_or_back_icon";
    public const string UI_WorldMapUnlockInfo = "map/choose_level/Prefabs/map_unlock_info";
    public const string UI_WorldMapDownloadInfo = "map/choose_level/Prefabs/map_download_info";
    public const string UILevelBeginAndUpgrade = "Level/Prefabs/start_group";
    public const string UIFindKey = "Level/Prefabs/find_key";
    public const string UIBoostLock = "Level/Prefabs/boost_lock";
    public const string UILevelBegin = "Level/Prefabs/start";
    /// <summary>
    /// Same prefab as UILevelBegin, so both names open the same UI.
    /// </summary>
    public const string UILevelBeginHard = "Level/Prefabs/start";
    /// <summary>
    /// Bonus-level variants point at their own prefabs, unlike the Hard variants, which reuse the
    /// normal start, goal, success and fail prefabs.
    /// </summary>
    public const string UIBonusLevelBegin = "Level/Prefabs/start_bonus_level";
    public const string UILevelGoal = "Level/Prefabs/goal";
    /// <summary>
    /// Same prefab as UILevelGoal.
    /// </summary>
    public const string UILevelGoalHard = "Level/Prefabs/goal";
    public const string UILevelGoalBonus = "Level/Prefabs/goal_bonus";
    public const string UILevelSuccessful = "Level/Prefabs/level_successful";
    /// <summary>
    /// Same prefab as UILevelSuccessful.
    /// </summary>
    public const string UILevelSuccessfulHard = "Level/Prefabs/level_successful";
    public const string UILevelSuccessfulBonus = "Level/Prefabs/level_successful_bonus";
    public const string UILevelFail = "Level/Prefabs/level_fail";
    /// <summary>
    /// Same prefab as UILevelFail.
    /// </summary>
    public const string UILevelFailHard = "Level/Prefabs/level_fail";
    public const string UILevelExtra = "Level/Prefabs/more_quest";
    public const string UICurtain = "Level/Prefabs/curtain";
    public const string UICelebrateEffect = "Level/Prefabs/partical_fireworks";
    public const string UILevelMainLeft = "Level/Prefabs/main_left";
    public const string UILevelMainRight = "Level/Prefabs/main_right";
    public const string UILevelPaused = "Level/Prefabs/PausedFrame_stop";
    public const string UILevelExit = "Level/Prefabs/PausedFrame_exit";
    public const string UILevelCurrency = "Level/Prefabs/currencyui";
    /// <summary>
    /// OrderFrame, PayFrame and Order_foodking are separate prefabs in the Level folder; file names
    /// there mix capitalized and snake_case forms, so match each exactly.
    /// </summary>
    public const string UIOrderFrame = "Level/Prefabs/OrderFrame";
    public const string UIPayFrame = "Level/Prefabs/PayFrame";
    public const string UIThinkFrame = "Level/Prefabs/Order_foodking";
    public const string UICombo = "Level/Prefabs/Combo_font";
    public const string UICoinFont = "Level/Prefabs/add_font";
    public const string UIUpgrade = "cook_upgrade/Prefabs/upgrade";
    public const string UIDressup = "dress_up/Prefabs/dress_up";
    public const string UIDressupShop = "dress_up/Prefabs/dress_up_buy";
    /// <summary>
    /// Although named for dress-up, this prefab is loaded from the share folder alongside the other
    /// share screens.
    /// </summary>
    public const string UIDressupShare = "share/Prefabs/dress_up_share";
    public const string UIDressupLike = "dress_up/Prefabs/dress_up_challenge";
    public const string UIAchievement = "achievement/Prefabs/achievement_quest";
    /// <summary>
    /// The inbox prefab is loaded from the Facebook folder, as are the friend, like and Facebook
    /// login screens below.
    /// </summary>
    public const string UIMailBox = "Facebook/Prefabs/inbox";
    public const string UIDebugger = "Debugger/Prefabs/DebuggerFrame";
    public const string UIDebuggerIcon = "Debugger/Prefabs/DebuggerIcon";
    public const string UISetting = "setting/Prefabs/setting";
    public const string UILanguage = "setting/Prefabs/choose_language";
    public const string UIContactUs = "Contact_us/Prefabs/contact_us";
    public const string UIShare = "share/Prefabs/share";
    public const string UIShareRestaurant = "share/Prefabs/share_restaurant";
    public const string UIShareSurvey = "share/Prefabs/share_question_naire";
    public const string UIShareDialog = "share/Prefabs/share_dialog";
    public const string UIFriend = "Facebook/Prefabs/invite_friends";
    public const string UIRewardLetter = "popup/Prefabs/thanks_letter";
    public const string UIRewardVideo = "popup/Prefabs/Reward_video";
    public const string UIDailyBonus = "daily_bonus/Prefabs/daily_bonus";
    public const string UIDailyBonusTip = "daily_bonus/Prefabs/daily_bonus_tips";
    public const string UIRateUs = "popup/Prefabs/rate_us";
    public const string UILikeUs = "Facebook/Prefabs/facebook_like";
    /// <summary>
    /// Shares its file name facebook_login with UIActivityFB, but the folders differ, so the two
    /// constants load different prefabs; only the full path identifies one.
    /// </summary>
    public const string UIFacebookLogin = "Facebook/Prefabs/facebook_login";
    public const string UIPromotion = "popup/Prefabs/Promotion";
    public const string UIDelivery = "delivery/Prefabs/delivery";
    public const string UIDeliveryChooseBox = "delivery/Prefabs/choose_box";
    public const string UIDeliverying = "delivery/Prefabs/deliverying_box";
    public const string UIDeliveryGetReward = "delivery/Prefabs/get_reward";
    public const string UIDeliveryBuffItem = "delivery/Prefabs/delivery_buff_item";
    public const string UICommonHelp = "Common/Prefabs/common_help";
    public const string UIWorldComingsoon = "map/popup/Prefabs/ck7_map_popup_comming_soon";
    public const string UIWorldUnlockNextMap = "map/popup/Prefabs/ck7_map_popup_unlock_restaurant";
    public const string UIWorldUnlockMapInfo = "map/popup/Prefabs/ui_map_unlock_info";
    public const string UIWorldChestUI = "map/popup/Prefabs/level_chest_ui";
    public const string UISelectIsland = "IslandSelect/Prefabs/IslandSelect";
    public const string UIActivityMain = "event_center/Prefabs/event_center";
    public const string UIActivityEnergy = "event_center/Prefabs/daily_energy";
    public const string UIActivityFB = "event_center/Prefabs/facebook_login";
    /// <summary>
    /// UIActivitySurvey here and UISurvey below are separate prefabs in different folders, the
    /// first file name in lower case, the second capitalized.
    /// </summary>
    public const string UIActivitySurvey = "event_center/Prefabs/survey";
    /// <summary>
    /// The energy buff activity is loaded from energy_activity, not from event_center like the
    /// neighboring activity entries.
    /// </summary>
    public const string UIActivityEnergyBuff = "energy_activity/Prefabs/ck7_energy_activity";
    public const string UIActivityReferral = "event_center/Prefabs/invite_friend";
    public const string UIActivityReferralHelp = "event_center/Prefabs/invite_help";
    /// <summary>
    /// The referral claim-reward screen sits under referral, while the referral tab and help
    /// screens above it come from event_center.
    /// </summary>
    public const string UIActivityReferralClaimReward = "referral/Prefabs/invite_claim_reward";
    public const string UIActivityBonusLevel = "bonus_level/Prefabs/bonus_level";
    public const string UISurvey = "Survey/Prefabs/Survey";
    public const string UIStarterPack = "sale/Prefabs/first_charge";
    public const string UIValentinePack = "sale/Prefabs/valentine_sale";
    public const string UIEnergyBuffPack = "sale/Prefabs/energy_sale";
    public const string UIChangeName = "PlayerProfile/Prefabs/ChangeName";
    public const string UIVersionUpdate = "VersionUpdate/Prefabs/VersionUpdate";
    public const string UIChallenge = "challenge/Prefabs/cooking_challenge";
    public const string UIChallengeLevelWin = "challenge/Prefabs/cooking_challenge_in_level";
    /// <summary>
    /// The challenge lose screen points into the Level folder rather than challenge, so moving
    /// Level prefabs affects it too.
    /// </summary>
    public const string UIChallengeLevelLose = "Level/Prefabs/level_progress_fail";
    public const string UIWorldChefStart = "WorldChef/Prefabs/ck7_tournament";
    public const string UIWorldChefHelp = "WorldChef/Prefabs/ck7_league_help";
    public const string UIWorldChefStageChange = "WorldChef/Prefabs/ck7_league_upgrade";
    public const string UIWorldChefLeardBoard = "WorldChef/Prefabs/ck7_leaderboard";
    /// <summary>
    /// Both piggy bank screens are loaded from the sale folder together with the starter, valentine
    /// and energy sale packs.
    /// </summary>
    public const string UIPiggyBank = "sale/Prefabs/piggy_bank";
    public const string UIPiggyBankHelp = "sale/Prefabs/piggy_help";
}

/// <summary>
/// Codes are logged as UI click events; they are grouped by feature in ranges such as 30100, 34000
/// and 36000.
/// </summary>
public enum UIClick
{
    /// <summary>
    /// Members are declared out of numeric order, for example 38001 before 30200; Enum.GetValues
    /// returns them sorted by value, so do not rely on declaration order when iterating.
    /// </summary>
    UI_CLICK_GDPR_POP = 30100,
    UI_CLICK_GDPR_ACCEPT = 30101,
    /// <summary>
    /// Shares value 38001 with UI_CLICK_NEWS_CLICK_ITEM_LEARN_MORE, so these two clicks log as the
    /// same code.
    /// </summary>
    UI_CLICK_LOBBY_REWARD_VIDE = 38001,
    /// <summary>
    /// Reward video codes share the 380xx block with the news codes 38000 to 38003, so a new code
    /// there must avoid those values.
    /// </summary>
    UI_CLICK_CLOSE_REWARD_VIDEO = 38004,
    UI_CLICK_POPUP_WATCHMORE = 38005,
    UI_CLICK_CLICKED_WATCHMORE = 38006,
    UI_CLICK_RATE_OPEN = 30200,
    UI_CLICK_RATE_STAR4 = 30201,
    UI_CLICK_RATE_STAR5 = 30202,
    UI_CLICK_RATE_CLOSE = 30203,
    /// <summary>
    /// The rate-from-setting code is 32304, inside the 32xxx store block rather than next to the
    /// other rate codes 30200 to 30203.
    /// </summary>
    UI_CLICK_RATE_SETTING = 32304,
    /// <summary>
    /// Profile codes use 38400 and 38401 and like-us codes 38500 to 38503, sub-blocks of the same
    /// 38xxx range as reward video and news.
    /// </summary>
    UI_CLICK_CHOOSE_PROFILE = 38400,
    UI_CLICK_CMP_PROFILE = 38401,
    UI_CLICK_LIKE_OPEN = 38500,
    UI_CLICK_LIKE_LATER = 38501,
    UI_CLICK_LIKE_LIKE = 38502,
    UI_CLICK_LIKE_NOTHANKS = 38503,
    /// <summary>
    /// Buy-more codes occupy 39600 to 39602, in the 39xxx range also used by the referral codes
    /// 39000 to 39002.
    /// </summary>
    UI_CLICK_BUYMORE_WATCH_VIDEO = 39600,
    UI_CLICK_BUYMORE_USE_DIAMOND = 39601,
    UI_CLICK_BUYMORE_CLOSE = 39602,
    UI_CLICK_SETTING_OPEN = 30300,
    UI_CLICK_CHANGE_LANGUAGE = 30301,
    /// <summary>
    /// Energy store, store and delivery codes use sub-blocks 32000, 32100 and 32200; the store
    /// sub-block continues at 32105 and 32106 further down.
    /// </summary>
    UI_CLICK_ENERGY_STORE_OPEN = 32000,
    UI_CLICK_ENERGY_STORE_POP = 32001,
    UI_CLICK_STORE_POP = 32100,
    UI_CLICK_STORE_OPEN = 32101,
    UI_CLICK_STORE_OPEN_PLUS = 32102,
    UI_CLICK_STORE_AD_POP = 32103,
    UI_CLICK_STORE_AD_SHOW = 32104,
    UI_CLICK_DELIVERY_OPEN = 32200,
    UI_CLICK_ISLAND_SELECT_ENTRY_BUTTON = 33000,
    UI_CLICK_ISLAND_SELECT_CLOSE = 33001,
    UI_CLICK_ISLAND_SELECT_CHANGE_ISLAND = 33002,
    /// <summary>
    /// Remove-ads codes run 34000 to 34006; the setting buttons and user package unlock codes
    /// further down continue the same block from 34007 to 34010.
    /// </summary>
    UI_CLICK_REMOVE_ADS_OPEN = 34000,
    UI_CLICK_REMOVE_ADS_SELECT_FIRST = 34001,
    UI_CLICK_REMOVE_ADS_SELECT_SECOND = 34002,
    UI_CLICK_REMOVE_ADS_CLICK_MORE = 34003,
    UI_CLICK_REMOVE_ADS_CLOSE = 34004,
    UI_CLICK_REMOVE_ADS_BUY_FIRST = 34005,
    UI_CLICK_REMOVE_ADS_BUY_SECOND = 34006,
    /// <summary>
    /// Share codes run 35000 to 35008 in begin/over pairs; sharing the avatar instead uses 36012
    /// and 36013 inside the avatar block.
    /// </summary>
    UI_CLICK_SHARE_CLICK_SETTING = 35000,
    UI_CLICK_SHARE_SETTING_BEGIN = 35001,
    UI_CLICK_SHARE_SETTING_OVER = 35002,
    UI_CLICK_SHARE_RESTAURANT_BEGIN = 35003,
    UI_CLICK_SHARE_RESTAURANT_OVER = 35004,
    UI_CLICK_SHARE_SURVEY_BEGIN = 35005,
    UI_CLICK_SHARE_SURVEY_OVER = 35006,
    UI_CLICK_SHARE_CHALLENGE_BEGIN = 35007,
    UI_CLICK_SHARE_CHALLENGE_OVER = 35008,
    /// <summary>
    /// Avatar codes run consecutively from 36000 to 36013, then jump to 36021 for the hair tab,
    /// leaving 36014 to 36020 unused by this enum.
    /// </summary>
    UI_CLICK_AVATAR_ENTRANCE = 36000,
    UI_CLICK_AVATAR_TAB_ADORN = 36001,
    UI_CLICK_AVATAR_TAB_CLOTHES = 36002,
    UI_CLICK_AVATAR_TRY_WEAR = 36003,
    UI_CLICK_AVATAR_TRY_BUY = 36004,
    UI_CLICK_AVATAR_BUY_SELECT = 36005,
    UI_CLICK_AVATAR_BUY = 36006,
    UI_CLICK_AVATAR_NEIGHBOR = 36007,
    UI_CLICK_AVATAR_NEIGHBOR_LIKE = 36008,
    UI_CLICK_AVATAR_NEIGHBOR_DISLIKE = 36009,
    UI_CLICK_AVATAR_NEIGHBOR_CLOSE = 36010,
    UI_CLICK_AVATAR_SHARE = 36011,
    UI_CLICK_SHARE_AVATAR_BEGIN = 36012,
    UI_CLICK_SHARE_AVATAR_OVER = 36013,
    UI_CLICK_AVATAR_TAB_HAIR = 36021,
    UI_CLICK_CHANGENAME_SETTING_CLICK = 37000,
    UI_CLICK_CHANGENAME_CONFIRM = 37001,
    UI_CLICK_CHANGENAME_CLOSE = 37002,
    UI_CLICK_NEWS_CLICK_TAB = 38000,
    /// <summary>
    /// Equal to UI_CLICK_LOBBY_REWARD_VIDE, so converting 38001 back to a name may return either
    /// member.
    /// </summary>
    UI_CLICK_NEWS_CLICK_ITEM_LEARN_MORE = 38001,
    UI_CLICK_NEWS_CLICK_DETAIL_CLAIM = 38002,
    UI_CLICK_NEWS_CLICK_DETAIL_GOTO_UPDATE_APP = 38003,
    /// <summary>
    /// Referral codes start the 39xxx block; a code appended here needs a value not already used in
    /// the block, since the compiler accepts duplicate enum values silently.
    /// </summary>
    UI_CLICK_REFERRAL_CLICK_TAB = 39000,
    UI_CLICK_REFERRAL_CLICK_INVITE_BTN = 39001,
    UI_CLICK_REFERRAL_SHARE_INVITE_OVER = 39002,
    /// <summary>
    /// Continues the store block after UI_CLICK_STORE_AD_SHOW at 32104, though declared far from
    /// it.
    /// </summary>
    UI_CLICK_ADD_DIAMOND_750 = 32105,
    UI_CLICK_ADD_DIAMOND_NAVIGATION = 32106,
    /// <summary>
    /// Named for settings buttons but numbered in the remove-ads block, directly after
    /// UI_CLICK_REMOVE_ADS_BUY_SECOND at 34006.
    /// </summary>
    UI_SETTING_BUTTON_3 = 34007,
    UI_SETTING_BUTTON_4 = 34008,
    /// <summary>
    /// These two names lack the UI_CLICK_ prefix but are ordinary members with values 34009 and
    /// 34010, the highest in the 34xxx block.
    /// </summary>
    BTN_USERPACKAGE_UNLOCK_LEFT = 34009,
    BTN_USERPACKAGE_UNLOCK_RIGHT = 34010,
}
