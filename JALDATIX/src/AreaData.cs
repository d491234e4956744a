using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// id: unique area id (AreaGenerator); p: the tile the station stands on; o: the station's offset
/// from that tile in world units; ses: the tiles the waiter stands on to use the station; cid: the
/// cooker table id, negative for an area without a cooker.
/// </summary>
[Serializable]
public class AreaData
{
    public int id;
    public Tile2 p = Tile2.zero;
    public Vector2 o = Vector2.zero;
    public List<Tile2> ses = new List<Tile2>();
    public int cid = -1;
}
