using System.Collections.Generic;

/// <summary>
/// The cheap path: a straight line of grid cells from start towards goal. It stops before the
/// first impassable cell (negative cost), so the result only reaches the goal when the straight
/// way is free; otherwise it is the walkable part of the line.
/// </summary>
public static class SimplePath
{
    /// <summary>
    /// Appends the cells from start onwards to result. A start on an impassable cell gives none.
    /// </summary>
    public static void Find(Tile start, Tile goal, List2D<int> costs, List<Point> result)
    {
        int x = start.x, y = start.y;
        int dx = System.Math.Abs(goal.x - x), sx = x < goal.x ? 1 : -1;
        int dy = -System.Math.Abs(goal.y - y), sy = y < goal.y ? 1 : -1;
        int error = dx + dy;

        while (true)
        {
            if (!costs.IsInBounds(x, y) || costs[x, y] < 0)
                return;

            result.Add(new Point(x, y));
            if (x == goal.x && y == goal.y)
                return;

            // Bresenham's line: step in x, in y, or in both (a diagonal step).
            int doubled = 2 * error;
            if (doubled >= dy)
            {
                error += dy;
                x += sx;
            }
            if (doubled <= dx)
            {
                error += dx;
                y += sy;
            }
        }
    }
}
