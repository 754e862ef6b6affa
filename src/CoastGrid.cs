using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This is a grid centered on this transform. Each cell costs either Blocked (-1) or Free (1).
/// </summary>
public class CoastGrid : MonoBehaviour
{
    enum SeaCost
    {
        Blocked = -1,
        Free = 1
    }

    [SerializeField]
    LayerMask islandLayer;
    [SerializeField]
    float tileSize;

    List2D<int> costs;
    List2D<int> distanceFromCoast;
    AStar astar;

    [SerializeField]
    float castY = 100;
    [SerializeField]
    float castMultiplier = 2;
    [SerializeField]
    int freeSeaMaxDistance = 10;

    public System.Predicate<Vector2> isInside;

    public void Setup(float worldWidth, float worldHeight)
    {
        var arraySize = new Vector2(Mathf.CeilToInt(worldWidth / tileSize), Mathf.CeilToInt(worldHeight / tileSize));
        var halfWidth = arraySize.x * tileSize / 2;
        var halfHeight = arraySize.y * tileSize / 2;
        costs = new List2D<int>((int)arraySize.x, (int)arraySize.y, 1);
        distanceFromCoast = new List2D<int>((int)arraySize.x, (int)arraySize.y, 0);

        for (int z = 0; z < arraySize.y; z++)
        {
            for (int x = 0; x < arraySize.x; x++)
            {
                // Each box has half extents of tileSize / 2, so it covers the whole cell. It is
                // cast downward from castY over castY * castMultiplier, so any island geometry in
                // that column blocks the cell.
                var point = transform.TransformPoint(((x + 0.5f) * tileSize) - halfWidth, castY, ((z + 0.5f) * tileSize) - halfHeight);
                var size = new Vector3(tileSize / 2, 1f, tileSize / 2);
                var distance = castY * castMultiplier;
                if (Physics.BoxCast(point, size, Vector3.down, Quaternion.identity, distance, islandLayer))
                {
                    costs[x, z] = (int)SeaCost.Blocked;
                }
            }
        }

        GenerateDistanceMap(costs, distanceFromCoast);
        astar = new AStar(costs);
        isInside = IsInside;
    }

    /// <summary>
    /// Out-of-bounds cells report Free but return false. Callers chain the cost test after the
    /// return value with &amp;&amp;, so cells outside the grid never match.
    /// </summary>
    static bool GetCost(List2D<int> costs, int x, int y, out int cost)
    {
        if (costs.IsInBounds(x, y))
        {
            cost = costs[x, y];
            return true;
        }
        else
        {
            cost = (int)SeaCost.Free;
            return false;
        }
    }

    static void GenerateDistanceMap(List2D<int> costs, List2D<int> map)
    {
        var queue = Smooth.Pools.QueuePool<Point>.Instance.Borrow();

        for (int y = 0; y < costs.Height; y++)
        {
            for (int x = 0; x < costs.Width; x++)
            {
                var cost = costs[x, y];

                // Blocked tiles have no distance
                if (cost == (int)SeaCost.Blocked)
                {
                    continue;
                }

                int costAround;
                var l = GetCost(costs, x - 1, y, out costAround) && costAround == (int)SeaCost.Blocked;
                var r = GetCost(costs, x + 1, y, out costAround) && costAround == (int)SeaCost.Blocked;
                var u = GetCost(costs, x, y + 1, out costAround) && costAround == (int)SeaCost.Blocked;
                var d = GetCost(costs, x, y - 1, out costAround) && costAround == (int)SeaCost.Blocked;

                var blockedAll = l || r || u || d;
                var point = new Point { x = x, y = y };

                // A free cell is seeded at 0 if any of its four orthogonal neighbours inside the grid
                // is blocked. Neighbours outside the grid never count as blocked.
                if (blockedAll)
                {
                    map[x, y] = 0;
                    queue.Enqueue(point);
                }
                else
                {
                    map[x, y] = int.MaxValue;
                }
            }
        }

        while (queue.Count > 0)
        {
            var point = queue.Dequeue();
            var x = point.x;
            var y = point.y;

            for (int dY = -1; dY <= 1; dY++)
            {
                for (int dX = -1; dX <= 1; dX++)
                {
                    if (dY == 0 && dX == 0)
                    {
                        continue;
                    }

                    var nX = x + dX;
                    var nY = y + dY;

                    // Skip points outside the grid and Blocked tiles
                    if (nX < 0 || nX >= costs.Width || nY < 0 || nY >= costs.Height || costs[nX, nY] == (int)SeaCost.Blocked)
                    {
                        continue;
                    }

                    var neighbour = new Point { x = nX, y = nY };
                    var neighbourDistance = map[x, y] + 1;
                    if (neighbourDistance < map[nX, nY])
                    {
                        map[nX, nY] = neighbourDistance;
                        queue.Enqueue(neighbour);
                    }
                }
            }
        }

        Smooth.Pools.QueuePool<Point>.Instance.Release(queue);
    }

