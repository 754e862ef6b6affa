/// <summary>
/// A fixed-size grid stored row by row: cell (x, y) is flat index y * Width + x, so a grid can be
/// walked by flat index as well as by coordinates.
/// </summary>
public class List2D<T>
{
    private readonly T[] items;

    public int Width { get; private set; }
    public int Height { get; private set; }
    public int Count { get { return items.Length; } }

    public List2D(int width, int height)
    {
        Width = width;
        Height = height;
        items = new T[width * height];
    }

    public List2D(int width, int height, T defaultValue) : this(width, height)
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = defaultValue;
        }
    }

    public T this[int index]
    {
        get { return items[index]; }
        set { items[index] = value; }
    }

    public T this[int x, int y]
    {
        get { return items[y * Width + x]; }
        set { items[y * Width + x] = value; }
    }

    public T this[Point point]
    {
        get { return this[point.x, point.y]; }
    }

    public bool IsInBounds(int x, int y)
    {
        return x >= 0 && x < Width && y >= 0 && y < Height;
    }
}
