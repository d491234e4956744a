/// <summary>
/// Kind of an activity: the activityType column of the activity table (and of the server's activity
/// config). WorldChef is 5, the type its leaderboard is asked for; the others follow
/// ActivityManager.CreateActivity's order.
/// </summary>
public enum EnumActivityType
{
    Energy      = 1,
    Survey      = 2,
    Challenge   = 3,
    EnergyBuff  = 4,
    WorldChef   = 5,
    BonusLevel  = 6,
    Referral    = 7,
}
