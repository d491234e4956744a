/*
 * Area marker whose drop moves the area's anchor tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrototypeArea : Prototype
{
    public int m_Index;

    public override void OnTieChanged(Tile2 tile)
    {
        List<AreaData> areas = LevelManager.Instance.GetMap().data.areas;

        if (m_Index >= 0 && m_Index < areas.Count)
        {
            Vector2 offset = Vector2.zero;
            // The offset grows by the distance moved, so the content stays put. With 32-pixel
            // tiles, moving from x 5 to x 3 adds 64 to o.x.
            Tile2 moveTile = areas[m_Index].p - tile;
            offset.x = moveTile.x * LevelManager.Instance.m_Map.data.tileWidth;
            offset.y = moveTile.y * LevelManager.Instance.m_Map.data.tileHeight;

            areas[m_Index].p = tile;
            areas[m_Index].o += offset;
        }
    }
}
