/*
 * Pairs a Tile with a float distance value.
 */
using UnityEngine;

public struct TileAndDistance {
	public float distance;
	public Tile tile;
}
