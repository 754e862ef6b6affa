/*
 * Switches a city model's seven district slots between variants, visibility and destroyed looks.
 * The parent holds districts at child indices 0 to 6, each with alternative children, of which
 * Randomize keeps one; that survivor then serves as the buildings container at child 0. Each
 * building has an intact look at child 0 and a destroyed look at child 1. SetTilesObstructed ties
 * the remaining buildings to island tiles, and SetDistrict drives SetActive and SetDestroyed from
 * a district's state, with SetActive raising newly shown buildings out of the ground through a
 * coroutine on the current map.
 */
using UnityEngine;
using System.Linq;
using Smooth.Algebraics;
using Behaviors.Scaled;

/// <summary>
/// Handles the evolution state transitions for a given city.
/// In particular, randomize the randomizable objects, destroy them when they are destroyed, etc.
/// </summary>
public static class CityEvolution
{
    public static void Randomize(Transform parent, Random.State randomState)
    {
        // The global Random state is swapped for the given one and restored at the end, so the
        // same state always picks the same variants and the game's own random sequence is not
        // advanced.
        var oldState = Random.state;
        Random.state = randomState;
        for (int i = 0; i < 7; i++)
        {
            var district = GetDistrict(parent, i);
            // The upper bound is exclusive, so with 3 children the result is 0, 1 or 2.
            var newSelectedChildIndex = Random.Range(0, district.childCount);
            // Walks backwards because DestroyImmediate removes a child at once, which shifts the
            // later indices.
            for (int j = district.childCount-1; j >= 0; j--)
            {
                var child = district.GetChild(j);
                if (j == newSelectedChildIndex)
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    GameObject.DestroyImmediate(child.gameObject);
                }
            }
        }
        Random.state = oldState;
    }

    /// <summary>
    /// Makes all tiles that the city occupies obstructed-types, and thus unwalkable.
    /// As the city cannot be walkable, this is a logical thing to do.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="value"></param>
    public static void SetTilesObstructed(Transform parent, bool value)
    {
        for (int i = 0; i < 7; i++)
        {
            var buildings = GetDistrict(parent, i).GetChild(0); //get district/buildings

            //Iterate backwards, because children wont be found positionally accurate if we destroy them from beginning to the end.
            for (int j = buildings.childCount - 1; j >= 0; j--)
            {
                var building = buildings.GetChild(j);
                // The ray starts 100 units above the building's render center and points down, so
                // it finds the tile beneath the building.
                var ray = new Ray(building.GetCenter() + Vector3.up * 100, Vector3.down);

                var hit = ray.RaycastIsland();
                if (hit.isSome)
                {
                    var tile = hit.value;
                    // A building stays only on walkable, ore-free land above the coast. Its tile
                    // and the ring of radius 1 around it, except coast or sea tiles, take the
                    // given obstruction value. Buildings whose ray misses the island are kept and
                    // left untouched.
                    if (TileHelpers.IsWalkable(tile) && !tile.HasOre() && !TileHelpers.isCoastOrBelowSea(tile))
                    {
                        foreach (var surrounding in IslandGetters.FilledCircle(tile.island, tile, 1))
                        {
                            if (!TileHelpers.isCoastOrBelowSea(surrounding))
                            {
                                surrounding.isObstructed = value;
                            }
                        }
                    }
                    else
                    {
                        GameObject.DestroyImmediate(building.gameObject); //destroy objects that are on water//coast//mountain
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Overrides the district to either being destroyed, building, active or non-existent
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="district"></param>
    public static void SetDistrict(Transform parent, CityDistrict district)
    {
        // Empty hides the district, Created shows it with intact buildings, and Razed switches to
        // the destroyed look without changing visibility; any other state changes nothing.
        switch (district.state)
        {
            case CityDistrictState.Empty:
                SetActive(parent, district.index, false);
                break;
            case CityDistrictState.Created:
                SetActive(parent, district.index, true);
                SetDestroyed(parent, district.index, false);
                break;
            case CityDistrictState.Razed:
                SetDestroyed(parent, district.index, true);
                break;
        }
    }

    /// <summary>
    /// Generates destroyed variants for each district
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="value"></param>
    public static void SetAllDestroyed(Transform parent, bool value)
    {
        // Index 6 plus indices 0 to 5 cover all seven districts.
        SetMaxDistrictDestroyed(parent, value);
        for (int i = 0; i < 6; i++)
        {
            SetDistrictDestroyed(parent, i, value);
        }
    }

    public static void SetMaxDistrictActive(Transform parent, bool value)
    {
        SetActive(parent, 6, value);
    }

    public static void SetDistrictActive(Transform parent, int districtIndex, bool value)
    {
        // Clamping keeps out-of-range indices on the first or last district; 9 becomes 6 and -1
        // becomes 0.
        SetActive(parent, Mathf.Clamp(districtIndex, 0, 6), value);
    }

    public static void SetDistrictDestroyed(Transform parent, int districtIndex, bool value)
    {
        SetDestroyed(parent, Mathf.Clamp(districtIndex, 0, 6), value);
    }

    public static void SetMaxDistrictDestroyed(Transform parent, bool value)
    {
        SetDestroyed(parent, 6, value);
    }

    public static Transform GetDistrict(Transform parent, int index)
    {
        var result = parent.GetChild(index); //get district tile
        return result;
    }

    private static void SetActive(Transform parent, int childIndex, bool value)
    {
        var districts = parent.GetChild(childIndex).GetChild(0); //get district/buildings
        // Only a real change of visibility animates; showing an already active district just snaps
        // its buildings to height.
        var animate = districts.gameObject.activeSelf != value;

        districts.gameObject.SetActive(value);

        if (value)
        {
            for (int i = 0; i < districts.childCount; i++)
            {
                var district = districts.GetChild(i);

                var ray = new Ray(district.GetCenter() + Vector3.up * 100, Vector3.down);
                // Buildings whose ray misses the island are left where they are.
                var hit = ray.RaycastIsland();
                if (!hit.isSome)
                {
                    continue;
                }
                var tile = hit.value;


                // The target height is the lowest point among the building's tile and its ring,
                // plus 0.4; a lowest y of 2.0 gives 2.4.
                var newHeight = IslandGetters.FilledCircle(tile.island, tile, 1).LowestTile().point.y + 0.4f; //hard coded - sue me

                var initialPosition = new Vector3(district.position.x, newHeight, district.position.z);
                if (animate)
                {
                    // Within this branch value is true, so each building starts 5 units below its
                    // target (-2.6 in the example above) and rises to it.
                    var raisedPosition = new Vector3(district.position.x, newHeight - 5f, district.position.z);
                    var animationStart = value ? raisedPosition : initialPosition;
                    var animationEnd = value ? initialPosition : raisedPosition;
                    var halfPI = Mathf.PI / 2f;

                    // Eases the timer value through a sine: t of 0.5 places the building about 71%
                    // of the way up, so it moves fast at first and slows near the end.
                    var animation = 
                        Behavior.Timer01(3f)
                            .Select((t) => {
                                return Vector3.Lerp(animationStart, animationEnd, Mathf.Sin(t * halfPI));
                            });

                    // The coroutine runs on Map.current and stops once the position equals the end
                    // point under Vector3's approximate equality.
                    Map.current.StartCoroutine(
                        IEnumerableExtension.Repeat(new Unit())
                                  .Do((_) =>
                                  {
                                      district.position = animation();
                                  })
                                  .TakeWhile((_) =>
                                  {
                                      return district.position != animationEnd;
                                  })
                                  .GetEnumerator()
                    );
                }
                else
                {
                    district.position = initialPosition;
                }
            }
        }
    }

    /// <summary>
    /// For each building, a value of true shows child 1 (the destroyed look) and hides child 0 (the
    /// intact look); false does the reverse.
    /// </summary>
    private static void SetDestroyed(Transform parent, int childIndex, bool value)
    {
        var districts = parent.transform.GetChild(childIndex).GetChild(0); //get district tile
        for (int i = 0; i < districts.childCount; i++)
        {
            districts.GetChild(i).GetChild(0).gameObject.SetActive(!value);
            districts.GetChild(i).GetChild(1).gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Falls back to the transform's position when none of its children has a renderer.
    /// </summary>
    private static Vector3 GetCenter(this Transform transform)
    {
        var renderer = transform.GetComponentInChildren<Renderer>();
        return renderer != null ? renderer.bounds.center : transform.position;
    }

    /// <summary>
    /// Starts from the first tile, so the sequence must not be empty; on ties the earlier tile is
    /// kept.
    /// </summary>
    private static Tile LowestTile(this System.Collections.Generic.IEnumerable<Tile> tiles)
    {
        var result = tiles.First();
        foreach (var tile in tiles)
        {
            if (tile.point.y < result.point.y)
            {
                result = tile;
            }
        }

        return result;
    }
}
