using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Smooth.Algebraics;
using Smooth.Pools;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Created through Create on load; OnDeserialized recreates the mesh, which is not saved.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Ore : MonoBehaviour, ITarget, IDangerous, IClaimable
{
    public enum ResourceAmount { None, Low, Medium, High }

	[HideInInspector]
	[ProtoMember(2, AsReference = true)] public List<Tile> rectangleList;

	[ProtoMember(1, AsReference = true)]	public Tile centerTile { get; private set; }
	[ProtoMember(3)]	public int chunks { get; private set; }

    /// <summary> You can't say that an ore tile doesn't have a mine if it's the center AND has a mine </summary>
    public bool hasMine;
	/// <summary> If it had a mine before </summary>
	[ProtoMember(26)] public bool hadMine;

	[ProtoMember(4)]	public bool isClaimed { get; set; }
	[ProtoMember(5)]	public Mine mine;

	/// <summary>
	/// Serialized through the transform, so the transform values are written and restored directly.
	/// </summary>
	[ProtoMember(20)] Vector3 objectPosition { get => transform.localPosition; set => transform.localPosition = value; }
	[ProtoMember(21)] Quaternion objectRotation { get => transform.localRotation; set => transform.localRotation = value; }

	OreMesh oreMesh;
	[ProtoMember(22)] public OreType oreType { get; private set; }
	[ProtoMember(23)]	public Lode lode;

	[ProtoMember(24)]	Tile.Overgrowth currentOvergrowth;
	[ProtoMember(25)]	Mine.MineBuildingState buildingState;
	/// <summary> How much angry is the ore, 0 means not scary, other value means hostile</summary>
	[ProtoMember(27)]	int threat;

	/// <summary> Rotation of the ore around Y </summary>
	[ProtoMember(28)] float yRotation;

	public bool IsDangerous => threat > 0;

	public Tile.Overgrowth GetOvergrowth => currentOvergrowth;

	/// <summary>
	/// Per-type counters only number GameObject names; ResetCounters restarts them.
	/// </summary>
	static int gemSpawnIndex, goldSpawnIndex, obsidianSpawnIndex;

	public static void ResetCounters()
	{
		metalSpawnIndex = 0;
		gemSpawnIndex = 0;
		goldSpawnIndex = 0;
		obsidianSpawnIndex = 0;
	}

	public static Ore Create(SerializationContext context)
	{
		var main = (SaveDataContext)context.Context;

		return PrefabHelper.Spawn(main.map.orePrefab);
	}

	public void Initialize(Tile setCenterTile, List<Tile> setRectangleList, Lode lode, OreType oreType)
	{
		rectangleList = setRectangleList;
		centerTile = setCenterTile;

        // Attempt to place ores to end up juxtaposed to conform with the terrain _at_least_ 
        float minHeightOrePoints = centerTile.island.FilledCircle(centerTile, 1).SelectMany(x => x.Edges()).Where(v => Vector3.Distance(v, centerTile.point) <= 3f).Select(v => v.y).Min();
		transform.position = new Vector3(centerTile.point.x, minHeightOrePoints, centerTile.point.z);
		this.oreType = oreType;
		this.lode = lode;

		// Stored so OnDeserialized can restore the same rotation.
		yRotation = Random.Range(0f, 360f);
		objectRotation = Quaternion.Euler(0f, yRotation, 0f);

		oreMesh = Map.current.CreateOreMeshOfType(oreType, transform);
		oreMesh.SetOvergrowth(currentOvergrowth);
		oreMesh.SetMineBuildingState(buildingState = Mine.MineBuildingState.NoBuilding, true);

		// The +1 makes oreMaxChunks reachable because the int Random.Range excludes its maximum.
		chunks = Random.Range(Values.map.oreMinStartChunks, Values.map.oreMaxChunks + 1);
		UpdateOreResourceVisual();
		SetName();
	}
	public void OnDeserialized(Map map)
	{
		// Parent set with world position kept; objectPosition was already restored as a local
		// position.
		transform.SetParent(map.GetFolderByOreType(oreType), true);
		objectRotation = Quaternion.Euler(0f, yRotation, 0f);
		SetName();

		// The mesh is not saved, so it is rebuilt here before any visual update.
		oreMesh = Map.current.CreateOreMeshOfType(oreType, transform);
		oreMesh.SetOvergrowth(currentOvergrowth);
		oreMesh.SetMineBuildingState(buildingState, true);
		UpdateOreResourceVisual();

		// Serialization may happen before the mine is built, which might result in invalid mine
		if (mine != null)
		{
			mine.OnDeserialized(map);
		}
	}

	// Couter since _each time a new metal_ is declared, it should be placed inmediatly "after the other metals metals"
	private static int metalSpawnIndex = 0;
	void SetName()
	{
		gameObject.name = oreType.ToString() + " ";
		switch (oreType)
		{
			case OreType.Metal:
				gameObject.name += ++metalSpawnIndex;
				break;
			case OreType.Gem:
				gameObject.name += ++gemSpawnIndex;
				break;
			case OreType.Gold:
				gameObject.name += ++goldSpawnIndex;
				break;
			case OreType.Obsidian:
				gameObject.name += ++obsidianSpawnIndex;
				break;
		}
	}

	/// <summary> Adds chunks when a GAYM tick occurs. </summary>
	public void AgeUpdate()
	{
		ReplenishChunks();
		UpdateThreat();
	}

	void ReplenishChunks()
	{
		// Adds 2 per age, clamped by AddChunks to oreMaxChunks.
		AddChunks(2);
	}

	public void UpdateOvergrowthVisual()
	{
		// Only a mine that still exists supplies overgrowth; otherwise the biome here or nearby
		// does.
		bool untypedOvergrowthEquivalent = (hasMine || hadMine) && mine != null; // This lets all ores with an untyped lode be overgrown.

		// If the mine is gone, and this ore still has the overgrowth of its mine, default to not having any overgrowth and try to grab a new one from its lode.
		Tile.Overgrowth newOvergrowth = Tile.Overgrowth.None;

		if (untypedOvergrowthEquivalent)
		{
			// Having a mine is proof enough that this lode is over grown. For ores with an untyped lode attribute.
			newOvergrowth = mine.overgrowth;
		}
		else if (centerTile.isBiomeType) // If the ore is in a biome, then it should let the biome overgrow it.
		{
			newOvergrowth = centerTile.overgrowth;
		}
		else
		{
			// Otherwise, check neigbors for the first tile in a biome, and let that biome overgrow this ore.
			List<Tile> closeNeighbors = ListPool<Tile>.Instance.Borrow();
			lode.island.GetCloseNeighbors(closeNeighbors, centerTile.x, centerTile.y);
			// The first biome neighbour wins, so neighbour order decides the result; none leaves
			// None.
			foreach (Tile tile in closeNeighbors)
			{
				if (tile.isBiomeType)
				{
					newOvergrowth = tile.overgrowth;
					break;
				}
			}
			ListPool<Tile>.Instance.Release(closeNeighbors);
		}

		// The mesh is only touched when the value changes.
		if (currentOvergrowth != newOvergrowth)
		{
			currentOvergrowth = newOvergrowth;
			oreMesh.SetOvergrowth(currentOvergrowth);
		}
	}

	public void AddChunks(int amount)
	{
		chunks += amount;
		// Clamped to 0..oreMaxChunks, so negative amounts cannot drop below 0.
		chunks = Mathf.Clamp(chunks, 0, Values.map.oreMaxChunks);
		UpdateOreResourceVisual();
	}

	void UpdateOreResourceVisual()
	{
		oreMesh.SetResourceAmount(GetResourceAmount);
	}

	public void OnFirstMineBuilt()
	{
		hadMine = true;
	}

	public void SetMineBuildingState(Mine.MineBuildingState state)
	{
		if (buildingState == state)
			return;
		buildingState = state;
		oreMesh.SetMineBuildingState(state, true);
	}

	public void ShowFireParticles(bool show)
	{
		oreMesh.ShowFireParticles(show);
	}

	/// <summary>
	/// Thresholds are strict, e.g. with oreMaxChunks 20, 15 chunks is Medium and 16 is High; 5 or
	/// fewer is None.
	/// </summary>
	public ResourceAmount GetResourceAmount
	{
		get
		{
			return chunks > Values.map.oreMaxChunks * .75f ? ResourceAmount.High :
					chunks > Values.map.oreMaxChunks * .5f ? ResourceAmount.Medium :
					chunks > Values.map.oreMaxChunks * .25f ? ResourceAmount.Low : ResourceAmount.None;
		}
	}

	public void SetAsThreat()
	{
		threat = Values.follower.scaredForAges;
	}

	public void UpdateThreat()
	{
		threat = Mathf.Max(threat - 1, 0);
	}
}
