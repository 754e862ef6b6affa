/*
 * Spawns up to three island prefabs in a triangle around the origin and appends them to the
 * caller's list, marking the first as ever inhabited. Awake defaults the spawn parent to this
 * transform, so it must run before Generate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// Creates objects used during gameplay
public class WorldGenerator : MonoBehaviour {
	[Tooltip("Uses self if None")]
	[SerializeField] Transform parent;
	[SerializeField] GameObject islandPrefab;

	protected void Awake(){
		if(!parent) {
			parent = transform;
		}
	}

	public void Generate(List<Island> islands){
		var islandValues = Values.island;
		// d is spacing plus size, and the positions are (0,d), (-d,-d) and (d,-d) before ToFlatV3;
		// spacing 10 and size 20 give d = 30 and (0,30), (-30,-30), (30,-30).
		var d = islandValues.islandSpacing + islandValues.islandSize;
		var posA = new Vector2(0f, d).ToFlatV3();
		var posB = new Vector2(-d, -d).ToFlatV3();
		var posC = new Vector2(d, -d).ToFlatV3();

		int islandCount = Values.island.islandCount;

		if (islandCount > 0) {
			// A lone island is placed at the origin; otherwise the first island goes to posA.
			var dominant = CreateIsland(islandCount == 1 ? Vector2.zero.ToFlatV3() : posA);

			dominant.hasEverBeenInhabited = true;

			islands.Add(dominant);
		}

		if (islandCount > 1) {
			islands.Add(CreateIsland(posB));	
		}

		if (islandCount > 2) {
			islands.Add(CreateIsland(posC));
		}

		// A count above three only logs an error, and just three islands are created.
		if (islandCount > 3) {
			Debug.LogError("Island count above 3 is not supported");
		}
	}

	/// <summary>
	/// Offsets are drawn independently on each axis, so results fill the square of half-width r
	/// around p.
	/// </summary>
	private static Vector2 RandomPointInCircle(Vector2 p, float r){
		var dx = UnityEngine.Random.Range(-r, r);
		var dy = UnityEngine.Random.Range(-r, r);
		return p + new Vector2(dx, dy);
	}

	public Island CreateIsland(Vector3 position){
		var island = PrefabHelper.Spawn<Island>(islandPrefab, position, Quaternion.identity, parent);
		return island;
	}
}
