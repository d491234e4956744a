/// <summary>
/// Message carrying a changed tile state item. Data sets it and returns the message for chaining.
/// </summary>
public class TileStateChagnedEvent : Subject<TileStateChagnedEvent>
{
    public TileStateItem item;
    public TileStateChagnedEvent Data(TileStateItem item)
    {
        this.item = item;
        return this;
    }
}
