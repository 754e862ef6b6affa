/*
 * Extends Need with the city-driven rate that FollowerNeeds divides by 60 each time unit, plus
 * display-name, localization-key and validity helpers. The rate is the fixed met-need value when
 * the city satisfies the need, or otherwise a trait-based value scaled by population.
 */
using System.Linq;
using Smooth.Algebraics;
using UnityEngine;
using UI;

public static class NeedExtensions
{
	public static float ModificationPerMinute (this Need source, City city)
	{
		// Food counts as met only if stored food is above its satisfied level and no follower has
		// food at or below zero.
		if (
			source == Need.Sustenance &&
			city.cProps.storage.IsResourceAboveSatisfied(Resource.Food) &&
			city.followers.Where(f => f.food <= 0).Count() == 0)
			return Values.follower.metNeedModification;

		if (
			source == Need.Offspring &&
			city.followers.Select(f => f.children.Count).Sum() >= Values.follower.childCountToMeetOffspringNeed)
			return Values.follower.metNeedModification;

		// Surplus counts as met if any one of the four resources is abundant, or if all four are
		// above their satisfied level.
		if (
			source == Need.Surplus &&
			(
				(city.cProps.storage.IsResourceAboveAbundant (Resource.Metal) ||
				city.cProps.storage.IsResourceAboveAbundant (Resource.Gems) ||
				city.cProps.storage.IsResourceAboveAbundant (Resource.Gold) ||
				city.cProps.storage.IsResourceAboveAbundant (Resource.Obsidian)) ||

				( city.cProps.storage.IsResourceAboveSatisfied (Resource.Metal) &&
					city.cProps.storage.IsResourceAboveSatisfied (Resource.Gems) &&
					city.cProps.storage.IsResourceAboveSatisfied (Resource.Gold) &&
					city.cProps.storage.IsResourceAboveSatisfied (Resource.Obsidian))
			))
			return Values.follower.metNeedModification;


		// Otherwise the rate comes from the city trait for this need, or from Neutral if that
		// trait is missing or unrevealed. It is then multiplied by follower count, so 3 followers
		// triple the per-follower rate.
		var trait = city.cProps.cityTraits.GetTraitByNeed (source);
		var modPerMinute =
			(trait != null && trait.revealed) ?
			trait.alignment.NeedModificationPerMinute() :
			TraitAlignment.Neutral.NeedModificationPerMinute();
		
		return modPerMinute * city.followers.Count;
	}

	public static string Name (this Need source) =>
		 source == Need.Surplus ? "Abundance" :
		 source == Need.Esteem ? "Esteem" :
		 source == Need.Fellowship ? "Social" :
		 source == Need.Offspring ? "Offspring" :
		 source == Need.Safety ? "Safety" :
		 source == Need.Sustenance ? "Food" :
		 "Need";

	/// <summary>
	/// Unlike Name, a need without a mapping throws here instead of returning a fallback string.
	/// </summary>
	public static string LocalizationKey(this Need need) =>
		need == Need.Surplus ? "ABUNDANCE" :
		need == Need.Esteem ? "ESTEEM" :
		need == Need.Fellowship ? "FELLOWSHIP" :
		need == Need.Offspring ? "OFFSPRING" :
		need == Need.Safety ? "SAFETY" :
		need == Need.Sustenance ? "SUSTENANCE" :
		Error.ThrowNotImplementedException<string>();
	
	public static bool IsValid (this Need source) => source != Need.Count && source != Need.Unassigned;
}
