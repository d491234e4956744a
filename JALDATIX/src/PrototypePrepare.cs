/// <summary>
/// Prepare-spot marker whose drop stores the tile as the map's prepare position.
/// </summary>
public class PrototypePrepare : Prototype
{
    public override void OnTieChanged(Tile2 tile)
    {
        LevelManager.Instance.GetMap().data.prepare = tile;
    }
}
