using System;

/// <summary>
/// The waiter's task at the end of a level: celebrate (or sulk) where it stands, reporting begin
/// and end.
/// </summary>
public class CelebrateTask : BasicTask
{
    public Action onCelebrateBegan;
    public Action onCelebrateEnded;
    private readonly bool m_IsVictory;

    public CelebrateTask(Waiter waiter, bool isVictory) : base(waiter)
    {
        m_IsVictory = isVictory;
    }

    /// <summary>
    /// Began is reported before the animation starts, since a waiter without a renderer reports the
    /// end at once.
    /// </summary>
    protected override void OnArrived()
    {
        if (onCelebrateBegan != null)
        {
            onCelebrateBegan();
        }
        m_Waiter.Celebrate(m_IsVictory, onCelebrateEnded);
    }
}
