/*
 * Customer-area marker. A drop writes the tile into the dinner entry at m_Index, and on start its
 * order sprite is lifted by 70 / Map.TILE_ORDERS of a tile height.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrototypeCustomerArea : Prototype
{
    public GameObject m_OrderObject;
    public int m_Index;

    protected override void Start()
    {
        base.Start();

        if (OrderObj != null)
        {
            float off = 70f / Map.TILE_ORDERS * LevelManager.Instance.GetMap().data.tileHeight;

            var pos = OrderObj.transform.localPosition;
            pos.y += off;
            OrderObj.transform.localPosition = pos;
        }
    }

    public override void OnTieChanged(Tile2 tile)
    {
        List<DinnerData> dinners = LevelManager.Instance.GetMap().data.dinners;
        // An index out of range leaves the data unchanged.
        if (m_Index >= 0 && m_Index < dinners.Count)
        {
            dinners[m_Index].p = tile;
        }
    }
}
