/*
 * Decides whether a word relates to a tile, gathers praise targets for a word, and offers
 * city-placement and geometry helpers for triangular map tiles. WordRelevance gives a yes or no
 * for one tile, by checking its type or its distance to map features on the same island.
 * FillListWithPraiseRelevance appends every matching target for the requesting follower. It
 * searches either that follower's island or its home city, depending on the word. Both methods
 * read shared state from Map.current and Values.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Smooth.Pools;

public static class TileExtensions
{
	/// <summary>
	/// The distance cases use RealDistance on the tile's own island: 18 for animals, ores and
	/// births, and maxRangeFromBush for berries.
	/// </summary>
	public static bool WordRelevance(this Tile tile, Word word)
	{
		int maxDistance = 18;
		switch (word)
		{
			case Word.Ocean:
			case Word.Coast:
				// Ocean and Coast are true when any tile DottedCircle_ returns around this tile,
				// called with harbourMaxDistance and 12, lies below sea level.
				return IslandGetters.DottedCircle_(tile.island, tile, Values.map.harbourMaxDistance, 12).Any(t => t.height == Tile.Height.BelowSea);

			case Word.Volcanic:
				return tile.type == Tile.Type.Volcanic;

			case Word.Desert:
				return tile.type == Tile.Type.Desert;

			case Word.Jungle:
				return tile.type == Tile.Type.Jungle || tile.type == Tile.Type.DryJungle;

			case Word.Savannah:
				return tile.type == Tile.Type.Savannah;

			case Word.Farm:
				// Through the recursion, Jungle, DryJungle and Savannah tiles count as farmland.
				return WordRelevance (tile, Word.Jungle) || WordRelevance (tile, Word.Savannah);

			case Word.Fish:
				return WordRelevance(tile, Word.Coast);

			case Word.Berries:
				return Map.current.berryBushes.Any(bb => bb.centerTile.island == tile.island 
					&& TileHelpers.RealDistance (bb.centerTile, tile) <= Values.berries.maxRangeFromBush);

			case Word.Antelope:
			case Word.Lion:
			case Word.Ostrich:
			case Word.Hyena:
			case Word.Hippo:
				// Returns true at the first habitat of the matching animal type that is on this
				// island, within 18, and not scared by followers.
				foreach (var habitat in Map.current.GetHabitatsByAnimalType (word.ToAnimalType ()))
				{
					if (habitat.centerTile.island == tile.island 
						&& TileHelpers.RealDistance (habitat.centerTile, tile) <= maxDistance
						&& !habitat.IsScaredByFollowers)
					{
						return true;
					}
				}
				return false;

			case Word.Metals:
			case Word.Gems:
			case Word.Gold:
			case Word.Obsidian:
				// word.Ores picks the map's ore list for the word. Any ore site on this island
				// within 18 counts.
				return word.Ores ().Any (o => o.centerTile.island == tile.island 
					&& TileHelpers.RealDistance (o.centerTile, tile) <= maxDistance);

			case Word.Birth:
				// Only cities on the tile's own island are checked, and one living follower with
				// children is enough.
				return tile.island.cities.Any (c => TileHelpers.RealDistance (c.centerTile, tile) <= maxDistance
					&& c.LivingFollowers.Any (f => f.HasChildren));

			case Word.Overfed:
			case Word.Hungry:
			case Word.Young:
			case Word.Old:
			case Word.Death:
			case Word.Socialise:
			case Word.MiddleAged:
				return true;

			case Word.Unassigned:
			case Word.Mountain:
			case Word.Water:
			case Word.Food:
			case Word.Wealth:
				// These words never relate to a tile. Unlisted words also return false, after
				// logging a warning.
				return false;

			default:
				Debug.LogWarningFormat ("Warning: no defined return value for {0}", word.ToString ());
				return false;
		}
	}

    /// <summary>
    /// Appends to target without clearing it. Terrain words add what DottedCircle returns, Berries
    /// adds the bushes, animal words add the animals, and social and age words add followers.
    /// </summary>
    public static void FillListWithPraiseRelevance(List<ITarget> target, Follower requestingFollower, Word word)
    {
        switch (word)
        {
            case Word.Desert:
            case Word.Savannah:
            case Word.Jungle:
            case Word.Ocean:
            case Word.Coast:
            case Word.Volcanic:
                // Makes seven DottedCircle calls, with arguments rising from 10 and 5 up to 70 and
                // 35. Each returned item whose centre tile type matches the word is added.
                for(int i = 1; i < 8; i++)
                {
                    foreach (var tile in IslandGetters.DottedCircle(requestingFollower.island, requestingFollower.centerTile, i * 10, i * 5))
                    {
                        if (TileHelpers.IsTileTypeWordToPraise(word, tile.centerTile.type))
                            target.Add(tile);
                    }
                }

                break;
            case Word.Farm:
				var farmingTiles = Map.current.farms;
				foreach (var farm in farmingTiles) {
					if (farm.centerTile.island == requestingFollower.island) {
						target.Add (farm.centerTile);
					}
				}
                break;

            case Word.Fish:
                foreach (var city in Map.current.cities)
                {
                    if (city.island == requestingFollower.island && city.HasHarbor)
                        target.Add(city.harbour.centerHarborBuilding.tile);

                }
                break;

            case Word.Berries:
                foreach (var bush in Map.current.berryBushes)
                {
                    if (bush.centerTile.island == requestingFollower.island)
                            target.Add(bush);
                    
                }
                break;

            case Word.Antelope:
            case Word.Lion:
            case Word.Ostrich:
            case Word.Hyena:
            case Word.Hippo:
                var habitats = Map.current.GetHabitatsByAnimalType(word.ToAnimalType());
                // The pooled list holds the matching habitats until their animals are added, then
                // goes back to the pool before the case ends.
                var tmp = ListPool<Habitat>.Instance.Borrow();
                foreach (var habitat in habitats)
                {
                    if (habitat.island == requestingFollower.island)
                        tmp.Add(habitat);
                }
                foreach (var habitat in tmp)
                {
                    habitat.PerformActionForAllAnimals((a) => { target.Add(a); });
                }
                ListPool<Habitat>.Instance.Release(tmp);
                break;

            case Word.Metals:
            case Word.Gems:
            case Word.Gold:
            case Word.Obsidian:
                foreach (var ore in word.Ores())
                {
                    if (ore.centerTile.island == requestingFollower.island)
                        target.Add(ore.centerTile);
                }
                break;

            case Word.Birth:
                // Birth uses the requester's home city with no island check, and the requester's
                // own children are included.
                foreach (var follower in requestingFollower.homeCity.followers)
                {
                    foreach (var child in follower.children)
                    {
                        target.Add(child.myHomeTile);
                    }
                }

                break;
            case Word.Socialise:
                foreach (var follower in requestingFollower.homeCity.followers)
                {
                    if (follower == requestingFollower)
                        continue;
                    // Only other followers whose current action is a FollowerAction of type
                    // SocialiseRite are added.
                    if (follower.agent.CurrentAction is Sylatro.FollowerAction &&
                    (follower.agent.CurrentAction as Sylatro.FollowerAction).Type == Sylatro.FollowerActionType.SocialiseRite)
                    {
                        target.Add(follower);
                    }
                }
                break;

            case Word.Young:
            case Word.MiddleAged:
            case Word.Old:
            case Word.Hungry:
            case Word.Overfed:
                foreach (var follower in requestingFollower.homeCity.followers)
                {
                    if (follower == requestingFollower)
                        continue;
                    // IsApplicable decides for each follower whether the word fits. The requester
                    // is excluded.
                    if (follower.IsApplicable(word))
                        target.Add(follower);
                }
                break;

            case Word.Death:
                var remnantFolder = RemnantManager.Instance.RemnantFolder;
                // Remnants are read as children of RemnantFolder. Children without a Remnant
                // component, or with no island or tile, are skipped.
                for (int i = 0; i < remnantFolder.childCount; i++)
                {
                    var remnant = remnantFolder.GetChild(i).GetComponent<Remnant>();
                    if (remnant != null && remnant.island != null && remnant.tile != null
                        && remnant.island == requestingFollower.island)
                    {
                        target.Add(remnant.tile);
                    }
                }
                break;

            case Word.Unassigned:
            case Word.Mountain:
            case Word.Water:
            case Word.Food:
            case Word.Wealth:
            default:
                Debug.LogWarningFormat("Warning: no defined target for the word {0}", word.ToString());
                break;
        }
    }

    public static bool IsValidCityLocation(this Tile tile)
    {
		return !tile.IsInvalidCityLocation ();
    }

	public static bool IsInvalidCityLocation(this Tile tile)
	{
		// A tile is invalid below sea, on a mountain, with ore, when ShouldAvoid holds, or when
		// its type is not one of the five listed. A Regular tile is therefore invalid.
		return tile.height == Tile.Height.BelowSea || tile.height == Tile.Height.Mountain || tile.HasOre() || tile.ShouldAvoid() || 
			(tile.type != Tile.Type.Desert && tile.type != Tile.Type.DryJungle && tile.type != Tile.Type.Jungle && tile.type != Tile.Type.Savannah && tile.type != Tile.Type.Volcanic);
	}

    /// <summary>
    /// Yields the three corner points a, b and c, in that order, not edge vectors.
    /// </summary>
    public static IEnumerable<Vector3> Edges(this Tile tile)
    {
        yield return tile.a;
        yield return tile.b;
        yield return tile.c;
    }

    public static Vector3 Normal(this Tile tile)
    {
        // The normal's direction depends on the order of a, b and c. A degenerate triangle gives a
        // zero vector, because normalized returns zero for very small vectors.
        return Vector3.Cross(tile.c - tile.b, tile.a - tile.b).normalized;
    }

    public static Color32 Color(this Tile tile) { return tile.island.colors.TileColor(tile); }

    /// <summary>
    /// Draws the unit normal from tile.point and returns the tile, so calls can be chained.
    /// </summary>
    public static Tile DebugDraw(this Tile tile)
    {
        Debug.DrawRay(tile.point, tile.Normal());
        return tile;
    }

    public static Tile DebugDraw(this Tile tile, Color color)
    {
        Debug.DrawRay(tile.point, tile.Normal(), color);
        return tile;
    }

    public static Tile DebugDraw(this Tile tile, Color color, float duration)
    {
        Debug.DrawRay(tile.point, tile.Normal(), color, duration);
        return tile;
    }
}