    /// <summary>
    /// Find cell coordinates from world position.
    /// Positions outside the grid are clamped to the nearest edge cell.
    /// </summary>
    public Point GetCellFromPosition(Vector2 position)
    {
        // Example: with 10 columns and tileSize 2, the half size is 10. A local x of 0 gives (0 +
        // 10) / 2 = cell 5.
        var size = new Vector3(costs.Width, 0, costs.Height) * tileSize / 2;
        var p = (transform.InverseTransformPoint(position.ToFlatV3()) + size) / tileSize;
        var point = new Point
        {
            x = Mathf.Clamp(Mathf.FloorToInt(p.x), 0, costs.Width - 1),
            y = Mathf.Clamp(Mathf.FloorToInt(p.z), 0, costs.Height - 1)
        };
        return point;
    }

    /// <summary>
    /// Get world position from cell. Position is raised by halg the tile size to get the center of the cell.
    /// </summary>
    public Vector2 GetPositionFromCell(Point cell)
    {
        var size = new Vector3(costs.Width, 0, costs.Height) * tileSize / 2;
        var cPos = transform.TransformPoint(new Vector3(cell.x, 0, cell.y) * tileSize - size);
        // The half-tile shift returns the cell center rather than its corner.
        cPos.x += tileSize / 2;
        cPos.z += tileSize / 2;
        return cPos.ToFlatV2();
    }

    public bool IsInside(Vector2 position)
    {
        // Despite its name, this vector is the full grid size. Both bounds are inclusive, so a
        // point exactly on the edge counts as inside.
        var halfSize = new Vector3(costs.Width, 0, costs.Height) * tileSize;
        var p = transform.InverseTransformPoint(position.ToFlatV3()) + halfSize / 2;

        if (p.x < 0 || p.z < 0)
        {
            return false;
        }
        else if (p.x > halfSize.x || p.z > halfSize.z)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Go through a list of points and returns the first one that is outside the grid.
    /// The returning cordinate is the cell of that point.
    /// If no points are found outside the grid, the returning cordinate will be 0,0.
    /// </summary>
    public bool FindFirstOutside(List<Vector2> points, out Point edgeCell)
    {
        foreach (var point in points)
        {
            if (!IsInside(point))
            {
                edgeCell = GetCellFromPosition(point);
                return true;
            }
        }
        edgeCell = new Point();
        return false;
    }

    /// <summary>
    /// Search to the cell radially for closest point that matches supplied cost.
    /// Returns -1,-1 point if none are found.
    /// </summary>
    public bool GetClosest(Point cell, int maxDistance, int withCost, out Point result)
    {
        int sideX = maxDistance;
        int sideY = maxDistance;
        int x = -(sideX - sideY) / 2;
        int y = 0;
        int z = 1;
        int r = 0;
        int l = (sideX - sideY) / 2;
        int j = 0;

        for (int i = (sideX * sideX); i > 0; i--)
        {
            if ((-sideX / 2 < x) && (x <= sideX / 2) && (-sideY / 2 < y) && (y <= sideY / 2))
            {
                var p = new Point { x = cell.x + x, y = cell.y + y };
                int cost;
                if (GetCost(costs, p.x, p.y, out cost) && cost == withCost)
                {
                    result = p;
                    return true;
                }
            }
            // Swing
            if (z > 0)
            {
                if (x > l)
                {
                    z = 0;
                    r = 1;
                }
            }
            else if (r > 0)
            {
                if (y > j)
                {
                    z = -1;
                    r = 0;
                }
            }
            else if (z < 0)
            {
                if (x < -1 * l)
                {
                    z = 0;
                    r = -1;
                }
            }
            else if (r < 0)
            {
                if (y < -1 * j)
                {
                    z = 1;
                    r = 0;
                    l++;
                    j++;
                }
            }
            x = x + z;
            y = y + r;
        }
        result = new Point { x = -1, y = -1 };
        return false;
    }

    /// <summary>
    /// Return the position of the free has that is closest to the supplied point.
    /// Returns the supplied point if none are found.
    /// </summary>
    public Vector2 GetClosestFreeSea(Vector2 point)
    {
        var cell = GetCellFromPosition(point);
        // The out parameter overwrites cell. When nothing is found, the unchanged input point is
        // returned instead.
        if (GetClosest(cell, freeSeaMaxDistance, (int)SeaCost.Free, out cell))
        {
            return GetPositionFromCell(cell);
        }

        return point;
    }

    /// <summary>
    /// Returns a path from start to end if one is available.
    /// </summary>
    public void FindPath(Point fromCell, Point toCell, List<Point> path)
    {
        astar.FindPath(fromCell, toCell, path);
    }
}
