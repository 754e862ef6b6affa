/*
 * Runs the life cycle of one berry bush on a tile, from seed through growth, fruiting and
 * regrowing berries to withering and removal. AgeUpdate drives it each age: it first checks the
 * average energy of the surrounding drain tiles, then withers, ages the seed or grows and regrows
 * berries. Initialize or the protobuf path (Create, then OnDeserialized) must run before any age
 * update, because both set up the drain tiles, models and scale that the update relies on.
 * SwitchModel keeps exactly one model active, or none, and shows the berry mesh only while Food is
 * above zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Algebraics;
using Smooth.Collections;
using Smooth.Pools;
using ProtoBuf;
using UnityEngine;

using Random = UnityEngine.Random;

[ProtoContract(AsReferenceDefault = true)]
public class BerryBush : GameTimeSystem, ITarget, IAgeUpdate, IDangerous, IClaimable
{
	/// <summary> Tile it's centered on </summary>
	[ProtoMember(1)]
	public Tile centerTile { get; private set; }

	/// <summary> Can it be claimed by a follower?, e.g. picked </summary>
	[ProtoMember(2)]
	public bool isClaimed { get; set; }

	/// <summary> How much food does the bush contain? </summary>
	[ProtoMember(3)]
	public int Food { get; private set; }

	/// <summary>
	/// Saved raw age; writes through CurrentAge clamp it to 0..AgesToFullyGrow.
	/// </summary>
	[ProtoMember(4)]
	int currentAge;

	public bool IsSeed => currentAge < Values.berries.agesToGrowFromPlanting;
	/// <summary>
	/// Exact equality works because the setter clamps: with 2 planting ages and 4 berry ages,
	/// AgesToFullyGrow is 6, and age 5 plus 1 plus a modifier of 3 is stored as 6.
	/// </summary>
	public bool IsFullyGrown => currentAge == AgesToFullyGrow && !IsWithered;
	public bool IsWithered { get; private set; }

	[ProtoMember(5)]
	int agesAsWithered;
	/// <summary>
	/// -1 means no model is shown, which is the seed state.
	/// </summary>
	[ProtoMember(6)]
	int currentModelIndex;
	/// <summary>
	/// Ages counted toward regrowing berries on a grown bush whose food has run out.
	/// </summary>
	[ProtoMember(7)]
	int berryGrowth;
	/// <summary> How much angry is the bush, 0 means not scary, other value means hostile</summary>
	[ProtoMember(8)]
	int threat;

	[ProtoMember(9)]
	public Option<City> Owner { get; private set; }
	public int AgesToFullyGrow => Values.berries.agesToGrowFromPlanting + Values.berries.agesToGrowBerries;

	[SerializeField]
	GameObject[] models;

	[Space]
	[SerializeField]
	GameObject berryMesh;

	// Used to calculate how much energy it has
	List<Tile> drainTiles = new List<Tile>();

	/// <summary> Extra ages added on each age update, makes the bush age quicker. </summary>
	[ProtoMember(11)]
	public uint AgingModifier { get; private set; }

	[ProtoMember(13)]
	public bool IsMagicBush { get; private set; }

	public int CurrentAge
	{
		get => currentAge;
		set => currentAge = Mathf.Clamp(value, 0, AgesToFullyGrow);
	}
	public bool IsDangerous => threat > 0;

	/// <summary>
	/// Protobuf factory that spawns the prefab before the saved fields are applied.
	/// </summary>
	public static BerryBush Create(SerializationContext context)
	{
		var main = (SaveDataContext)context.Context;

		return PrefabHelper.Spawn(main.map.berryBushPrefab);
	}

	public void OnDeserialized()
	{
		// Drain tiles and model state are not saved, so they are rebuilt here from the loaded
		// fields.
		// Only a withered bush uses model index 2 or 3.
		IsWithered = currentModelIndex >= 2;
		SwitchModel(currentModelIndex);
		SetDrainTiles();
		transform.SetParent(Map.current.berryBushFolder);
		transform.position = centerTile.point;
		transform.rotation = Quaternion.Euler(0f, Random.Range(0, 360), 0f);

		if (!IsWithered)
			IncreaseScaleWhileGrowing(currentModelIndex);
		else
			DecreaseScaleWhileWithered();
	}

	/// <summary>
	/// Plants an unowned, non-magic bush with no extra aging.
	/// </summary>
	public void Initialize(Tile centerTile) =>
		Initialize(centerTile, Option<City>.None, 0);

	public void Initialize(Tile centerTile, Option<City> owner, uint agingModifier, bool isMagic = false)
	{
		var bushValues = Values.berries;

		this.centerTile = centerTile;

		agesAsWithered = 0;

		// A seed shows no model until it reaches agesToGrowFromPlanting.
		SwitchModel(-1);
		IncreaseScaleWhileGrowing(1);

		Food = 0;
		berryGrowth = 0;
		transform.rotation = Quaternion.Euler(0f, Random.Range(0, 360), 0f);
		Owner = owner;
		AgingModifier = agingModifier;
		CurrentAge = 0;

		IsMagicBush = isMagic;

		SetDrainTiles();

		// The center and its close neighbors are flagged to be avoided until the withered bush is
		// removed.
		centerTile.SetFlag(Tile.Flag.Avoid);
		ChangeAvoidFlagOnNeighbors(true);
	}

	/// <summary>
	/// Drain tiles are the tiles in a filled circle of drainRadius, minus mountain and mountain
	/// edge tiles; the pooled list is returned after copying.
	/// </summary>
	void SetDrainTiles()
	{
		var listOfTiling = ListPool<Tile>.Instance.Borrow();
		IslandGetters.GetFilledCircle(centerTile.island, listOfTiling, centerTile.x, centerTile.y, Values.berries.drainRadius);

		foreach (var tile in listOfTiling)
			if (tile.type != Tile.Type.Mountain && tile.type != Tile.Type.MountainEdge)
				drainTiles.Add(tile);

		ListPool<Tile>.Instance.Release(listOfTiling);
	}

	public void SetToFullyGrown()
	{
		// Food is set before SwitchModel(0) so the berry mesh turns on.
		Food = Values.berries.startFood.RandomValue();

		if (IsMagicBush)
			Food += Values.berries.extraFoodIfMagic;

		CurrentAge = AgesToFullyGrow;
		SwitchModel(0);
		agesAsWithered = 0;
		IncreaseScaleWhileGrowing(1);
		berryGrowth = 0;
	}

	public void SetToGrowing()
	{
		Food = 0;
		CurrentAge = 0;
		agesAsWithered = 0;
		SwitchModel(1);
		IncreaseScaleWhileGrowing(1);
		berryGrowth = 0;
	}

	public void SetToWithering()
	{
		if (IsFullyGrown)
			SwitchModel(2);
		else
		{
			SwitchModel(3); // may be the mesh with berries, set the scale on the withered mesh
			models[3].transform.localScale = models[1].transform.localScale;
		}
		Food = 0;
		IsWithered = true;
		TutorialFlags.Set(TutorialFlags.Flag.BerryBushWithered);
	}

	/// <summary>
	/// Returns how much was actually removed: with Food 5 and amount 8, Food becomes 0 and 5 is
	/// returned.
	/// </summary>
	public int TakeFood(int amount)
	{
		int previousFood = Food;
		Food -= amount;
		Food = Mathf.Max(Food, 0, Food);

		if (Food == 0)
			berryMesh.SetActive(false);
		if (Food == 0 && IsMagicBush)
			SetToWithering();
		return previousFood - Food;
	}

	public void AgeUpdate()
	{
		var bushValues = Values.berries;
		// The energy check runs first, so a bush that starves this age goes straight into the
		// withered update.
		if (!CheckAvailableEnergy() && !IsWithered)
			SetToWithering();

		if (IsWithered)
			UpdateWithered();
		else if (IsSeed)
		{
			// A seed only ages; model 1 appears once the planting threshold is reached.
			CurrentAge += 1 + (int)AgingModifier;
			if (CurrentAge >= Values.berries.agesToGrowFromPlanting)
				SwitchModel(1);
		}
		else
		{
			if (!IsFullyGrown)
				UpdateGrowing();

			if (IsFullyGrown && Food == 0)
				GrowBerries();

			// Threat counts down only while the bush is neither withered nor a seed.
			UpdateThreat();
		}
	}

	void UpdateGrowing()
	{
		DrainEnergy();

		CurrentAge += 1 + (int)AgingModifier;
		IncreaseScaleWhileGrowing(1);
		if (IsFullyGrown) //fully grown?
			SetToFullyGrown();
	}

	/// <summary>
	/// After agesWitheredBeforeRemoved withered ages, the avoid flags set in Initialize are cleared
	/// and the bush leaves the map.
	/// </summary>
	void UpdateWithered()
	{
		agesAsWithered++;
		DecreaseScaleWhileWithered();

		if (agesAsWithered >= Values.berries.agesWitheredBeforeRemoved)
		{
			centerTile.ClearFlag(Tile.Flag.Avoid);
			ChangeAvoidFlagOnNeighbors(false);
			Map.current.RemoveBerryBush(this);
			Destroy(gameObject);
		}
	}

	void GrowBerries()
	{
		DrainEnergy();
		berryGrowth++;

		// With agesToRegrowBerries 6, model 1 appears at growth 3 (integer half), and
		// SetToFullyGrown refills food at growth 7.
		if (currentModelIndex != 1 && berryGrowth >= Values.berries.agesToRegrowBerries / 2)
			SwitchModel(1);

		if (berryGrowth > Values.berries.agesToRegrowBerries)
			SetToFullyGrown();
	}

	bool CheckAvailableEnergy()
	{
		if (IsMagicBush)
			return true;

		// Magic bushes skip this; others wither once the mean drain tile energy falls below
		// minEnergyToLive.
		float averageEnergy = drainTiles.Sum(t => t.Energy) / drainTiles.Count;
		return averageEnergy >= Values.berries.minEnergyToLive;
	}

	void DrainEnergy()
	{
		if (IsMagicBush)
			return;

		// The drain amount is the configured energyDrain minus the tech-tree water consumption
		// bonus.
		centerTile.island.water.DrainEnergy(drainTiles, Values.berries.energyDrain - TechTree.Bonuses.BerryBushWaterConsumption(),
			centerTile, NewWater.EnergyModifierID.BerryBush, true);
	}

	/// <summary>
	/// Index -1 hides every model; the berry mesh follows Food, so callers set Food before calling.
	/// </summary>
	void SwitchModel(int index)
	{
		for (int i = 0; i < models.Length; i++)
			models[i].gameObject.SetActive(false);

		if (index >= 0)
			models[index].SetActive(true);

		var hasBerries = Food == 0 ? false : true;
		berryMesh.SetActive(hasBerries);

		currentModelIndex = index;
	}

	void IncreaseScaleWhileGrowing(int modelIndex)
	{
		BerryBushValues values = Values.berries;
		int agesToFullBush = values.agesToGrowBerries;
		// Before the planting age is reached the lerp factor is negative and Lerp clamps it,
		// giving startScale; with 2 planting ages, 4 berry ages and age 4, the factor is 0.5.
		float growForAgesLeft = CurrentAge - values.agesToGrowFromPlanting;
		float scaleTime = growForAgesLeft / agesToFullBush;
		models[modelIndex].transform.localScale = Vector3.Lerp(Vector3.one * values.startScale, Vector3.one, scaleTime);
	}

	void DecreaseScaleWhileWithered()
	{
		BerryBushValues values = Values.berries;
		// The lerp starts from the current scale, so the shrink compounds: with removal after 4
		// ages, the first withered age leaves 75% of the scale.
		float percentWithered = (float)agesAsWithered / (float)values.agesWitheredBeforeRemoved;
		Vector3 scale = models[currentModelIndex].transform.localScale;
		models[currentModelIndex].transform.localScale = Vector3.Lerp(scale, Vector3.zero, percentWithered);
	}

	void ChangeAvoidFlagOnNeighbors(bool setToAvoid)
	{
		var filledCircle = ListPool<Tile>.Instance.Borrow();
		centerTile.island.GetCloseNeighbors(filledCircle, centerTile.x, centerTile.y);

		foreach (var tile in filledCircle)
		{
			if (setToAvoid)
				tile.SetFlag(Tile.Flag.Avoid);
			else
				tile.ClearFlag(Tile.Flag.Avoid);
		}

		ListPool<Tile>.Instance.Release(filledCircle);
	}

	/// <summary>
	/// Sets the threat to the follower scare duration in ages; UpdateThreat lowers it by one per
	/// update down to 0.
	/// </summary>
	public void SetAsThreat()
	{
		threat = Values.follower.scaredForAges;
	}

	public void UpdateThreat()
	{
		threat = Mathf.Max(threat - 1, 0);
	}
}
