/// <summary>
/// Base of the waiter's states: the Waiter runs one at a time (OnEnter, Update every tick, OnExit).
/// </summary>
public class WaiterState
{
    public virtual void OnEnter(Waiter waiter)
    {
    }

    public virtual void Update(Waiter waiter, float dt)
    {
    }

    public virtual void OnExit(Waiter waiter)
    {
    }
}
