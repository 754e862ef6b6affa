/*
 * Holds the berry bush tuning numbers in an editor asset that BerryBush reads through
 * Values.berries. Two static helpers use maxRangeFromBush to test whether a follower's home hut or
 * a city lies near a bush.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BerryBushValues", menuName = "Values/Berry Bush Values", order = 7)]
public class BerryBushValues : ScriptableObject
{
	[Header("Follower"), Tooltip("Max distance from a bush to be considered in range.")]
	public int maxRangeFromBush;

	[Header("Start Values"), Tooltip("How much food does the bush contain.")]
	public MinMaxInt startFood;
	[Tooltip("How many clusters of bushes should spawn on each island.")]
	public MinMaxInt spawnClustersCount;
	[Tooltip("How many individual bushes should spawn in each cluster.")]
	public MinMaxInt spawnCountPerCluster;

	[Header("Growth"), Tooltip("How many ages does it take for the bush to appear after after being planted.")]
	public int agesToGrowFromPlanting;
	/// <summary>
	/// BerryBush adds this to agesToGrowFromPlanting to get the age at which it is fully grown.
	/// </summary>
	[Tooltip("How many ages does it take to grow berries? Starts counting from AgesToGrowFromPlanting.")]
	public int agesToGrowBerries;
	/// <summary>
	/// A grown bush with no food switches to model 1 at half this count and refills once its growth
	/// exceeds it.
	/// </summary>
	[Tooltip("How many ages does it take to regrow berries after they are picked?")]
	public int agesToRegrowBerries;
	[Tooltip("How many ages as withered is the bush before it is removed.")]
	public int agesWitheredBeforeRemoved;
	[Tooltip("What scale should the growing mesh have from the start of the growth. (Goes up to 1 when fully grown).")]
	[Range(0f, 1f)]
	public float startScale;

	[Header("Energy"), Tooltip("How much energy does growing drain from surrounding tiles. " +
		"This is the total energy drained for all tiles in the habitat and not for each individual tile.")]
	public float energyDrain;
	[Tooltip("How large tile radius for the circle around the bush where tiles are drained.")]
	public int drainRadius;
	[Tooltip("Minimum average energy level of the tiles within the drain radius. If it goes below, the bush withers.")]
	public float minEnergyToLive;

	[Header("Planting"), Tooltip("How much food must a follower invest in order to create a new berry bush.")]
	public int foodCostToPlant;
	[Tooltip("At least how many tiles from the city center must the new bush be?")]
	public int minDistanceFromCityCenter;
	[Tooltip("Minimum distance between berry bush clusters when planting.")]
	public int distanceBetweenClusters;

	[Tooltip("How much extra food does the bush contain if magic festival bush.")]
	public int extraFoodIfMagic = 3000;

	/// <summary>
	/// Returns true if the follower is close enough to the bush to take berries
	/// </summary>
	public static bool IsFollowerInRange(Follower follower)
	{
		foreach (var bush in Map.current.berryBushes)
		{
			if (TileHelpers.Distance(bush.centerTile, follower.homeHut.centerTile) < Values.berries.maxRangeFromBush)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The range is widened by the city boundary circle, because the distance is measured from the
	/// city center.
	/// </summary>
	public static bool IsCityInRange(City city, BerryBush bush)
	{
		return TileHelpers.Distance(bush.centerTile, city.centerTile) < 
			Values.berries.maxRangeFromBush + Values.map.cityBoundariesCircle;
	}
}
