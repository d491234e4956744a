/*
 * Holds a tile position with a width, a height and a TileState, and the constructor sets the
 * tile's x and y members directly.
 */
using UnityEngine;

public class TileData {
    public Tile2 tile;
    public int width;
    public int height;
    public TileState state;

    public TileData(int x, int y, int width, int height, TileState state) {
        this.tile.x = x;
        this.tile.y = y;
        this.width = width;
        this.height = height;
        this.state = state;
    }
}
