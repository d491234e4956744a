using System;

namespace GameLog
{
    /// <summary>
    /// The end-of-level record: what happened in one play of a level, filled while it runs and sent
    /// as "EndLevel"; activities read their task progress (customers, foods) from it.
    /// </summary>
    [Serializable]
    public class LevelEndInfo : EventLog
    {
        /// <summary>
        /// Boosts and extras of the play: addition_coefficient is the lose-retry buff ratio as text ("0" when
        /// none); the boost states are 0 unused, 1 used, 2 unlimited.
        /// </summary>
        [Serializable]
        public class ExtraData
        {
            public int diamond_food;
            public string addition_coefficient = "0";
            public int super_cooker;
            public int double_coins;
            public int instance_cook;
            public int magical_shoes;
        }

        [Serializable]
        public class DiamondFoodInfo
        {
            public int buyCount;
        }

        /// <summary>
        /// The extra offer at the end of a play (more time, more customers, try again): whether and how often it
        /// popped, which one ("time", "customer", "try again") and how often it was bought.
        /// </summary>
        [Serializable]
        public class ExtraCustomerInfo
        {
            public bool isPoped;
            public int popedCount;
            public string status = "";
            public int buyCount;
        }

        public int mapId;
        public int levelId;
        public string levelTag;
        public long levelStartTime;
        public long levelEndTime;
        public int enter_times;
        public bool isRestart;

        /// <summary>
        /// -1 when the player quit the level, else 1 for a pass and 0 for a loss.
        /// </summary>
        public int stars;
        public bool isWin;
        public int score;
        public int goalValue;
        public int coin;
        public int tip;
        public int combo_coin;
        public int diamond;
        public int medal;

        public int customer_order;
        public int customer_complete_count;
        public float average_satisfy;
        public int food_total_count;
        public int complete_food_count;
        public int burned_food_count;
        public int throwed_food_count;
        public int throw_money_total;
        public int combo_interrupt_count;

        // The player's purse when the record was closed.
        public int curCoin;
        public int curDiamond;
        public int curEnergy;
        public int maxLevelId;

        public ExtraData extra_data = new ExtraData();
        public DiamondFoodInfo diamondFood = new DiamondFoodInfo();
        public ExtraCustomerInfo extraCustomer = new ExtraCustomerInfo();

        /// <summary>
        /// Sum of the patience fractions of the customers checked out, for average_satisfy; not sent.
        /// </summary>
        public float SatisfySum { get; set; }

        public LevelEndInfo()
        {
        }

        public LevelEndInfo(int mapId, int levelId, string levelTag)
        {
            this.mapId = mapId;
            this.levelId = levelId;
            this.levelTag = levelTag;
        }

        /// <summary>
        /// Closes the record at the current moment: end time and the player's purse and progress.
        /// </summary>
        public void SetLevelInfo(int mapId)
        {
            this.mapId = mapId;
            levelEndTime = Utils.TotalMilliseconds();
            curCoin = Singleton<CoinManager>.Instance.GetCoin(false);
            curDiamond = Singleton<DiamondManager>.Instance.GetDiamond(false);
            curEnergy = Singleton<EnergyManager>.Instance.GetEnergy();
            maxLevelId = Singleton<BackgroundDataManager>.Instance.MaxLevelId;
        }

        /// <summary>
        /// Takes the level's result; isFinished is true when the play reached its result (a quit keeps the
        /// stars of -1 that AbortGame sets).
        /// </summary>
        public void SetLevelResult(bool isFinished, LevelResult result)
        {
            if (result == null)
            {
                return;
            }

            levelId = result.LevelId;
            isWin = isFinished && result.IsSuccess;
            if (isFinished)
            {
                stars = isWin ? 1 : 0;
            }
            score = result.Score;
            goalValue = result.GoalValue;
            coin = result.Coin;
            tip = result.Tip;
            combo_coin = result.ComboCoin;
            diamond = result.Diamond;
            medal = result.Medal;
            SetLevelInfo(result.MapId);
        }
    }
}
