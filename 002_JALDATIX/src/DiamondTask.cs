// A waiter task queued for a diamond item; Waiter.ClearDiamondTask drops these and keeps the others.
public class DiamondTask : BasicTask
{
    public DiamondTask(Waiter waiter) : base(waiter)
    {
    }
}
