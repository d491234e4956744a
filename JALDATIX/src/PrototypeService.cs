/*
 * Marker for one service spot of a work area. A drop replaces that area's ses entry with the new
 * tile and ignores indexes that are out of range.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrototypeService : Prototype
{
    public int m_Index;
    public int m_ServiceIndex;

    public override void OnTieChanged(Tile2 tile)
    {
        List<AreaData> areas = LevelManager.Instance.GetMap().data.areas;
        if (m_Index >= 0 && m_Index < areas.Count)
        {
            if (m_ServiceIndex >= 0 && m_ServiceIndex < areas[m_Index].ses.Count)
            {
                areas[m_Index].ses[m_ServiceIndex] = tile;
            }
        }
    }
}
