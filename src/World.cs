/*
 * Singleton component that owns the island list, has WorldGenerator spawn the islands, then runs
 * each island's own generation in a coroutine while handing out volcanic area counts, and answers
 * sea path queries between islands. GetInstance looks the component up by tag once and caches it
 * until OnDestroy clears it. Awake must run before Generate, because it fetches the generator and
 * allocates the list that the generator fills.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.Collections;
using ProtoBuf;
using Debug = UnityEngine.Debug;
using Smooth.Pools;


// Alters the world during gameplay
[ProtoContract]
public class World : MonoBehaviour{
	private static World instance;

	[System.NonSerialized] [ProtoMember(1, AsReference = true)]
	public List<Island> islands;

	[System.NonSerialized]
	public WorldGenerator generator;

	public const string TAG = "World";

	[SerializeField] private float seaPathMoveMultiplier = 1.2f;
	[SerializeField] private int seaPathIterations = 2;

	public static World GetInstance(){
		// Unity's overloaded bool check also treats a destroyed World as missing, so the tag
		// lookup runs again.
		if(!instance) {
			instance = Tag.GetComponent<World>(TAG);
		}
		return instance;
	}

	protected void Awake(){
		generator = GetComponent<WorldGenerator>();
		islands = Memory.New<List<Island>>();
	}

	protected void OnDestroy(){
		// Clearing the static cache lets GetInstance find a new World instead of returning the
		// destroyed one.
		instance = null;
	}

	[Conditional("DEBUG_TILE_POINT")]
	public void PingTile(Tile tile){
	}

	/// <summary>
	/// Compiled only with DEBUG_TILE_POINT defined; it groups the given tiles into pooled
	/// per-island lists, then returns every list and the dictionary to their pools.
	/// </summary>
	[Conditional("DEBUG_TILE_POINT")]
	public void PingTiles(IEnumerable<Tile> tileList){
		if (tileList == null) {
			foreach (var i in islands) {

			}
			return;
		}

		var islandOwner = DictionaryPool<Island, List<Tile>>.Instance.Borrow();
		foreach (var i in islands) {
			var tiles = ListPool<Tile>.Instance.Borrow();
			islandOwner.Add(i, tiles);
		}

		foreach (var t in tileList) {
			// Each tile's island must be in islands, or the dictionary lookup throws
			// KeyNotFoundException.
			var ownerList = islandOwner[t.island];
			ownerList.Add(t);
		}

		foreach (var row in islandOwner) {
			var island = row.Key;
			ListPool<Tile>.Instance.Release(row.Value);
		}

		DictionaryPool<Island, List<Tile>>.Instance.Release(islandOwner);
	}

	public IEnumerator Generate (){
		// Fills islands synchronously, before the loop reads islands.Count.
		generator.Generate(islands);

		int globalVolcanicSpawnsCurrent = 0;
		// Only the Global state draws one volcanic total for the whole world; the other states
		// draw a count per island below.
		int globalVolcanicSpawnsTarget = Values.island.state == IslandValues.GenerationState.Global
			? Values.island.globalIslands.volcanicAreas.RandomValue()
			: 0;
		
		// Generate islands Individually
		int islandCount = islands.Count;
		for (var i = 0; i < islandCount; ++i) {
			var island = islands[i];
			switch (Values.island.state) {
				case IslandValues.GenerationState.Isolated:
					yield return island.Generate(i, islandCount, Values.island.isolatedIsland.volcanicAreas.RandomValue());
					break;
				case IslandValues.GenerationState.Specific:
					// Specific mode indexes specificIslands by island position, so that list needs
					// at least as many entries as there are islands.
					yield return island.Generate(i, islandCount, Values.island.specificIslands[i].volcanicAreas.RandomValue());
					break;
				case IslandValues.GenerationState.Global:
					// Distribute volcanic spawns
					int remainingPossibleVolcanic = globalVolcanicSpawnsTarget - globalVolcanicSpawnsCurrent;
					bool lastIndex = i == islands.Count - 1;
					// Non-last islands take Random.Range(0, remaining), whose int form excludes
					// the upper bound, and the last takes whatever remains, so the counts add up
					// to the target; with a target of 5 across three islands, draws of 3 and then
					// 1 leave 1 for the last.
					int volcanicSpawnsThisIsland = lastIndex ? remainingPossibleVolcanic : Random.Range(0, remainingPossibleVolcanic);
					globalVolcanicSpawnsCurrent += volcanicSpawnsThisIsland;
					yield return island.Generate(i, islandCount, volcanicSpawnsThisIsland);
					break;
			}
		}
	}

	/// <summary>
	/// Delegates to SeaPaths with this component's serialized move multiplier and iteration count,
	/// using the caller's path list for the result.
	/// </summary>
	public void FindSeaPath(Island fromIsland, Vector2 fromPos, Island toIsland, Vector2 toPos, List<Vector2> path){
		SeaPaths.GeneratePath(islands, fromIsland, fromPos, toIsland, toPos, path, seaPathMoveMultiplier, seaPathIterations);
	}
}
