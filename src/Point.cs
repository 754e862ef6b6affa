/// <summary>
/// A cell of a grid (an island's tiles2D, a cost grid or a coast grid). Paths are lists of points;
/// a tile converts to its point, so a path can be compared with the tile it should reach.
/// </summary>
public struct Point
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static implicit operator Point(Tile tile)
    {
        return new Point(tile.x, tile.y);
    }

    public static bool operator ==(Point a, Point b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Point a, Point b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is Point && this == (Point)obj;
    }

    public override int GetHashCode()
    {
        return x * 73856093 ^ y * 19349663;
    }
}
