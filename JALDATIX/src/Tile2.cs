using System;

/// <summary>
/// A value type, so a copy never shares state: TileData writes tile.x/tile.y in place, and lists of
/// tiles (paths, service tiles) hold their own copies. Two tiles are equal when both coordinates
/// match.
/// </summary>
[Serializable]
public struct Tile2
{
    public int x;
    public int y;

    public Tile2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Tile2 zero
    {
        get { return new Tile2(0, 0); }
    }

    public static Tile2 operator +(Tile2 a, Tile2 b)
    {
        return new Tile2(a.x + b.x, a.y + b.y);
    }

    public static Tile2 operator -(Tile2 a, Tile2 b)
    {
        return new Tile2(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(Tile2 a, Tile2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Tile2 a, Tile2 b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is Tile2 && this == (Tile2)obj;
    }

    public override int GetHashCode()
    {
        return (x * 397) ^ y;
    }

    public override string ToString()
    {
        return string.Format("({0}, {1})", x, y);
    }
}
