using UnityEngine;

/// <summary>
/// Finds tiles together with their distances.
/// </summary>
public static class TileAndDistanceManager
{
    /// <summary>
    /// The city's sea docking tile closest to the target point, with its straight distance to the
    /// point in world units. A city without docking tiles gives no tile and the largest distance.
    /// </summary>
    public static TileAndDistance FindCoastSpawnTile(City city, Vector3 target)
    {
        var result = new TileAndDistance { tile = null, distance = float.MaxValue };
        if (city.harbour == null)
            return result;

        foreach (var tile in city.harbour.seaDockingTiles)
        {
            float distance = Vector3.Distance(tile.point, target);
            if (distance < result.distance)
            {
                result.tile = tile;
                result.distance = distance;
            }
        }
        return result;
    }
}
