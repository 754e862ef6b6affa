/*
 * Simulates water on an island: a list of water sources (rivers and lakes) grows tile by tile, and
 * each tile holds an energy value that fills from its closest source and drains in the dry season.
 * Two per-tile arrays record the step distance to the nearest water tile and which source that is;
 * breadth-first coroutines spread over frames rebuild them whenever water is added or a source is
 * removed. Tile types then step between desert, savannah, dry jungle and jungle according to
 * energy. Initialize or OnDeserialized must run first; TimeUnitUpdate then drives each pass, and
 * PeriodUpdate publishes accumulated modifier totals.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

using UnityEngine;
using Smooth.Pools;
using System;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Algebraics;
using Smooth.Collections;
using System.Linq;
using Smooth.Delegates;

[RequireComponent(typeof(Island))]
[AddComponentMenu("Island/New Water")]
[ProtoContract]
public class NewWater : GameTimeSystem, ITimeUnitUpdate, IPeriodUpdate
{
	/// <summary>
	/// Set in Awake from the required Island component; every tile and mesh lookup goes through it.
	/// </summary>
	private Island island;

#region serialized

	/// <summary>
	/// Indexed by Tile.index; starts at 0 and is raised by FillTiles and lowered by DrainTiles,
	/// DrainEnergy and DryRivers.
	/// </summary>
	[ProtoMember(1, OverwriteList = true)]	//array size is equal to tile count
	private float[] energy;

	/// <summary>
	/// Steps to the nearest water tile: 0 on water, maxDistanceToSource when no water is in reach.
	/// </summary>
	[ProtoMember(2, OverwriteList = true)]	//array size is equal to tile count
	private int[] distanceFromWater;

	/// <summary>
	/// Index into waterSources for the source each tile draws from; 0 selects the placeholder
	/// source, which is refilled to float.MaxValue each time unit.
	/// </summary>
	[ProtoMember(3, OverwriteList = true)]	//array size is equal to tile count
	private int[] closestWaterSourceIndex;

	/// <summary>
	/// tiles[0] is the tile the source started from, and its River or Lake flag decides which
	/// extend function is restored after loading.
	/// </summary>
	[ProtoContract]
	public class WaterSource
	{
		[ProtoMember(1)]
		public float water;

		[ProtoMember(2, OverwriteList = true)]
		public List<Tile> tiles;

		/// <summary>
		/// Not serialized, so OnDeserialized assigns it again from the first tile's flag.
		/// </summary>
		public Action<WaterSource> extendFunc;
	}

	/// <summary>
	/// Rain and cloud water gathered each time unit, moved into newRiverWater at a rate set by the
	/// season.
	/// </summary>
	[ProtoMember(4)]
	private float collectedWater;

	[ProtoMember(5)]
	private float newRiverWater;

	/// <summary>
	/// Counts fill requests that arrived while a fill was still running; the next FillTiles copies
	/// it into its rate and resets it to 1.
	/// </summary>
	[ProtoMember(6)]
	private int fillMultiplier;

	[ProtoMember(7)]
	private int drainMultiplier;

	private bool fillRunning;
	private bool drainRunning;
	private bool tileTypeRunning;
	/// <summary>
	/// A counter rather than a flag, because several UpdateDistance coroutines can run at once;
	/// InitialBurstCoroutine waits for it to reach zero.
	/// </summary>
	private int updateDistanceRunning;
	/// <summary>
	/// Only one removal runs at a time, since each removal shifts the source indices stored in
	/// closestWaterSourceIndex.
	/// </summary>
	private bool updateDistanceFromNeighborsRunning;

	/// <summary>
	/// Created in InitPool; released sources come back with water 0, an empty tile list and no
	/// extend function.
	/// </summary>
	private Pool<WaterSource> waterSourcePool;

	[ProtoMember(8, OverwriteList = true)]
	public List<WaterSource> waterSources;

	/// <summary>
	/// Sources that ran out of water during a fill; they are removed in TimeUnitUpdate after the
	/// sources have been extended.
	/// </summary>
	[ProtoMember(9, OverwriteList = true)]
	private List<WaterSource> waterSourcesToRemove;

	/// <summary>
	/// Removals waiting for the running removal coroutine to finish.
	/// </summary>
	private Queue<WaterSource> waterSourceRemovalQueue;

	/// <summary>
	/// Assigned once in Awake, so AddSource and OnDeserialized reuse the same delegate instances.
	/// </summary>
	private Action<WaterSource> extendRiver;
	private Action<WaterSource> extendLake;
#endregion

	/// <summary>
	/// Used to turn a pass duration in seconds into a frame count, and so a number of tiles to
	/// handle per frame.
	/// </summary>
	private const float FillTiles_AssumedFramesPerSecond = 60f;
	private const float DrainTiles_AssumedFramesPerSecond = 60f;

	/// <summary>
	/// Base per-frame budgets, multiplied by the time scale when it is above 1.
	/// </summary>
	private const int UpdateDistance_TilesPerFrame = 100;
	private const int UpdateTileType_TilesPerFrame = 1000;

	/// <summary>
	/// Per-mesh copies of uv2; SetRiverUVS edits a copy and assigns it back, since Unity's Mesh.uv2
	/// getter returns a copy.
	/// </summary>
	private Vector2[][] meshUV2Array;

	[SerializeField]
	private MountainClouds mountainClouds;

	public enum EnergyModifierID
	{
		DrySeason,
		Follower,
		Animal,
		BerryBush,
	}

	/// <summary>
	/// accumulation gathers the current period's total; modification holds the total of the last
	/// finished period.
	/// </summary>
	private struct EnergyModifier
	{
		public EnergyModifierID id;
		public float modification;
		public float accumulation;
	}

	/// <summary>
	/// One entry per EnergyModifierID value, in enum order.
	/// </summary>
	private EnergyModifier[] energyModifiers = Enum<EnergyModifierID>.Values.Select(id => new EnergyModifier { id = id, modification = 0f, accumulation = 0f }).ToArray();
	/// <summary>
	/// First modifier that drained each tile in the current period; copied into
	/// LastPeriodDrainedTiles by PeriodUpdate.
	/// </summary>
	private Dictionary<Tile, EnergyModifierID> lastPeriodDrainedTilesAcc = new Dictionary<Tile, EnergyModifierID>();

	public float CollectedWater
	{
		get { return collectedWater; }
	}

	/// <summary>
	/// Yields the last finished period's totals, not the running accumulation.
	/// </summary>
	public IEnumerable<Smooth.Algebraics.Tuple<EnergyModifierID, float>> EnergyModifiers
	{
		get
		{
			foreach (var em in energyModifiers)
			{
				yield return Smooth.Algebraics.Tuple.Create(em.id, em.modification);
			}
		}
	}

	public Dictionary<Tile, EnergyModifierID> LastPeriodDrainedTiles = new Dictionary<Tile, EnergyModifierID>();

	/// <summary>
	/// Linear search over the array; an id with no entry is ignored.
	/// </summary>
	private void ModifyEnergyModifierAccumulation(EnergyModifierID id, float modifier)
	{
		for (int i = 0; i < energyModifiers.Length; i++)
		{
			if (energyModifiers[i].id == id)
			{
				energyModifiers[i].accumulation += modifier;
				return;
			}
		}
	}

	/// <summary>
	/// Must be called once per period; after it, the accumulators start again from zero.
	/// </summary>
	public void PeriodUpdate()
	{
		//store last period energy modifications and clear their accumulation
		for (int i = 0; i < energyModifiers.Length; i++)
		{
			energyModifiers[i].modification = energyModifiers[i].accumulation;
			energyModifiers[i].accumulation = 0f;
		}

		//store last period drained tiles and clear accumulation
		LastPeriodDrainedTiles.Clear();
		foreach (var t in lastPeriodDrainedTilesAcc)
		{
			LastPeriodDrainedTiles.Add(t.Key, t.Value);
		}
		lastPeriodDrainedTilesAcc.Clear();
	}

	private void Awake()
	{
		island = GetComponent<Island>();

		extendRiver = ExtendRiver;
		extendLake = ExtendLake;
	}

	/// <summary>
	/// Sizes the per-tile arrays to the island's tile count, so it must run before any tile is
	/// filled, drained or used as a water source.
	/// </summary>
	public void Initialize()
	{
		var tiles = island.tiles;
		var count = tiles.Count;

		energy = new float[count];
		for (int i = 0; i < count; i++)
		{
			energy[i] = 0f;
		}

		distanceFromWater = new int[count];
		// The maximum distance marks tiles with no water in reach.
		var defaultDistance = Values.water.maxDistanceToSource;
		for (int i = 0; i < count; i++)
		{
			distanceFromWater[i] = defaultDistance;
		}

		//arrays default values are always 0, so init is unnessecary
		closestWaterSourceIndex = new int[count];
		for (int i = 0; i < count; i++)
		{
			closestWaterSourceIndex[i] = 0; //0 is null
		}

		meshUV2Array = Memory.NewArray<Vector2[]>(island.meshes.Count);
		for (int i = 0; i < island.meshes.Count; i++)
		{
			var m = island.meshes[i].uv2;
			meshUV2Array[i] = m;
		}

		waterSourceRemovalQueue = new Queue<WaterSource>();

		InitPool();

		waterSources = new List<WaterSource>();
		// Index 0 placeholder, created without a tile list; loops over real sources start at 1.
		waterSources.Add(new WaterSource()); //null at start

		waterSourcesToRemove = new List<WaterSource>();

		fillMultiplier = 1;
		drainMultiplier = 1;

		// Picks the first threshold that newRiverWater must reach before a new river is generated.
		Values.water.newRiverWater.Randomize();
	}

	/// <summary>
	/// Rebuilds state that is not serialized; the per-tile arrays and sources come from the loaded
	/// data.
	/// </summary>
	public void OnDeserialized()
	{
		waterSourceRemovalQueue = new Queue<WaterSource>();

		InitPool();

		if (waterSourcesToRemove == null) { waterSourcesToRemove = new List<WaterSource>(); }

		//assign initial tile and extend func
		var ws = waterSources.Count;
		// Starts at 1 so the placeholder, which has no tiles, is skipped.
		for (int i = 1; i < ws; i++)
		{
			var s = waterSources[i];

			var tile = s.tiles[0];
			if (tile.HasFlagAll(Tile.Flag.River))
			{
				s.extendFunc = extendRiver;
			}
			else if (tile.HasFlagAll(Tile.Flag.Lake))
			{
				s.extendFunc = extendLake;
			}
			else
			{
				Debug.LogErrorFormat(this, "Initial tile in source is neither river or lake, but {0}", tile.flags);
			}
		}

		Values.water.newRiverWater.Randomize();
	}

	/// <summary>
	/// The first lambda creates sources with an empty tile list, and the second resets a source
	/// when it is released.
	/// </summary>
	private void InitPool()
	{
		waterSourcePool = new Pool<WaterSource>(() =>
			{
				var ws = new WaterSource();
				ws.tiles = new List<Tile>();
				return ws;
			},
		source =>
			{
				source.water = 0f;
				source.tiles.Clear();
				source.extendFunc = null;
			});
	}

	public void AddRiver(float water, Tile initialTile)
	{
		AddSource(water, initialTile, Tile.Flag.River, extendRiver);
	}

	public void AddLake(float water, Tile initialTile)
	{
		AddSource(water, initialTile, Tile.Flag.Lake, extendLake);
	}

	/// <summary>
	/// Registers a one-tile source, marks its tile as water with distance 0 and starts a flood that
	/// updates the distances of nearby tiles.
	/// </summary>
	private void AddSource(float water, Tile initialTile, Tile.Flag flag, Action<WaterSource> extendFunc)
	{
		var source = waterSourcePool.Borrow();
		source.water = water;
		source.tiles.Add(initialTile);
		source.extendFunc = extendFunc;

		// Read before Add, so it equals the index the new source receives.
		var wsIndex = waterSources.Count;
		waterSources.Add(source);

		initialTile.SetFlag(flag);
		island.SetDirty(initialTile, Island.DirtyMode.All);

		closestWaterSourceIndex[initialTile.index] = wsIndex;
		distanceFromWater[initialTile.index] = 0;
		StartUpdateDistance(initialTile);
	}

	/// <summary>
	/// Index 0 is the placeholder and is never removed.
	/// </summary>
	private void RemoveSource(int index)
	{
		if (index > 0)
		{
			StartUpdateDistanceFromNeighbors(waterSources[index]);
		}
	}

	private void RemoveSource(WaterSource source)
	{
		// IndexOf gives -1 for a source that is not listed; like the placeholder, it is skipped.
		var index = waterSources.IndexOf(source);
		if (index > 0)
		{
			RemoveSource(index);
		}
	}

	private void QueueRemoveSource(WaterSource source)
	{
		// Many tiles can drain the same source in one fill pass, so it is listed only once.
		if (!waterSourcesToRemove.Contains(source))
		{
			waterSourcesToRemove.Add(source);
		}
	}

	/// <summary>
	/// Adds at most one tile per call: a random close neighbour of the last tile that is dry, not
	/// higher, does not rise by riverSlopeThreshold or more, and does not lead back toward the
	/// start.
	/// </summary>
	private void ExtendRiver(WaterSource source)
	{
		var values = Values.water;

		var sourceTile = source.tiles[0];

		var lastTile = source.tiles.Last();

		//don't extend from edge
		if (lastTile.height == Tile.Height.BelowSea) { return; }

		var potentials = ListPool<Tile>.Instance.Borrow();

		island.GetCloseNeighbors(potentials, lastTile.x, lastTile.y);
		potentials.RemoveAll(TileHelpers.isWater);
		// Rejects uphill steps both by height band and by actual rise in y.
		potentials.RemoveAll(potential => potential.height > lastTile.height || potential.point.y - lastTile.point.y >= values.riverSlopeThreshold);
		// Rejects a candidate that is more than riverCloseThreshold closer to the start tile than
		// any tile after the first. With a threshold of 0.5, a tile at distance 4 and a candidate
		// at 3.4 give 3.4 - 4 = -0.6, so the candidate is rejected.
		potentials.RemoveAll(potential =>
			{
				var wDist = Vector3.Distance(potential.point, sourceTile.point);

				for (int i = source.tiles.Count - 1; i > 0; i--)
				{
					var tile = source.tiles[i];
					var tDist = Vector3.Distance(tile.point, sourceTile.point);

					if (wDist - tDist < -values.riverCloseThreshold)
					{
						return true;
					}
				}

				return false;
			});

		var newTile = potentials.Random().value;

		// When every candidate was filtered out, the river does not grow this time unit.
		if (newTile != null)
		{
			newTile.SetFlag(Tile.Flag.River);
			island.SetDirty(newTile, Island.DirtyMode.All);

			source.tiles.Add(newTile);
			source.water += values.waterPerTile;

			// The new tile joins the same source as the tile it grew from.
			closestWaterSourceIndex[newTile.index] = closestWaterSourceIndex[lastTile.index];
			distanceFromWater[newTile.index] = 0;
			StartUpdateDistance(newTile);

			SetRiverUVS(lastTile, newTile);
		}

		ListPool<Tile>.Instance.Release(potentials);
	}

	/// <summary>
	/// Each lake tile with at least one dry close neighbour may add one random neighbour that is
	/// dry, not coast or below sea, not higher, and touches no water besides that lake tile.
	/// </summary>
	private void ExtendLake(WaterSource source)
	{
		var values = Values.water;
		var closeNeighborList = ListPool<Tile>.Instance.Borrow();

		var potentials = ListPool<Tile>.Instance.Borrow();
		var newBorrowed = ListPool<Tile>.Instance.Borrow();

		// New tiles go into newBorrowed and are appended after the loop, because changing
		// source.tiles while it is enumerated would throw.
		foreach (var tile in source.tiles)
		{
			if (tile.height == Tile.Height.BelowSea) { continue; }

			closeNeighborList.Clear();
			island.GetCloseNeighbors(closeNeighborList, tile.x, tile.y);

			var shouldContinue = false;
			foreach (var closeTile in closeNeighborList)
			{
				if (!closeTile.IsWater())
				{
					shouldContinue = true;
					break;
				}
			}
			if (shouldContinue)
			{
				potentials.Clear();
				island.GetNeighbors(potentials, tile.x, tile.y);
				potentials.RemoveAll(TileHelpers.isWater);
				potentials.RemoveAll(TileHelpers.isCoastOrBelowSea);
				potentials.RemoveAll(potential => potential.height > tile.height || potential.point.y - tile.point.y >= values.lakeSlopeThreshold);
				// Reuses closeNeighborList after the scan above has finished with it. Rejects
				// candidates that touch water other than the current tile, so the lake does not
				// join another body of water.
				potentials.RemoveAll(potential =>
					{
						closeNeighborList.Clear();
						island.GetCloseNeighbors(closeNeighborList, potential.x, potential.y);
						foreach (var closeTile in closeNeighborList)
						{
							if (closeTile != tile)
							{
								if (closeTile.IsWater())
								{
									return true;
								}
							}
						}
						return false;
					});
				var newTile = potentials.Random().value;

				if (newTile != null)
				{
					// Flagged at once, so later lake tiles in this same pass treat it as water.
					newTile.SetFlag(Tile.Flag.Lake);
					newBorrowed.Add(newTile);

					closestWaterSourceIndex[newTile.index] = closestWaterSourceIndex[tile.index];
					distanceFromWater[newTile.index] = 0;
					StartUpdateDistance(newTile);
				}
			}
		}

		island.SetDirty(newBorrowed, Island.DirtyMode.All);

		source.tiles.AddRange(newBorrowed);
		// Water grows by waterPerTile for each added tile, e.g. 3 new tiles add 3 × waterPerTile.
		source.water += values.waterPerTile * newBorrowed.Count;

		ListPool<Tile>.Instance.Release(newBorrowed);
		ListPool<Tile>.Instance.Release(potentials);
		ListPool<Tile>.Instance.Release(closeNeighborList);
	}

	/// <summary>
	/// Reloads the uv2 copies from the meshes, then writes a flow direction for every tile of every
	/// source, lakes included.
	/// </summary>
	public void GenerateUv2sForRivers()
	{
		meshUV2Array = Memory.NewArray<Vector2[]>(island.meshes.Count);
		for (int i = 0; i < island.meshes.Count; i++)
		{
			var m = island.meshes[i].uv2;
			meshUV2Array[i] = m;
		}

		var ws = waterSources.Count;
		for (int si = 1; si < ws; si++) //start at 1 because 0 is null
		{
			var s = waterSources[si];
			var tiles = s.tiles;
			if (tiles.Count == 1)
			{
				// With a single tile the direction is zero, because Unity normalizes a zero vector
				// to zero.
				SetRiverUVS(tiles[0], tiles[0]);
			}
			else if (tiles.Count > 1)
			{
				for (int i = 0; i < tiles.Count; i++)
				{
					if (i == 0)
					{
						// The first tile takes the direction toward the second tile.
						SetRiverUVS(tiles[0], tiles[1]);
					}
					else
					{
						SetRiverUVS(tiles[i - 1], tiles[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the flat direction from last to current as the x and z of uv2 in three consecutive
	/// entries from current.vertexIndex, then writes the mesh's array back.
	/// </summary>
	private void SetRiverUVS(Tile last, Tile current)
	{
		var direction = (current.point.ToFlat() - last.point.ToFlat()).normalized;
		var newUV = new Vector2(direction.x, direction.z);

		meshUV2Array[current.meshIndex][current.vertexIndex] = newUV;
		meshUV2Array[current.meshIndex][current.vertexIndex + 1] = newUV;
		meshUV2Array[current.meshIndex][current.vertexIndex + 2] = newUV;

		island.meshes[current.meshIndex].uv2 = meshUV2Array[current.meshIndex];
	}

	/// <summary>
	/// Maps distance onto the energyCap range. With maxDistanceToSource 10, distance 5 gives ratio
	/// 0.5 and the midpoint of the range.
	/// </summary>
	private float GetEnergyCap(int distanceFromWater)
	{
		var water = Values.water;

		var ratio = (float)distanceFromWater / (float)water.maxDistanceToSource;

		return water.energyCap.Lerp(ratio);
	}

	/// <summary>
	/// Same ratio as GetEnergyCap, applied to the energyFillRate range.
	/// </summary>
	private float GetEnergyFillRate(int distanceFromWater)
	{
		var water = Values.water;

		var ratio = (float)distanceFromWater / (float)water.maxDistanceToSource;

		return water.energyFillRate.Lerp(ratio);
	}

	/// <summary>
	/// Inverse of GetEnergyFromWater; both scale by waterPerEnergy.
	/// </summary>
	private float GetWaterFromEnergy(float energy)
	{
		return energy * Values.water.waterPerEnergy;
	}

	private float GetEnergyFromWater(float water)
	{
		return water / Values.water.waterPerEnergy;
	}

	/// <summary>
	/// Takes at most the energy the tile holds and returns the amount taken. With energy 2 and
	/// amount 5, it takes 2 and leaves 0.
	/// </summary>
	private float SpendEnergy(int tileIndex, float amount)
	{
		var e = energy[tileIndex];
		var toUse = Mathf.Min(e, amount);

		energy[tileIndex] -= toUse;
		island.SetDirty(tileIndex, Island.DirtyMode.Color);

		return toUse;
	}

	/// <summary>
	/// Same clamp for each tile, but it returns no total and marks all the tiles dirty in one call.
	/// </summary>
	private void SpendEnergy(IEnumerable<Tile> tiles, float amount)
	{
		foreach (var tile in tiles)
		{
			var tileIndex = tile.index;
			var e = energy[tileIndex];
			var toUse = Mathf.Min(e, amount);

			energy[tileIndex] -= toUse;
		}
		island.SetDirty(tiles, Island.DirtyMode.Color);
	}

	private void AddEnergy(int tileIndex, float amount)
	{
		energy[tileIndex] += amount;
		island.SetDirty(tileIndex, Island.DirtyMode.Color);
	}

	public float GetEnergyFor(Tile tile)
	{
		return energy[tile.index];
	}

	private float SpendEnergyFrom(Tile tile, float amount)
	{
		return SpendEnergy(tile.index, amount);
	}

	private void SpendEnergyFrom(IEnumerable<Tile> tiles, float amount)
	{
		SpendEnergy(tiles, amount);
	}

	private void AddEnergyTo(Tile tile, float amount)
	{
		AddEnergy(tile.index, amount);
	}

	public float GetEnergyCapFor(Tile tile)
	{
		return GetEnergyCap(GetDistanceFromWaterFor(tile));
	}

	public int GetDistanceFromWaterFor(Tile tile)
	{
		return distanceFromWater[tile.index];
	}

	/// <summary>
	/// Breadth-first flood from a water tile: each neighbour with an int height of 0 or 1 whose
	/// stored distance is larger than the current tile's distance + 1 takes that distance and the
	/// current tile's source index. Each tile is queued at most once.
	/// </summary>
	private IEnumerator UpdateDistance(Tile from)
	{
		updateDistanceRunning++;

		var values = Values.water;
		// With timeScale 2.5 the budget is ceil(100 × 2.5) = 250 tiles per frame; below 1 it stays
		// at 100.
		var tilesPerFrame = Mathf.CeilToInt(UpdateDistance_TilesPerFrame * Mathf.Max(gameTime.timeScale, 1f));

		var checkedTiles = HashSetPool<Tile>.Instance.Borrow();
		var tileQueue = QueuePool<Tile>.Instance.Borrow();

		checkedTiles.Add(from);
		tileQueue.Enqueue(from);

		var neighbors = ListPool<Tile>.Instance.Borrow();
		int frameAcc = 0;
		while (tileQueue.Count > 0)
		{
			// The post-increment lets tilesPerFrame tiles through before each yield.
			if (frameAcc++ == tilesPerFrame)
			{
				frameAcc = 0;
				yield return null;
			}

			var current = tileQueue.Dequeue();
			var currentWaterSourceIndex = closestWaterSourceIndex[current.index];

			var newDistance = distanceFromWater[current.index] + 1;
			// Stops spreading once a distance would reach the maximum, so the cap is never
			// exceeded.
			if (newDistance < values.maxDistanceToSource)
			{
				neighbors.Clear();
				island.GetNeighbors(neighbors, current.x, current.y);
				foreach (var tile in neighbors)
				{
					if (((int)tile.height) > -1 && ((int)tile.height) < 2 && newDistance < distanceFromWater[tile.index])
					{
						distanceFromWater[tile.index] = newDistance;
						closestWaterSourceIndex[tile.index] = currentWaterSourceIndex;

						if (checkedTiles.Add(tile))
						{
							tileQueue.Enqueue(tile);
						}
					}
				}
			}
		}

		ListPool<Tile>.Instance.Release(neighbors);
		QueuePool<Tile>.Instance.Release(tileQueue);
		HashSetPool<Tile>.Instance.Release(checkedTiles);

		updateDistanceRunning--;
	}

	private void StartUpdateDistance(Tile from)
	{
		StartCoroutine(UpdateDistance(from));
	}

	/// <summary>
	/// Removes a source and rebuilds distances around it. Indices above the removed one shift down
	/// to match the list, and the source's own tiles are cleared. It then floods outward from its
	/// tiles through sourceless tiles, collecting the bordering tiles that still have a source, and
	/// reruns UpdateDistance from each of them.
	/// </summary>
	private IEnumerator UpdateDistanceFromNeighbors(WaterSource source)
	{
		//we need its source data to know which tiles it touches
		var index = waterSources.IndexOf(source);
		var maxDistance = Values.water.maxDistanceToSource;

		//set closest to the one before it, or null
		for (int i = 0; i < closestWaterSourceIndex.Length; i++)
		{
			var ci = closestWaterSourceIndex[i];
			if (ci > index)
			{
				closestWaterSourceIndex[i]--;
			}
			else if (ci == index)
			{
				closestWaterSourceIndex[i] = 0;
				distanceFromWater[i] = maxDistance;
			}
		}

		// Removes the entry from the list; from here on, indices match the shifted values written
		// above.
		var tiles = waterSources.TakeAt(index).tiles;

		updateDistanceFromNeighborsRunning = true;
		var tilesPerFrame = Mathf.CeilToInt(UpdateDistance_TilesPerFrame * Mathf.Max(gameTime.timeScale, 1f));

		var checkedTiles = HashSetPool<Tile>.Instance.Borrow();
		var tileQueue = QueuePool<Tile>.Instance.Borrow();

		// tiles is the same list as source.tiles, which the pool clears when the source is
		// released, so the set and queue are filled from it first.
		checkedTiles.UnionWith(tiles);
		tileQueue.Enqueue(tiles);

		var neighbors = ListPool<Tile>.Instance.Borrow();

		var updateFrom = HashSetPool<Tile>.Instance.Borrow();

		int frameAcc = 0;

		//clear flags
		foreach (var tile in source.tiles)
		{
			tile.ClearFlag(Tile.Flag.River | Tile.Flag.Lake);
			// Mountain tiles lose the water flags but are not marked DryRiver.
			if (tile.type != Tile.Type.MountainEdge && tile.type != Tile.Type.Mountain)
			{
				tile.SetFlag(Tile.Flag.DryRiver);
			}
		}

		island.SetDirty(source.tiles, Island.DirtyMode.All);

		waterSourcePool.Release(source);

		while (tileQueue.Count > 0)
		{
			if (frameAcc++ == tilesPerFrame)
			{
				frameAcc = 0;
				yield return null; 
			}

			var current = tileQueue.Dequeue();

			neighbors.Clear();
			island.GetNeighbors(neighbors, current.x, current.y);
			foreach (var tile in neighbors)
			{
				if (((int)tile.height) > -1 && ((int)tile.height) < 2)
				{
					// Tiles that still have a source are where the rebuild floods back from, so
					// they are collected and not crossed.
					if (closestWaterSourceIndex[tile.index] > 0)
					{
						updateFrom.Add(tile);
					}
					else
					{
						if (checkedTiles.Add(tile))
						{
							tileQueue.Enqueue(tile);
						}
					}
				}
			}
		}

		ListPool<Tile>.Instance.Release(neighbors);
		QueuePool<Tile>.Instance.Release(tileQueue);
		HashSetPool<Tile>.Instance.Release(checkedTiles);

		foreach (var from in updateFrom)
		{
			// Each nested UpdateDistance runs to the end before the next starts, so this removal
			// stays marked as running until all of them finish.
			yield return UpdateDistance(from);
		}
		HashSetPool<Tile>.Instance.Release(updateFrom);

		updateDistanceFromNeighborsRunning = false;

		// Starts the next queued removal only after this one has finished shifting indices.
		if (waterSourceRemovalQueue.Count > 0)
		{
			StartCoroutine(UpdateDistanceFromNeighbors(waterSourceRemovalQueue.Dequeue()));
		}
	}

	private void StartUpdateDistanceFromNeighbors(WaterSource source)
	{
		// While a removal runs, another source is queued, so their index shifts never overlap.
		if (updateDistanceFromNeighborsRunning)
		{
			if (waterSourceRemovalQueue.Contains(source))
			{
				Debug.LogWarningFormat("Water source ({0} tiles) is already queued for removal", source.tiles.Count);
			}
			else
			{
				waterSourceRemovalQueue.Enqueue(source);
			}
		}
		else
		{
			StartCoroutine(UpdateDistanceFromNeighbors(source));
		}
	}

	/// <summary>
	/// Adds energy to every tile toward the cap for its distance, paid for with water from its
	/// closest source, over about secondsToFinish. With 3000 tiles and 2 s, framesToFinish is 120
	/// and 25 tiles are handled per frame. With 0 s, every tile is handled in one frame and the
	/// timing warning is off.
	/// </summary>
	private IEnumerator FillTiles(float secondsToFinish, bool initialBurst)
	{
		fillRunning = true;

		var multiplier = fillMultiplier;
		fillMultiplier = 1;

		var tileCount = island.tileCount;
		var framesToFinish = Mathf.Max(1f, secondsToFinish * FillTiles_AssumedFramesPerSecond);
		var tilesPerFrame = Mathf.CeilToInt(tileCount / framesToFinish);
		var timePerFrame = secondsToFinish / framesToFinish;
		var beginTime = Time.realtimeSinceStartup;

		int frameAcc = 0;
		float totalAdded = 0f;
		for (int i = 0; i < tileCount; i++)
		{
			if (frameAcc++ == tilesPerFrame)
			{
				frameAcc = 0;
				var frameTime = Time.realtimeSinceStartup - beginTime;
				if (timePerFrame > 0f && frameTime > timePerFrame)
				{
					Debug.LogWarningFormat(this, "FillTiles frame took too long! ({0}/{1} s)", frameTime, timePerFrame);
				}
				yield return null;
				beginTime = Time.realtimeSinceStartup;
			}
			var distance = distanceFromWater[i];
			var cap = GetEnergyCap(distance);
			var fillRate = GetEnergyFillRate(distance) * multiplier;

			var fromEnergy = energy[i];

			// With energy 8, rate 3 and cap 10, this adds 2; with energy 12, above the cap, it
			// adds 0.
			var addEnergy = Mathf.Max(0f, (Mathf.Min(fromEnergy + fillRate, cap)) - fromEnergy);

			var waterSourceIndex = closestWaterSourceIndex[i];
			var source = waterSources[waterSourceIndex];

			var removeWater = GetWaterFromEnergy(addEnergy);

			//not ready yet
			if (removeWater > source.water)
			{
				removeWater = source.water;
				if (!initialBurst) 
				{ 
					addEnergy = GetEnergyFromWater(removeWater); 
					QueueRemoveSource(source);
				}
			}

			source.water -= removeWater;

			AddEnergy(i, addEnergy);
			totalAdded += addEnergy;
		}
		// All fill is recorded under the DrySeason modifier.
		ModifyEnergyModifierAccumulation(EnergyModifierID.DrySeason, totalAdded);

		{
			var frameTime = Time.realtimeSinceStartup - beginTime;
			if (timePerFrame > 0f && frameTime > timePerFrame)
			{
				Debug.LogWarningFormat(this, "FillTiles frame took too long! ({0}/{1} s)", frameTime, timePerFrame);
			}
		}

		fillRunning = false;
	}

	/// <summary>
	/// A request that arrives during a fill is not lost: with two requests during a run, the next
	/// run fills at 3× the rate.
	/// </summary>
	private void StartFillTiles()
	{
		if (fillRunning)
		{
			fillMultiplier++;
		}
		else
		{
			float secondsToFinish = 0;
			if (gameTime.timeScale > 0f)
			{
				// Spreads a pass over one time unit of real time; when the game is paused,
				// secondsToFinish stays 0 and the pass runs in one frame.
				secondsToFinish = gameTime.secondsPerTimeUnit / gameTime.timeScale;
			}

			StartCoroutine(FillTiles(secondsToFinish, false));
		}
	}

	/// <summary>
	/// Removes a type-dependent dry-season amount from every tile, using the same frame budget as
	/// FillTiles and the multiplier from StartDrainTiles.
	/// </summary>
	private IEnumerator DrainTiles(float secondsToFinish)
	{
		drainRunning = true;

		var multiplier = drainMultiplier;
		drainMultiplier = 1;

		var values = Values.water;

		var tileCount = island.tileCount;
		var framesToFinish = Mathf.Max(1f, secondsToFinish * DrainTiles_AssumedFramesPerSecond);
		var tilesPerFrame = Mathf.CeilToInt(tileCount / framesToFinish);
		var timePerFrame = secondsToFinish / framesToFinish;
		var beginTime = Time.realtimeSinceStartup;

		int frameAcc = 0;
		float totalDrained = 0f;
		for (int i = 0; i < tileCount; i++)
		{
			if (frameAcc++ == tilesPerFrame)
			{
				frameAcc = 0;
				var frameTime = Time.realtimeSinceStartup - beginTime;
				if (timePerFrame > 0f && frameTime > timePerFrame)
				{
					Debug.LogWarningFormat(this, "DrainTiles frame took too long! ({0}/{1} s)", frameTime, timePerFrame);
				}
				yield return null;
				beginTime = Time.realtimeSinceStartup;
			}
			var type = island.tileTypes[i];
			// Any type not listed below, mountains included, uses the desert rate.
			var seasonAmount = values.dryDrainDesert;
			switch (type)
			{
				case Tile.Type.Savannah:
					seasonAmount = values.dryDrainSavannah;
					break;
				case Tile.Type.DryJungle:
					seasonAmount = values.dryDrainDryJungle;
					break;
				case Tile.Type.Jungle:
					seasonAmount = values.dryDrainJungle;
					break;
			}

			var drainAmount = seasonAmount;
			drainAmount *= multiplier;
			// Counts only the energy actually removed, which SpendEnergy clamps to what the tile
			// held.
			totalDrained += SpendEnergy(i, drainAmount);
		}
		ModifyEnergyModifierAccumulation(EnergyModifierID.DrySeason, -totalDrained);

		{
			var frameTime = Time.realtimeSinceStartup - beginTime;
			if (timePerFrame > 0f && frameTime > timePerFrame)
			{
				Debug.LogWarningFormat(this, "DrainTiles frame took too long! ({0}/{1} s)", frameTime, timePerFrame);
			}
		}

		drainRunning = false;
	}

	private void StartDrainTiles()
	{
		if (drainRunning)
		{
			drainMultiplier++;
		}
		else
		{
			float secondsToFinish = 0;
			if (gameTime.timeScale > 0f)
			{
				secondsToFinish = gameTime.secondsPerTimeUnit / gameTime.timeScale;
			}

			StartCoroutine(DrainTiles(secondsToFinish));
		}
	}

	/// <summary>
	/// Moves a tile at most one step along Desert, Savannah, DryJungle, Jungle when its energy
	/// leaves the range for its type, and returns SetType's result.
	/// </summary>
	private bool CheckTileType(int index)
	{
		var values = Values.water;
		var type = island.tileTypes[index];
		var energy = this.energy[index];

		//for the tiles that have multiple ranges, split the check into 2 sections, use an upper limit and a lower limit of the 2 ranges
		switch (type)
		{
			case Tile.Type.Desert:
				if (energy > values.desertRangeMax) //if no upper limit check for no lower limit
				{
					return island.tiles[index].SetType(Tile.Type.Savannah);
				}
				break;
			case Tile.Type.Savannah:
				if (energy < values.savannahRange.min)
				{
					return island.tiles[index].SetType(Tile.Type.Desert);
				}
				if (energy > values.savannahRange.max)
				{
					//remove dry river flag and set to dry jungle
					island.tiles[index].ClearFlag(Tile.Flag.DryRiver);
					return island.tiles[index].SetType(Tile.Type.DryJungle);
				}
				break;
			case Tile.Type.DryJungle:
				if (energy < values.dryJungleRange.min)
				{
					return island.tiles[index].SetType(Tile.Type.Savannah);
				}
				if (energy > values.dryJungleRange.max)
				{
					return island.tiles[index].SetType(Tile.Type.Jungle);
				}
				break;
			case Tile.Type.Jungle:
				if (energy < values.jungleRangeMin) //if no upper limit check for no lower limit
				{
					return island.tiles[index].SetType(Tile.Type.DryJungle);
				}
				break;
		}

		return false;
	}

	/// <summary>
	/// Checks every tile's type in batches and marks the changed tiles dirty in one call at the
	/// end.
	/// </summary>
	private IEnumerator UpdateTileTypes()
	{
		tileTypeRunning = true;

		var tilesPerFrame = Mathf.CeilToInt(UpdateTileType_TilesPerFrame * Mathf.Max(gameTime.timeScale, 1f));

		var tileCount = island.tileCount;
		var changedTiles = ListPool<Tile>.Instance.Borrow();
		int frameAcc = 0;
		for (int i = 0; i < tileCount; i++)
		{
			if (frameAcc++ == tilesPerFrame)
			{
				frameAcc = 0;
				yield return null; 
			}

			if (CheckTileType(i))
			{
				changedTiles.Add(island.tiles[i]);

				// Repeats the check so a large energy change can cross several types in one pass,
				// e.g. desert to dry jungle.
				while (CheckTileType(i)) { }
			}
		}

		island.SetDirty(changedTiles, Island.DirtyMode.All);

		ListPool<Tile>.Instance.Release(changedTiles);

		tileTypeRunning = false;
	}

	/// <summary>
	/// Skips the request when a pass is already running; unlike fill and drain, no count is kept.
	/// </summary>
	private void StartUpdateTileTypes()
	{
		if (!tileTypeRunning)
		{
			StartCoroutine(UpdateTileTypes());
		}
	}

	/// <summary>
	/// Grows every source iterations times at once, waits until all distance floods finish, then
	/// runs one fill at iterations × the rate from an unlimited placeholder and updates tile types.
	/// Both run as nested coroutines.
	/// </summary>
	public IEnumerator InitialBurstCoroutine(int iterations)
	{

		for (int it = 0; it < iterations; it++)
		{
			for (int i = 1; i < waterSources.Count; i++) //ignore null source
			{
				var s = waterSources[i];
				s.extendFunc(s);
			}
		}
		while (updateDistanceRunning > 0)
		{
			yield return null;
		}

		// Tiles with no source draw from the placeholder, so its water is reset before each fill.
		waterSources[0].water = float.MaxValue;
		fillMultiplier = iterations;
		yield return FillTiles(0f, true);

		yield return UpdateTileTypes();
	}

	/// <summary>
	/// Runs once per time unit: starts fill (and drain in the dry season) and a type update, adds
	/// rain and cloud water, moves collected water toward a new river, extends sources, processes
	/// removals, and may generate a river.
	/// </summary>
	public void TimeUnitUpdate()
	{
		var water = Values.water;

		var count = island.tileCount;
		var season = SeasonManager.instance.CurrentSeason;
		var seasonType = season.type;

		waterSources[0].water = float.MaxValue;

		StartFillTiles();
		if (seasonType == SeasonType.Dry)
		{
			StartDrainTiles();
		}

		StartUpdateTileTypes();

		if (seasonType == SeasonType.Rain)
		{
			var bonusRainAmount = season.isHeavyRain ? water.TotalHeavyRainAmount : water.rainAmount;
			// Rain goes to every source, the placeholder included, and the same amount is also
			// collected once for new rivers.
			foreach (var s in waterSources)
			{
				s.water += bonusRainAmount;
			}
			collectedWater += bonusRainAmount;
		}

		if (mountainClouds.SuperClouds)
		{
			var superCloudsAmount = mountainClouds.superCloudRainAmount;
			foreach (var s in waterSources)
			{
				s.water += superCloudsAmount;
			}
			collectedWater += superCloudsAmount;
		}

		float fillAmount;
		switch (seasonType)
		{
			case SeasonType.Dry:
				fillAmount = water.newRiverFillRateDrySeason;
				break;
			case SeasonType.Rain:
				fillAmount = water.newRiverFillRateRainSeason;
				break;
			case SeasonType.Temperate:
			default:
				fillAmount = water.newRiverFillRateTemperateSeason;
				break;
		}

		// Moves at most the season's rate, e.g. rate 2 with 1.5 collected moves 1.5.
		var toAdd = Mathf.Min(fillAmount, collectedWater);

		collectedWater -= toAdd;
		newRiverWater += toAdd;

		//start from 1 because 0 is null
		for (int i = 1; i < waterSources.Count; i++)
		{
			var s = waterSources[i];
			s.extendFunc(s);
		}

		// Removals run after extension; each one shifts source indices when its coroutine starts.
		foreach (var r in waterSourcesToRemove)
		{
			RemoveSource(r);
		}
		waterSourcesToRemove.Clear();

		// Subtracting the threshold keeps any excess for the next river before a new threshold is
		// rolled.
		if (newRiverWater >= (float)water.newRiverWater)
		{
			newRiverWater -= (float)water.newRiverWater;
			water.newRiverWater.Randomize();
			island.waterGenerator.GenerateRivers(1);
		}
	}

	/// <summary>
	/// if "true" drains the given amount of water mutliplied by a value based on location away from the center of the tiles list
	/// if "false" fills the given amount of water mutliplied by a value based on location away from the center of the tiles list
	/// </summary>
	public void DrainEnergy(List<Tile> tiles, float amount, Tile centerTile, EnergyModifierID modifier, bool drain = true)
	{
		var amountPerTile = amount / tiles.Count;
		float[] distances = new float[tiles.Count];
		float largestDist = 0;
		for (int i = 0; i < tiles.Count; i++)
		{
			distances[i] = (centerTile.point - tiles[i].point).sqrMagnitude;
			if (distances[i] > largestDist)
			{
				largestDist = distances[i];
			}
		}
		float newEnergyMod = 0;
		for (int i = 0; i < tiles.Count; i++)
		{
			newEnergyMod = Mathf.InverseLerp(largestDist, 0, distances[i]);
			if (drain)
			{
				// Records the energy actually removed, which may be less than requested.
				var spent = SpendEnergyFrom(tiles[i], amountPerTile * newEnergyMod);
				if (!lastPeriodDrainedTilesAcc.ContainsKey(tiles[i]))
				{
					lastPeriodDrainedTilesAcc.Add(tiles[i], modifier);
				}
				ModifyEnergyModifierAccumulation(modifier, -spent);
			}
			else
			{
				var gained = amountPerTile * newEnergyMod;
				AddEnergyTo(tiles[i], gained);
				ModifyEnergyModifierAccumulation(modifier, gained);
			}
		}
	}

	/// <summary>
	/// dries out the given number of existing rivers and sets their tiles to desert
	/// </summary>
	public void DryRivers(int count, ref Tile startTile)
	{
		//count starts at 1 because 0 is null, count inclusive because 1 + 2 = 3
		for (int i = 1; i < count + 1; i++)
		{
			var source = waterSources[i];
			source.water = 0;

			for (int j = 0; j < source.tiles.Count; j++)
			{
				var tile = source.tiles[j];

				if (tile.type != Tile.Type.MountainEdge && tile.type != Tile.Type.Mountain)
				{
					tile.SetType(Tile.Type.Desert);
					// startTile gets the first non-mountain tile only when the caller passed null.
					if (startTile == null)
					{
						startTile = tile;
					}
				}
				SpendEnergyFrom(tile, tile.Energy);
			}
		}
	}
}
