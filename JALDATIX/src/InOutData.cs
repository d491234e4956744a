/*
 * Serializable pair of Tile2 fields named i and o.
 */
using System;
using UnityEngine;

[Serializable]
public class InOutData
{
    public Tile2 i;
    public Tile2 o;
}
