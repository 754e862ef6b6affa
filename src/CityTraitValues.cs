/*
 * Holds the designer-tuned data for city traits as a ScriptableObject asset: the template trait
 * list, an icon per need, the trait count ranges, reveal timing and the thresholds used to judge
 * commandments. Trait generation draws from the template list through GetNewRandomTrait, which
 * filters by need and alignment and hands back the chosen entry's GetCopy result instead of the
 * list entry itself. TraitBonus describes one typed effect whose value sits in whichever of its
 * three fields that type reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Pools;
using SmartLocalization;

[CreateAssetMenu(fileName = "CityTraitValues", menuName = "Values/City Trait Values", order = 10)]
public class CityTraitValues : ScriptableObject {

	/// <summary>
	/// Linear count over the template list; the result is zero when nothing matches the need and
	/// alignment pair.
	/// </summary>
	public int TraitCount(Need need, TraitAlignment alignment) {
		int i = 0;
		foreach(CityTrait t in traits) {
			if (t.affectedNeed == need && t.alignment == alignment) i++;
		}
		return i;
	}

	public CityTrait GetNewRandomTrait(Need need, TraitAlignment alignment) {
		// The candidate list is pooled, so it is released on both the empty path and the success
		// path before returning.
		List<CityTrait> list = ListPool<CityTrait>.Instance.Borrow();
		foreach (CityTrait t in traits) {
			if (t.affectedNeed == need && t.alignment == alignment) list.Add(t);
		}

		// An empty match gives null after a warning, so the caller receives no trait for that
		// pair.
		if(list.Count == 0) {
			Debug.LogWarningFormat("Could not find any traits for need {0}, alignment {1}", need, alignment);	
			ListPool<CityTrait>.Instance.Release(list);
			return null;
		}

		CityTrait trait = list.RandomElement().Value.GetCopy();
		ListPool<CityTrait>.Instance.Release(list);
		return trait;
	}

	/// <summary>
	/// Sustenance maps to foodSprite and Surplus to abundanceSprite; any need without a case gives
	/// null.
	/// </summary>
	public Sprite GetSpriteByNeed(Need need) {
		switch (need) {
			case Need.Sustenance:
				return foodSprite;
			case Need.Offspring:
				return offspringSprite;
			case Need.Fellowship:
				return fellowshipSprite;
			case Need.Surplus:
				return abundanceSprite;
			case Need.Esteem:
				return esteemSprite;
			case Need.Safety:
				return safetySprite;	
			default:
				return null;
		}
	}

	public enum InheritanceType {
		None,
		Any,
		OnlyPositive
	}

	[Header("Inheritance")]
	[Tooltip("Choose which traits are inherited (only revealed traits).\n* None: No traits are inherited\n* Any: A random trait is inherited (any alignment)\n* Only Positive: A random positive trait is inherited")]
	public InheritanceType inheritanceType = InheritanceType.None;

	/// <summary>
	/// Compared against the halved mean distance from CityTraits.JudgeCommandmentFoundation. The
	/// like test runs first, so with both thresholds at their default 0 any positive distance
	/// counts as disliked.
	/// </summary>
	[Header("Commandment Judgement")]
	[Tooltip("At what distance is a commandment considered liked?")]
	[Range(0, 1)]
	public float distanceLikeThreshold = 0f;
	[Tooltip("At what distance is a commandment considered disliked?")]
	[Range(0, 1)]
	public float distanceDislikeThreshold = 0f;

	[Header("Needs sprites")]
	public Sprite foodSprite;
	public Sprite offspringSprite;
	public Sprite fellowshipSprite;
	public Sprite abundanceSprite;
	public Sprite esteemSprite;
	public Sprite safetySprite;

	/// <summary>
	/// RandomValue picks a target inside the range. Traits of that alignment already present, such
	/// as inherited ones, count toward it, and additions stop once all six need slots are full.
	/// </summary>
	[Header("Trait counts")]
	[Tooltip("How many positive traits does each city have? Positive traits are generated first, then negative, then neutral. Until there are no trait slots left. Total is 6 (one for each need).")]
	public MinMaxInt positiveTraitCount = new MinMaxInt(2, 3);
	[Tooltip("How many negative traits does each city have? Positive traits are generated first, then negative, then neutral. Until there are no trait slots left. Total is 6 (one for each need).")]
	public MinMaxInt negativeTraitCount = new MinMaxInt(2, 3);
	[Tooltip("How many traits are revealed in the first city?")]
	public int firstCityRevealedCount = 2;
	[Tooltip("What are the number of traits that are inherited from the earlier city?")]
	public int inheritanceCount = 1;

	[Header("Other")]
	[Tooltip("What is the priotiry range of actions considered by traits? (randomized)")]
	public MinMaxFloat actionPriority = new MinMaxFloat(0.15f, 0.35f);

	/// <summary>
	/// Redrawn after every reveal, so each gap can differ; with the default range a city waits
	/// between 30 and 60 time units.
	/// </summary>
	[Tooltip("How many time units need to pass between the revalation of traits in a new city? (randomized between each reveal)")]
	public MinMaxInt timeUnitsBetweenReveals = new MinMaxInt(30, 60);
	
	[Header("Traits list")]
	[Tooltip("* Name: Name of trait\n* Description: Effect description\n* Affected Need: The concerned need\n* Alignment: How is the need affected? Positive = does it alot and likes such commandments.")]
	public List<CityTrait> traits = new List<CityTrait>();

}

/// <summary>
/// Only the fields that the bonus type reads matter. CanFindFortunes, UnlikelyToPraise,
/// WillHuntDangerousAnimals and Twinsters read both floatValue and boolValue, and CanFindFortunes
/// also reads intValue.
/// </summary>
[Serializable]
public class TraitBonus {
	public TraitBonusType type;

	[Tooltip("Float value is used for:\n* BabyMakingEfficiency")]
	public float floatValue;
	[Tooltip("Int value is used for:\n* ChildMoveoutAge\n* FollowerMaxAge")]
	public int intValue;
	[Tooltip("Bool value is used for:\n* BlockOwnwillSocialize")]
	public bool boolValue;

	/// <summary>
	/// Builds a new instance field by field; every field is a value type, so changing the copy
	/// leaves the source as it was.
	/// </summary>
	public TraitBonus GetCopy() {
		return new TraitBonus() {
			type = type,
			floatValue = floatValue,
			intValue = intValue,
			boolValue = boolValue
		};
	}
}
