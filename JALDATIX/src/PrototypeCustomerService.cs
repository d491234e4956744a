/*
 * Marker for one service spot of a dinner. A drop writes the tile into that dinner's ses list, and
 * the data is left unchanged if either index is out of range.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrototypeCustomerService : Prototype
{
    public int m_Index;
    public int m_ServiceIndex;

    public override void OnTieChanged(Tile2 tile)
    {
        List<DinnerData> dinners = LevelManager.Instance.GetMap().data.dinners;
        if (m_Index >= 0 && m_Index < dinners.Count)
        {
            if (m_ServiceIndex >= 0 && m_ServiceIndex < dinners[m_Index].ses.Count)
            {
                dinners[m_Index].ses[m_ServiceIndex] = tile;
            }
        }
    }
}
