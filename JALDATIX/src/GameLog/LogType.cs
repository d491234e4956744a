/*
 * Gives the string names used to tag game log records, one constant per kind of event, so that
 * every call site uses the same spelling.
 */
namespace GameLog
{
    public static class LogType
    {
        /// <summary>
        /// These are const strings, so their values are compiled into each caller, and changing one
        /// needs every dependent assembly to be rebuilt. The string, not the member name, is what a
        /// log record carries.
        /// </summary>
        public const string LOG_LOGIN_RECORD        = "LoginLog";
        public const string LOG_BUY_ITEM            = "BuyItem";
        public const string LOG_USE_ITEM            = "UseItem";
        public const string LOG_PURCHASE_RECORD     = "PurchaseLog";
        public const string LOG_PURCHASE_DETAIL     = "PurchaseDetail";
        public const string LOG_SHOP                = "ShopOperation";
        public const string LOG_SHOW_AD             = "ShowAd";
        /// <summary>
        /// The value "userStep" does not match the member name, so searching the logs needs the
        /// value.
        /// </summary>
        public const string LOG_FTE                 = "userStep";
        public const string LOG_ENTER_LEVEL         = "EnterLevel";
        public const string LOG_END_LEVEL           = "EndLevel";
        public const string LOG_ENTER_TOURNAMENT    = "EnterTournament";
        public const string LOG_TOURNAMENT_REWARD   = "TournamentReward";
        public const string LOG_USER_ACTION         = "UserAction";
        public const string LOG_UPGRADE             = "Upgrade";
        public const string LOG_SUPERCOOKER         = "SuperCooker";
        public const string LOG_ITEM_CHANGE         = "ItemChange";
        public const string LOG_ENERGY_EXCHANGE     = "EnergyExchange";
        public const string LOG_ENERGY_PURCHASE     = "EnergyPurchase";
        public const string LOG_ENERGY_RECOVERY     = "EnergyRecovery";
        public const string LOG_TASK_OPERATION      = "TaskOperation";
        public const string LOG_TASK_BONUS          = "TaskBonus";
        public const string LOG_DAILY_BONUS         = "DailyBonus";
        public const string LOG_LEVEL_UP            = "LevelUp";
        public const string LOG_MAP_UNLOCK          = "MapUnlock";
        public const string LOG_DELIVERY_REWARD     = "DeliveryReward";
        public const string LOG_START_DELIVERY      = "StartDelivery";
        public const string LOG_SHARE               = "Share";
        public const string LOG_LIKEUS              = "LikeUs";
        public const string LOG_UI_CLICK            = "UiClick";
        /// <summary>
        /// Error records share this category, so anything that reads the logs has to tell errors
        /// apart by their contents and not by type.
        /// </summary>
        public const string LOG_ERROR               = "ErrorInfo";
        public const string LOG_AVATA_BUY           = "AvataBuy";
        public const string LOG_AVATA_SELECT        = "AvataSelect";
        public const string LOG_AVATA_WEAR          = "AvataWear";
        public const string LOG_LOGIN_STAT          = "LoginStat";
        public const string LOG_EVENT               = "Event";
        /// <summary>
        /// This is a category of its own, "UserStepNew", kept apart from LOG_FTE, so records of the
        /// two never share a name.
        /// </summary>
        public const string LOG_NEW_FTE             = "UserStepNew";
        public const string LOG_APP_START           = "AppStart";
    }
}
