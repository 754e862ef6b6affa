/*
 * Decides whether a city can have a harbour and, if so, builds it. AttemptPlaceHarbour borrows two
 * pooled tile lists, CanPlaceHarbour fills them with coast and sea-edge tiles near the city
 * centre, and InitAndSpawnBuildings claims those tiles, spawns up to four docks and lets
 * SetBoatTiles pick the middle dock for the boat. The harbour keeps its own copies of the claimed
 * tiles, which DestroyHarbour uses to undo flags and obstructions and remove the spawned objects.
 * GetPathTo caches one sea path per destination harbour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Harbour
{
	public Harbour(City city)
	{
		this.city = city;
	}

	public bool usable { get; private set; }

	public List<Vector2> GetPathTo(Harbour target)
	{
		List<Vector2> path;

		// Each target's path is computed once and cached; later calls return the same list
		// instance, so every caller shares it.
		if (seaPaths.TryGetValue(target, out path)) {
			return path;
		}

		path = Memory.New<List<Vector2>>();
		World.GetInstance().FindSeaPath(this.city.island, Vector2.zero, target.city.island, Vector2.zero, path);

		seaPaths.Add(target, path);
		return path;
	}

	public static void AttemptPlaceHarbour(City city)
	{
		var map = Values.map;
		var coastTiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
		var coastCloseToSeaTiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();

		bool canPlaceHarbour = CanPlaceHarbour(city.centerTile, city.influence.tiles, coastTiles, coastCloseToSeaTiles);
		if (canPlaceHarbour)
		{
			city.harbour = new Harbour(city);
			city.harbour.InitAndSpawnBuildings(coastTiles, coastCloseToSeaTiles);
		}

		// Releasing is fine after a placement, because InitAndSpawnBuildings copies the tiles into
		// the harbour's own lists.
		Smooth.Pools.ListPool<Tile>.Instance.Release(coastTiles);
		Smooth.Pools.ListPool<Tile>.Instance.Release(coastCloseToSeaTiles);
	}

	/// <summary>
	/// Count-only variant: more than harbourSpawnMinTileCount coast tiles and at least one sea-edge
	/// tile must lie within harbourMaxDistance of the centre. With a minimum of 3, four coast tiles
	/// are needed.
	/// </summary>
	public static bool CanPlaceHarbour(Tile centerTile, IEnumerable<Tile> influenceTiles)
	{
		int coastCount = 0;
		int seaEdgeCount = 0;
		foreach (Tile tile in influenceTiles)
		{
			if (TileHelpers.RealDistance(tile, centerTile) <= Values.map.harbourMaxDistance)
			{
				if (tile.type == Tile.Type.Coast)
				{
					coastCount++;
				}
				else if (tile.type == Tile.Type.CoastSeaEdge)
				{
					seaEdgeCount++;
				}
			}
		}
		return coastCount > Values.map.harbourSpawnMinTileCount && seaEdgeCount > 0;
	}
	
	/// <summary>
	/// Uses the same tile test but appends to the result lists, so they must start empty and stay
	/// filled even on false. It also needs a sea path from at least one sea-edge tile.
	/// </summary>
	public static bool CanPlaceHarbour(Tile centerTile, IEnumerable<Tile> influenceTiles, IList<Tile> resultCoastTiles, IList<Tile> resultCoastCloseToSeaTiles)
	{
		foreach (Tile tile in influenceTiles)
		{
			if (TileHelpers.RealDistance(tile, centerTile) <= Values.map.harbourMaxDistance)
			{
				if (tile.type == Tile.Type.Coast)
				{
					resultCoastTiles.Add(tile);
				}
				else if (tile.type == Tile.Type.CoastSeaEdge)
				{
					resultCoastCloseToSeaTiles.Add(tile);
				}
			}
		}
		if (resultCoastTiles.Count > Values.map.harbourSpawnMinTileCount && resultCoastCloseToSeaTiles.Count > 0)
		{
			Vector2 pos = centerTile.island.coast.GetPositionFromCell(new Point(0, 0));

			foreach (var t in resultCoastCloseToSeaTiles)
			{
				if (t.island.IsSeaPathPossible(t.point.ToFlatV2(), t.island, pos)) return true;
			}
		}
		return false;
	}

	public void InitAndSpawnBuildings(List<Tile> coastTiles, List<Tile> coastCloseToSeaTiles)
	{
		usable = true;

		harbourBuildingsParent = new GameObject("HarbourBuildings");
		harbourBuildingsParent.transform.SetParent(this.city.transform, false);

		// The parameters shadow the coastTiles field. Tiles from both lists are flagged for the
		// city, unclaimed and stored in the field, which DestroyHarbour later walks.
		if (coastTiles.Count > 0)
		{
			foreach (Tile tile in coastTiles)
			{
				tile.SetFlag(Tile.Flag.City);
				tile.isClaimed = false;
				this.coastTiles.Add(tile);
			}
			this.city.obstructions.AddObstructionTiles(coastTiles);
		}
		if (coastCloseToSeaTiles.Count > 0)
		{
			foreach (Tile tile in coastCloseToSeaTiles)
			{
				tile.SetFlag(Tile.Flag.City);
				tile.isClaimed = false;
				this.coastTiles.Add(tile);
			}
			this.city.obstructions.AddObstructionTiles(coastCloseToSeaTiles);
		}
		for (int i = 0; i < coastCloseToSeaTiles.Count; i++)
		{
			if (seaDockingTiles.Count >= 4) break;

			Tile dockTile = coastCloseToSeaTiles[i];

			seaDockingTiles.Add(dockTile);
			GameObject deckPrefab = this.city.map.harbourBuildingDeckPrefabs.Random().value;
			Vector3 point = dockTile.point;
			HarbourBuilding dock = PrefabHelper.Spawn<HarbourBuilding>(deckPrefab, point, Quaternion.identity, harbourBuildingsParent.transform);
			dock.tile = dockTile;
			// Points the dock horizontally away from the harbour parent's origin, which coincides
			// with the city's origin because SetParent kept a zero local offset.
			Vector3 forward = new Vector3(dock.transform.localPosition.x, 0, dock.transform.localPosition.z).normalized;
			dock.transform.rotation = Quaternion.LookRotation(forward);
			this.harbourBuildings.Add(dock);

			List<Tile> nearbyTiles = Memory.New<List<Tile>>();
			IslandGetters.GetFilledCircle(this.city.island, nearbyTiles, dockTile.x, dockTile.y, 1);
			foreach (Tile item in nearbyTiles)
			{
				coastTiles.Remove(item);
			}
			foreach (Tile item in nearbyTiles)
			{
				coastCloseToSeaTiles.Remove(item);
			}
			// Tiles within radius 1 of the dock were removed above so the next dock is not
			// adjacent. If the dock tile itself was among them, IndexOf gives -1 and the loop
			// resumes at index 0 of the shortened list.
			i = coastCloseToSeaTiles.IndexOf(dockTile);
		}

		SetBoatTiles();
	}

	private void SetBoatTiles()
	{
		if (harbourBuildings.Count > 0)
		{
			// Count / 2 picks the middle dock and rounds up for even counts: 4 docks give index 2,
			// and 3 docks give index 1.
			var preferredDockIndex = harbourBuildings.Count / 2; // By default docks in the middle
			preferredDockTile = harbourBuildings[preferredDockIndex].tile;

			for (int i = 0; i < harbourBuildings.Count; i++)
			{
				harbourBuildings[i].SetOffSetPos();
			}

			int index = harbourBuildings.Count / 2;
			centerHarborBuilding = harbourBuildings[index];

			boatSpawnPosition = harbourBuildings[harbourBuildings.Count / 2].offsetPosition;
			city.boatPosition = boatSpawnPosition;

			if (Map.current.spawnIndividualWaterBuildings)
				SpawnWaterBuildingPrefabs();
		}
		else
		{
			Debug.Log("Harbour town with no harbour buildings. Yarr matey! This should not happen!");
		}
	}

	private void SpawnWaterBuildingPrefabs()
	{
		int harbourBuildingsCount = harbourBuildings.Count;
		Debug.Log("Harbourbuildings: " + harbourBuildings.Count);
		if (harbourBuildingsCount > 0)
		{
			for (int i = 0; i < harbourBuildingsCount; i++)//Spawn waterbuildings on buildings placed on planks.
			{
				Vector3 point = harbourBuildings[i].tile.point;
				GameObject harbourBuildingWaterPrefab = city.map.harbourBuildingWaterPrefabs.Random().value;
				// The water building is parented to its dock, so adding local forward pushes it
				// out along the dock's facing by a random mooring distance.
				HarbourBuilding hb = PrefabHelper.Spawn<HarbourBuilding>(harbourBuildingWaterPrefab, point, Quaternion.identity, harbourBuildings[i].transform);
				hb.transform.localPosition = Vector3.zero;
				hb.transform.localRotation = harbourBuildings[i].transform.localRotation;
				hb.transform.localPosition += Vector3.forward * Values.map.harbourMooringOffset.RandomValue();

				// With two or more docks, the second dock's water building replaces the boat
				// position set in SetBoatTiles.
				if (i == 1)
				{
					city.boatPosition = hb.transform.position;
					city.boatPosition += Vector3.forward * 20f; // Keeps the moored boat away from the edge of the harbour
				}
			}
		}
	}

	private void Update()
	{
		if (this.seaDockingTiles.Count > 0)
		{
			if (this.preferredDockTile == null && this.boatSpawnPosition == Vector3.zero)
			{
				SetBoatTiles();
			}
		}
	}

	/// <summary>
	/// Toggles only the flag and each building's visuals; tiles and obstructions stay claimed.
	/// </summary>
	public void SetUsable(bool usable = true)
	{
		this.usable = usable;
		foreach (HarbourBuilding harbourBuilding in this.harbourBuildings)
		{
			harbourBuilding.SetUsable(usable);
		}
	}

	/// <summary>
	/// Reverses InitAndSpawnBuildings. Destroying the parent also removes any child objects skipped
	/// by the loop.
	/// </summary>
	public void DestroyHarbour()
	{
		this.usable = false;
		foreach (HarbourBuilding harbourBuilding in this.harbourBuildings)
		{
			if (harbourBuilding.tile != null)
			{
				harbourBuilding.tile.ClearFlag(Tile.Flag.City);
				UnityEngine.Object.Destroy(harbourBuilding.gameObject);
			}
		}
		foreach (Tile tile in this.coastTiles)
		{
			tile.ClearFlag(Tile.Flag.City);
			tile.isClaimed = false;
		}
		this.city.obstructions.RemoveObstructionTiles(this.coastTiles);
		this.coastTiles.Clear();
		this.harbourBuildings.Clear();
		this.seaDockingTiles.Clear();
		UnityEngine.Object.Destroy(this.harbourBuildingsParent);
		this.harbourBuildingsParent = null;
	}

	[NonSerialized]
	public City city;

	public Tile preferredDockTile;

	public GameObject harbourBuildingsParent;

	public Vector3 boatSpawnPosition;

	public HarbourBuilding centerHarborBuilding;

	public List<Tile> harbourTiles;
	public List<Tile> seaDockingTiles = Memory.New<List<Tile>>();

	public List<Tile> coastTiles = Memory.New<List<Tile>>();

	public List<HarbourBuilding> harbourBuildings = Memory.New<List<HarbourBuilding>>();

	private Dictionary<Harbour, List<Vector2>> seaPaths = new Dictionary<Harbour, List<Vector2>>();
}
