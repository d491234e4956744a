using System.Collections.Generic;

/// <summary>
/// The waiter's task after a level restart: walk back to the map's start tile (MapData.prepare).
/// </summary>
public class ResetTask : BasicTask
{
    public ResetTask(Waiter waiter) : base(waiter)
    {
    }

    protected override List<Tile2> GetTargets()
    {
        List<Tile2> tiles = new List<Tile2>();
        Map map = LevelManager.Instance != null ? LevelManager.Instance.GetMap() : null;
        if (map != null && map.data != null)
        {
            tiles.Add(map.data.prepare);
        }
        return tiles;
    }
}
