/// <summary>
/// Event of a change of the diamonds; Source names where diamonds were spent, and its number goes
/// with the spend into the item-change log.
/// </summary>
public class DiamondChangedEvent : Subject<DiamondChangedEvent>
{
    public enum Source
    {
        EnergyStore = 1,
    }
}
