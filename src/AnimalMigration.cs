/*
 * Decides when an animal habitat should move and where it moves to. CheckMigration tests causes in
 * a fixed order: hippo harassment, then follower scaring, then the herbivore or carnivore food and
 * safety rules, and it reports the first one that applies. MoveHabitat then searches rings around
 * the old center for a main-land tile whose surrounding circle passes the area checks. It searches
 * strictly first, then without the preferred-tile count. The proximity helpers read the current
 * map's habitat lists or the island's cities and compare real tile distances against the migrating
 * animal's range values.
 */
using System.Collections.Generic;
using Smooth.Algebraics;
using System.Linq;
using Smooth.Pools;

public static class AnimalMigration
{
    public static bool CheckMigration(Habitat habitat, out Habitat.MigrationReason reason)
    {
        reason = Habitat.MigrationReason.None;

        // Hippos are exempt. The harassment flag is cleared only when this cause fires, so one
        // harassment triggers one migration. If no hippo habitat is in range, the flag stays set
        // for later checks.
        if (habitat.animalType != AnimalType.Hippo && habitat.harrassedByHippos && IsTileCloseToHippos(habitat.centerTile, habitat.AnimalValues))
        {
            habitat.harrassedByHippos = false;
            reason = Habitat.MigrationReason.ProximityOfHippos;
            return true;
        }

        if (habitat.IsScaredByFollowers)
        {
            reason = Habitat.MigrationReason.ScaredAwayByFollowers;
            return true;
        }

        return AnimalValues.IsHerbivore(habitat.animalType) ? CheckHerbivoreMigration(habitat, out reason) : CheckCarnivoreMigration(habitat, out reason);
    }

    public static bool MoveHabitat(this Habitat habitat, Habitat.MigrationReason reason)
    {
        // The first pass demands enough preferred tiles in the circle, and the second pass drops
        // that count only if no site passed. When both fail, the habitat keeps its tiles and false
        // is returned.
        var result = FindHabitableArea(habitat, true);

		if (result.isNone)
		{
			result = FindHabitableArea(habitat, false);
		}

        if (result.isNone)
        {
			return false;
        }
		
		// The avoid flag is removed from the tiles being left, before the habitat takes its new
		// tiles.
		if(habitat.AnimalValues.followersAvoidHabitat)
		{
			TileHelpers.RemoveAvoidableFlag(habitat.Tiles);
		}

        habitat.SetTiles(result.value._1, result.value._2);
        return true;
    }

    // Herbivore
    static bool CheckHerbivoreMigration(Habitat habitat, out Habitat.MigrationReason reason)
    {
        AnimalValues animalValues = habitat.AnimalValues;
        reason = Habitat.MigrationReason.None;

        // Example: with 3 inhabitants, a threshold of 4, and a lion habitat 60 tiles away on the
        // same island within a range of 70, the result is PredatorHunting. At 4 or more
        // inhabitants, predators are ignored here and only food is checked.
        var tooFewAnimals = habitat.InhabitantCount < animalValues.inhabitantsBeforeFleeing;
        var isNotHippo = habitat.animalType != AnimalType.Hippo;
        var isCloseToPredators = IsTileCloseToDangerousAnimals(habitat.centerTile, habitat.island, animalValues);

        if (tooFewAnimals && isNotHippo && isCloseToPredators)
        {
            reason = Habitat.MigrationReason.PredatorHunting;
            return true;
        }

        // Food at or below the threshold counts as lacking, so equal values trigger migration.
        var lackOfFood = habitat.HerbivoreFood <= animalValues.minFoodToMigrate;
        if (lackOfFood)
        {
            reason = Habitat.MigrationReason.LackOfFood;
            return true;
        }

        return false;
    }

    // Carnivore
    static bool CheckCarnivoreMigration(Habitat habitat, out Habitat.MigrationReason reason)
    {
        reason = Habitat.MigrationReason.None;
        var animalValues = habitat.AnimalValues;
        var isHungry = false;

        // The pooled list goes back to the pool before any of the branches below can return.
        var animalsInHabitat = ListPool<Animal>.Instance.Borrow();

        habitat.FillListWithInhabitants(animalsInHabitat);

        foreach (var a in animalsInHabitat)
        {
            if (a.IsHungry)
            {
                isHungry = true;
                break;
            }
        }

        ListPool<Animal>.Instance.Release(animalsInHabitat);

        if (isHungry)
        {
            // While prey animals are alive on the map, a hungry habitat moves only if no inhabited
            // antelope or ostrich habitat is in range on its island. With no prey alive, it looks
            // for unrazed cities in range instead.
            if (Map.current.AnyPreyAnimalsAlive(habitat.animalType))
            {
                if (!IsTileCloseToHerbivore(habitat.centerTile, habitat.island, animalValues))
                {
                    reason = Habitat.MigrationReason.LackOfFood;
                    return true;
                }
            }
            else if (!IsTileCloseToPreyCity(habitat.centerTile, animalValues))
            {
                reason = Habitat.MigrationReason.LackOfFood;
                return true;
            }
        }

        return false;
    }

