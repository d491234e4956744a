/// <summary>
/// Goal of a challenge or world-chef task: the taskType column of the challenge task table and the
/// world-chef type (1 customers, 2 coins, 3 foods, 4 passed levels, as ActivityWorldChef reads
/// them).
/// </summary>
public enum ActivityTaskType
{
    None            = 0,
    ServeCustomer   = 1,
    GetCoin         = 2,
    ServeFood       = 3,
    PassLevel       = 4,
}
