/// <summary>
/// Message carrying a tile state for initialisation. Data sets it and returns the message for
/// chaining.
/// </summary>
public class TileStateInitMessage : Subject<TileStateInitMessage>
{
    public TileState state;
    public TileStateInitMessage Data(TileState state)
    {
        this.state = state;
        return this;
    }
}
