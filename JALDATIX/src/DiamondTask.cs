/// <summary>
/// A waiter task queued for a diamond item; Waiter.ClearDiamondTask drops these and keeps the
/// others.
/// </summary>
public class DiamondTask : BasicTask
{
    public DiamondTask(Waiter waiter) : base(waiter)
    {
    }
}
