using UnityEngine;

/// <summary>
/// Finds the island tile under the mouse each frame for the tile tooltip, and what resource lies
/// on it.
/// </summary>
public class TileInfoGetter : MonoBehaviour
{
    /// <summary> The tile under the mouse, or null over the sea or nothing. </summary>
    public Tile tile { get; private set; }

    /// <summary> "Resource: " and the ore on the tile, or empty when there is none. </summary>
    public string resourceString { get; private set; }

    private void Awake()
    {
        resourceString = string.Empty;
    }

    private void Update()
    {
        var camera = Camera.main;
        if (!camera)
        {
            tile = null;
            resourceString = string.Empty;
            return;
        }

        var hit = camera.ScreenPointToRay(Input.mousePosition).RaycastIsland();
        tile = hit.isSome ? hit.value : null;
        resourceString = tile != null ? GetResourceString(tile) : string.Empty;
    }

    private static string GetResourceString(Tile tile)
    {
        var map = Map.current;
        if (map == null)
            return string.Empty;

        foreach (var ores in new[] { map.metalOres, map.gemOres, map.goldOres, map.obsidianOres })
        {
            foreach (var ore in ores)
            {
                if (ore.centerTile == tile || (ore.rectangleList != null && ore.rectangleList.Contains(tile)))
                    return "Resource: " + ore.oreType;
            }
        }
        return string.Empty;
    }
}
