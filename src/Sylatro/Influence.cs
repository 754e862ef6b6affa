/*
 * Holds one city's area of influence and the world objects currently inside it. Init fills a
 * circle of tiles around the city center, drops deep water and inner mountain tiles, and then
 * traces the outline with marching squares, keeping the longest loop. InfluenceSystem adds and
 * removes entries in the per-type sets of animals, followers, farms, mines and ores each frame.
 * LateUpdate then prunes the entries that now compare equal to null.
 */
using System;
using System.Collections.Generic;
using Smooth.Pools;
using UnityEngine;

namespace Sylatro
{
	[RequireComponent (typeof (ITarget))]
	public class Influence : MonoBehaviour
	{
		/// <summary>
		/// Stays null until Init runs, and HasTile treats that as an empty area.
		/// </summary>
		public HashSet <Tile> tiles;
		[NonSerialized]
		public List <Tile> edgeTiles;

		public HashSet <Animal> friendlyAnimals = Memory.New <HashSet <Animal>> ();
		public HashSet <Animal> dangerousAnimals = Memory.New <HashSet <Animal>> ();
		public HashSet <Follower> followers = Memory.New <HashSet <Follower>> ();
		[NonSerialized]
		public City myCity;
		public HashSet <Farm> farms = Memory.New <HashSet <Farm>> ();
		public HashSet <Mine> metalMines = Memory.New <HashSet <Mine>> ();
		public HashSet <Mine> gemMines = Memory.New <HashSet <Mine>> ();
		public HashSet <Mine> goldMines = Memory.New <HashSet <Mine>> ();
		public HashSet <Mine> obsidianMines = Memory.New <HashSet <Mine>> ();
		public HashSet <Ore> metalOres = Memory.New <HashSet <Ore>> ();
		public HashSet <Ore> gemOres = Memory.New <HashSet <Ore>> ();
		public HashSet <Ore> goldOres = Memory.New <HashSet <Ore>> ();
		public HashSet <Ore> obsidianOres = Memory.New <HashSet <Ore>> ();

		public bool HasTile (Tile tile)
		{
			if (tiles == null)
			{
				return false;
			}
			return tiles.Contains (tile);
		}

		public void Init (City city)
		{
			myCity = city;
			Island island = city.island;
			tiles = Memory.New <HashSet <Tile>> ();
			Tile cityCenter = myCity.centerTile;
			IslandGetters.GetFilledCircle (
					island,
					tiles,
					cityCenter.x,
					cityCenter.y,
					Values.map.cityInfluenceRange);
			// The raw circle can include water and rock, which are removed so that membership
			// reflects usable land.
			tiles.RemoveWhere (tileIsInvalid);

			edgeTiles = Memory.New <List <Tile>> ();
			GetEdgeTiles (city, tiles, edgeTiles);
		}

		static void GetEdgeTiles (City city, ICollection <Tile> tiles, List <Tile> result)
		{
			Island island = city.island;
			// Row-major occupancy grid: on a 10-wide island, tile (3, 2) sets index 2 * 10 + 3 =
			// 23.
			var blobMap = Memory.NewArray <bool> (island.totalTileCount);
			foreach (Tile tile in tiles)
			{
				int x = tile.x;
				int y = tile.y;
				blobMap [y * island.widthCount + x] = true;
			}

			List <List <Point>> edgeTilesBlobs = MarchingSquares.FindEdges (blobMap, island.widthCount, island.heightCount);

			//There were no edges of the tiles
			if (edgeTilesBlobs.Count == 0)
			{
				return;
			}
			//There was one or more edges, just take the largest edge
			List <Point> edgeTileBlob = edgeTilesBlobs [0];
			foreach (List <Point> blob in edgeTilesBlobs)
			{
				// The strict comparison keeps the earlier blob when two sizes tie.
				if (blob.Count > edgeTileBlob.Count)
				{
					edgeTileBlob = blob;
				}
			}
			foreach (Point point in edgeTileBlob)
			{
				Tile tile = island.GetTile (point);
				result.Add (tile);
			}
		}

		/// <summary>
		/// Returns true when at least one close neighbor is absent from tileList, which marks a
		/// border tile. The neighbor list is borrowed from a pool and returned before the method
		/// exits.
		/// </summary>
		static bool CheckIfAdjacentTilesAreInList (ICollection <Tile> tileList, Tile tile)
		{
			bool hasAdjacentTilesInsideList = false;
			var closeNeighbors = ListPool <Tile>.Instance.Borrow ();
			IslandGetters.GetCloseNeighbors (tile.island, closeNeighbors, tile.x, tile.y);
			for (int i = 0; i < closeNeighbors.Count; i++)
			{
				if (!tileList.Contains (closeNeighbors [i]))
				{
					hasAdjacentTilesInsideList = true;
				}
			}
			ListPool <Tile>.Instance.Release (closeNeighbors);
			return hasAdjacentTilesInsideList;
		}

		/// <summary>
		/// Runs after every Update, so it prunes the sets InfluenceSystem filled this frame.
		/// </summary>
		void LateUpdate ()
		{
			friendlyAnimals.RemoveWhere (animalIsDead);
			dangerousAnimals.RemoveWhere (animalIsDead);
			followers.RemoveWhere (followerIsDead);
		}

		/// <summary>
		/// Cached delegates keep each RemoveWhere call from creating a new delegate.
		/// </summary>
		static readonly Predicate <Tile> tileIsInvalid = TileIsInvalid;
		static bool TileIsInvalid (Tile tile)
		{
			// Because && binds tighter than ||, a tile is invalid if it is null, at or below deep
			// water, or at mountain-rock height or above unless its type is MountainEdge.
			return tile == null || tile.height <= Tile.Height.DeepWater || tile.height >= Tile.Height.MountainRock && tile.type != Tile.Type.MountainEdge;
		}

		static readonly Predicate <Animal> animalIsDead = AnimalIsDead;
		static bool AnimalIsDead (Animal animal)
		{
			return animal == null;
		}

		static readonly Predicate <Follower> followerIsDead = FollowerIsDead;
		static bool FollowerIsDead (Follower follower)
		{
			return follower == null;
		}

		public HashSet <Ore> GetOreListByType (OreType oreType)
		{
			switch (oreType)
			{
				case OreType.Metal :
				return metalOres;
				case OreType.Gem :
				return gemOres;
				case OreType.Gold :
				return goldOres;
				case OreType.Obsidian :
				return obsidianOres;
			}
			// Any ore type other than the four handled gets null.
			return null;
		}

		public HashSet <Mine> GetMineListByType (OreType oreType)
		{
			switch (oreType)
			{
				case OreType.Metal :
				return metalMines;
				case OreType.Gem :
				return gemMines;
				case OreType.Gold :
				return goldMines;
				case OreType.Obsidian :
				return obsidianMines;
			}
			return null;
		}
	}
}
