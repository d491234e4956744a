    /// <summary>
    /// Turns a finished level into progress for a task type: customers served, coins plus combo
    /// coins, foods completed, or 1 per level passed; any other type adds 0.
    /// </summary>
    public static class ActivityUtil
{
        public static int CalcProgressAdded(ActivityTaskType type, LevelResult result, GameLog.LevelEndInfo endInfo)
    {
        int add = 0;
        switch (type)
        {
            case ActivityTaskType.ServeCustomer:
                add = endInfo.customer_complete_count;
                break;
            case ActivityTaskType.GetCoin:
                add = result.Coin + result.ComboCoin;
                break;
            case ActivityTaskType.ServeFood:
                add = endInfo.complete_food_count;
                break;
            case ActivityTaskType.PassLevel:
                add = 1;
                break;
        }

        return add;
    }
}
