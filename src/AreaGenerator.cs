using System.Collections.Generic;

using Smooth.Pools;

using UnityEngine;

/// <summary>
/// Grows random connected areas of tiles, for example the volcanic areas of an island.
/// </summary>
public class AreaGenerator
{
    public static readonly AreaGenerator instance = new AreaGenerator();

    /// <summary>
    /// Clears result and fills it with a blob of close neighbours grown from origin, one random
    /// frontier tile at a time. The two radii (in cells, in either order) give a random radius, and
    /// the blob grows to as many tiles as a filled circle of that radius holds (two per cell) or
    /// until it can grow no further. With onlyLand, tiles below sea are left out.
    /// </summary>
    public void GetRandomArea(Tile origin, Island island, List<Tile> result, int radiusA, int radiusB, bool onlyLand)
    {
        result.Clear();
        if (onlyLand && origin.height == Tile.Height.BelowSea)
            return;

        int radius = Random.Range(Mathf.Min(radiusA, radiusB), Mathf.Max(radiusA, radiusB) + 1);
        int targetSize = Mathf.RoundToInt(Mathf.PI * radius * radius * 2f);

        var inArea = new HashSet<Tile>();
        var frontier = ListPool<Tile>.Instance.Borrow();
        var neighbours = ListPool<Tile>.Instance.Borrow();

        frontier.Add(origin);
        inArea.Add(origin);
        while (result.Count < targetSize && frontier.Count > 0)
        {
            int pick = Random.Range(0, frontier.Count);
            var tile = frontier[pick];
            frontier[pick] = frontier[frontier.Count - 1];
            frontier.RemoveAt(frontier.Count - 1);
            result.Add(tile);

            neighbours.Clear();
            island.GetCloseNeighbors(neighbours, tile.x, tile.y);
            foreach (var neighbour in neighbours)
            {
                if (onlyLand && neighbour.height == Tile.Height.BelowSea)
                    continue;
                if (inArea.Add(neighbour))
                    frontier.Add(neighbour);
            }
        }

        ListPool<Tile>.Instance.Release(frontier);
        ListPool<Tile>.Instance.Release(neighbours);
    }
}
