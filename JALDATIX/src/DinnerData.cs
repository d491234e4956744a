/*
 * Serializable holder of one Tile2 and a list that starts empty, not null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DinnerData
{
    public Tile2 p = Tile2.zero;
    public List<Tile2> ses = new List<Tile2>();
}