    static Option<Tuple<Tile, IEnumerable<Tile>>> FindHabitableArea(Habitat habitat, bool checkPreferredTileAmounts)
    {
        var island = habitat.island;
        var habitatRadius = habitat.AnimalValues.habitatRadius;

        // circle for spawning habitat
        for (int i = 3; i < 10; ++i)
        {
            // Rings are tried for i from 3 to 9. The first tile, in ring order and then tile
            // order, that is valid and whose filled circle is habitable wins.
            foreach (var tile in island.DottedCircle(habitat.centerTile, i * 13, i * 6))
            {
                if (ValidHabitatTile(tile, habitat))
                {
                    var tiles = island.FilledCircle(tile, habitatRadius);

                    if (HabitableArea(tiles, tile, habitat.centerTile, habitat.animalType, checkPreferredTileAmounts))
                    {
                        return Option.Some(Tuple.Create(tile, tiles));
                    }
                }
            }
        }

        return Option<Tuple<Tile, IEnumerable<Tile>>>.None;
    }

    static bool ValidHabitatTile(Tile tile, Habitat habitat)
    {
        if (!tile.OnMainLand)
        {
            return false;
        }

        var values = habitat.AnimalValues;

        if (!values.habitatPreferredTypes.Any(type => { return type == tile.type; }))
        {
            return false;
        }

        // Herbivores reject centers within predator range. Carnivores need a center near prey
        // habitats, or near an unrazed city when no prey animals remain.
        if (AnimalValues.IsHerbivore(habitat.animalType))
        {
            return !IsTileCloseToDangerousAnimals(tile, habitat.island, values);
        }

        var hasPreyAnimals = Map.current.AnyPreyAnimalsAlive(habitat.animalType);

        return hasPreyAnimals ? IsTileCloseToHerbivore(tile, tile.island, habitat.AnimalValues) : IsTileCloseToPreyCity(tile, habitat.AnimalValues);
    }

    static bool HabitableArea(IEnumerable<Tile> tiles, Tile toTile, Tile fromTile, AnimalType type, bool checkPreferredTileAmounts = true)
    {
        var animalValues = Values.GetAnimalValuesByType(type);

        // This counts only the tiles in the circle of a preferred type against
        // habitatPreferredTilesRequired.
        if (checkPreferredTileAmounts && tiles.Count(t => animalValues.habitatPreferredTypes.Contains(t.type)) < animalValues.habitatPreferredTilesRequired)
        {
            return false;
        }

        // The old center must be able to reach the new one over the island. Carnivores skip the
        // energy check below.
        if (!fromTile.island.IsPathPossible(fromTile, toTile))
        {
            return false;
        }

        if (AnimalValues.IsHerbivore(type) && !HasEnoughEnergyInTiles(tiles, type))
        {
            return false;
        }

        return true;
    }

    static bool IsTileCloseToPreyCity(Tile centerTile, AnimalValues values)
    {
        foreach (var city in centerTile.island.cities)
        {
            if (!city.isRazed)
            {
                var dist = TileHelpers.RealDistance(centerTile, city.centerTile);
                // Cities count only when strictly closer than this range, while herbivore habitats
                // also count at equal distance.
                if (dist < values.rangeConsideredNearPrey)
                {
                    return true;
                }
            }
        }

        return false;
    }

    static bool IsTileCloseToHerbivore(Tile tile, Island island, AnimalValues values)
    {
        var map = Map.current;
        // Antelope and ostrich habitats are the prey considered. Habitats on other islands or
        // without inhabitants are skipped.
        var habitats = map.antelopeHabitats.Concat(map.ostrichHabitats);

        foreach (var otherHabitat in habitats)
        {
            if (otherHabitat.island == island && otherHabitat.AnyInhabitants)
            {
                var distance = TileHelpers.RealDistance(otherHabitat.centerTile, tile);
                if (distance <= values.rangeConsideredNearPrey)
                {
                    return true;
                }
            }
        }

        return false;
    }

    static bool IsTileCloseToHippos(Tile tile, AnimalValues values)
    {
        var map = Map.current;
        return IsTileInCarnivoreRangeOfHabitats(tile, map.hippoHabitats, values);
    }

    static bool IsTileCloseToDangerousAnimals(Tile tile, Island island, AnimalValues values)
    {
        var map = Map.current;

        // Hippo habitats count as dangerous here too, so herbivore destinations near hippos are
        // rejected.
        var habitats = map.lionHabitats
            .Concat(map.hyenaHabitats)
            .Concat(map.hippoHabitats);

        return IsTileInCarnivoreRangeOfHabitats(tile, habitats, values);
    }

    static bool IsTileInCarnivoreRangeOfHabitats(Tile tile, IEnumerable<Habitat> habitats, AnimalValues values)
    {
        foreach (var otherHabitat in habitats)
        {
            if (otherHabitat.island == tile.island && otherHabitat.AnyInhabitants)
            {
                var distance = TileHelpers.RealDistance(otherHabitat.centerTile, tile);
                if (distance <= values.rangeConsideredNearCarnivores)
                {
                    return true;
                }
            }
        }

        return false;
    }

    static bool HasEnoughEnergyInTiles(IEnumerable<Tile> tiles, AnimalType animalType)
    {
        var animalValues = Values.AnimalTypeValues(animalType);

        var energy = 0f;
        var count = 0;

        foreach (var tile in tiles)
        {
            if (AnimalValues.IsTileEdible(tile.type, animalValues))
            {
                energy += tile.Energy;
                ++count;
            }
        }

        // Averages energy over edible tiles only. Example: edible energies 8, 12 and 16 give 36 /
        // 3 = 12, which is enough against a threshold of 10. With no edible tiles this is 0 / 0,
        // which is NaN, so the comparison is false and the area is rejected.
        float f = energy / count;

        var hasEnoughEnergy = f >= animalValues.minFoodToMigrate;

        return hasEnoughEnergy;
    }
}
