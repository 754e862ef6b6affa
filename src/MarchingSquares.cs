using System.Collections.Generic;

/// <summary>
/// Traces the outlines of the filled areas of a grid of cells.
/// </summary>
public static class MarchingSquares
{
    // The eight neighbours in clockwise order (y grows downwards), starting with the left one.
    static readonly int[] dirX = { -1, -1, 0, 1, 1, 1, 0, -1 };
    static readonly int[] dirY = { 0, -1, -1, -1, 0, 1, 1, 1 };

    /// <summary>
    /// The map is indexed y * width + x. Returns one outline per 8-connected filled area, in the
    /// order the areas are met scanning rows from y = 0. An outline is the area's outer border
    /// cells (filled cells next to an empty cell or the grid's edge) in walking order, so it can be
    /// used as a polygon; a cell on a one-cell-wide neck appears once for each pass.
    /// </summary>
    public static List<List<Point>> FindEdges(bool[] map, int width, int height)
    {
        var edges = new List<List<Point>>();
        var seen = new bool[map.Length];
        var stack = new Stack<int>();

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int index = y * width + x;
                if (!map[index] || seen[index])
                    continue;

                // The first cell of an area in scan order has nothing filled to its left, above
                // it or diagonally above, so the trace can start there looking left.
                edges.Add(Trace(map, width, height, x, y));

                seen[index] = true;
                stack.Push(index);
                while (stack.Count > 0)
                {
                    int current = stack.Pop();
                    int cx = current % width, cy = current / width;
                    for (int d = 0; d < 8; d++)
                    {
                        int nx = cx + dirX[d], ny = cy + dirY[d];
                        if (IsFilled(map, width, height, nx, ny) && !seen[ny * width + nx])
                        {
                            seen[ny * width + nx] = true;
                            stack.Push(ny * width + nx);
                        }
                    }
                }
            }
        }

        return edges;
    }

    static bool IsFilled(bool[] map, int width, int height, int x, int y)
    {
        return x >= 0 && x < width && y >= 0 && y < height && map[y * width + x];
    }

    /// <summary>
    /// Moore neighbour tracing. The walk is closed once it would repeat a step it already took
    /// (same cell, looking on from the same side), which also ends walks along one-cell lines.
    /// </summary>
    static List<Point> Trace(bool[] map, int width, int height, int startX, int startY)
    {
        var outline = new List<Point>();
        int x = startX, y = startY;
        // Direction from the current cell to the last empty cell looked at.
        int back = 0;
        var steps = new HashSet<long>();

        while (steps.Add(((long)(y * width + x) << 3) | (long)back))
        {
            outline.Add(new Point(x, y));

            bool found = false;
            for (int k = 1; k <= 8; k++)
            {
                int d = (back + k) % 8;
                int nx = x + dirX[d], ny = y + dirY[d];
                if (!IsFilled(map, width, height, nx, ny))
                    continue;

                // The cell looked at just before this one is empty and borders the new cell.
                int prev = (d + 7) % 8;
                int px = x + dirX[prev] - nx, py = y + dirY[prev] - ny;
                back = DirectionOf(px, py);
                x = nx;
                y = ny;
                found = true;
                break;
            }

            // A single cell has no filled neighbour to walk to.
            if (!found)
                break;
        }

        // The walk ends back at the start, which is already the first point.
        if (outline.Count > 1 && outline[outline.Count - 1] == outline[0])
            outline.RemoveAt(outline.Count - 1);

        return outline;
    }

    static int DirectionOf(int dx, int dy)
    {
        for (int d = 0; d < 8; d++)
        {
            if (dirX[d] == dx && dirY[d] == dy)
                return d;
        }
        return 0;
    }
}
