public static class GameConsts
{
    /// <summary>
    /// The bonusClass column of the daily bonus table: 1 for the reward of each day, 2 for the rewards of the
    /// accumulated days.
    /// </summary>
    public static class BonusClass
    {
        public const int DAILY = 1;
        public const int ACCUMULATED = 2;
    }
}
