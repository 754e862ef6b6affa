/*
 * Editable asset of island generation settings. state chooses between an isolated, a per-island
 * and a global IslandSettings block, and each block gives min–max counts of ore lodes and volcanic
 * areas. OnValidate keeps the per-island list in step with islandCount.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "IslandValues", menuName = "Values/Island Values", order = 0)]
public class IslandValues : ScriptableObject
{
	public IslandValues.GenerationState state;

	/// <summary>
	/// The inspector slider limits the count to 1 through 3.
	/// </summary>
	[Range(1f, 3f)]
	public int islandCount;

	public float islandSpacing;

	public int islandSize = 300;
	
	[Space(10f)]
	public MinMaxInt volcanoRadius = new MinMaxInt(0, 0);

	[Header("Ore")]
	[Tooltip("Into how many lodes/segments are islands split?")]
	public int lodesPerIsland = 8;
	
	[HideInInspector]
	public IslandValues.IslandSettings isolatedIsland = new IslandValues.IslandSettings();

	[HideInInspector]
	public List<IslandValues.IslandSettings> specificIslands = new List<IslandValues.IslandSettings>();

	[HideInInspector]
	public IslandValues.IslandSettings globalIslands = new IslandValues.IslandSettings();

	[Range(0f, 1f)]
	public float tileToDrainColorRatio = 0.5f;

	private void OnValidate()
	{
		// Only in the Specific state: islandCount 3 with one entry appends two default entries,
		// and lowering it to 2 then drops the last one.
		if (this.state == GenerationState.Specific)
		{
			while (this.specificIslands.Count < this.islandCount)
			{
				this.specificIslands.Add(new IslandValues.IslandSettings());
			}
			while (this.specificIslands.Count > this.islandCount)
			{
				this.specificIslands.RemoveAt(this.specificIslands.Count - 1);
			}
		}
	}

	public enum GenerationState
	{
		Isolated,
		Specific,
		Global
	}

	[System.Serializable]
	public class IslandSettings
	{
		public MinMaxInt metalLodes = new MinMaxInt(0, 0);

		public MinMaxInt gemLodes = new MinMaxInt(0, 0);
		
		public MinMaxInt goldLodes = new MinMaxInt(0, 0);

		public MinMaxInt obsidianLodes = new MinMaxInt(0, 0);

		[Space(10f)]
		public MinMaxInt volcanicAreas = new MinMaxInt(0, 0);
	}
}
