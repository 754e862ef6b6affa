/*
 * Supplies the UI data for tech bonuses: an inspector-filled table from bonus ID to sprite, and
 * static helpers that sort a tech or a bonus ID into a TechUI.TechType. TechUI uses these helpers
 * to choose between word, minor-insight and major-insight display, and the overlay picks its
 * animation from that type.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "TechTreeUIValues", menuName = "Assets/Values/Tech Tree UI Values", order = 32)]
public class TechTreeUIValues : ScriptableObject
{
	[System.Serializable] public struct TechBonusSpritePair
	{
		public TechTree.TechBonusID techBonus;
		public Sprite sprite;
	}

	/// <summary>
	/// Filled in the inspector. Lookups scan the array linearly.
	/// </summary>
	public TechBonusSpritePair[] bonusSprites;

	public Sprite GetSprite(TechTree.TechBonusID techBonusID)
	{
		// First throws when no pair matches the ID. With duplicate entries, the earliest one wins.
		return bonusSprites.First(b => b.techBonus == techBonusID).sprite;
	}
	
	public static TechUI.TechType GetTechType(TechTree.Tech tech)
	{
		// An assigned word takes precedence, so the tech counts as Word whatever its bonus is.
		// Otherwise IsMinorBonus chooses between minor and major.
		return tech.word != Word.Unassigned ? TechUI.TechType.Word : tech.IsMinorBonus ? TechUI.TechType.InsightMinor : TechUI.TechType.InsightMajor;
	}
	
	public static TechUI.TechType GetTechType(TechTree.TechBonusID bonusID)
	{
		// None is grouped with the minor insights here rather than mapped to TechType.None. Only
		// IDs missing from both lists fall to TechType.None.
		switch(bonusID)
		{
			case TechTree.TechBonusID.None:
			case TechTree.TechBonusID.MetalYield:
			case TechTree.TechBonusID.BerryYield:
            case TechTree.TechBonusID.FoodCostFeedingAnimals:
			case TechTree.TechBonusID.MetalCostHunting:
			case TechTree.TechBonusID.StaminaCostWalking:
            case TechTree.TechBonusID.FertilityIncrease:
            case TechTree.TechBonusID.FaithIncrease:
            case TechTree.TechBonusID.MetalCostFoundingCities:
            case TechTree.TechBonusID.BuildSpeed:
                return TechUI.TechType.InsightMinor;

			case TechTree.TechBonusID.BerryBushWaterConsumption:
			case TechTree.TechBonusID.BirthTwins:
			case TechTree.TechBonusID.IncreaseAllMiningYield:
			case TechTree.TechBonusID.StrongerAgainstAnimals:
			case TechTree.TechBonusID.TricklingFoodHighFaith:
			case TechTree.TechBonusID.ExpertiseIncreaseFullCity:
			case TechTree.TechBonusID.FaithAffectWaterConsumption:
			case TechTree.TechBonusID.StorageSpace:
			case TechTree.TechBonusID.FarmPassiveFoodAfterRain:
			case TechTree.TechBonusID.CannibalismIncreaseFaith:
			case TechTree.TechBonusID.MonumentPushIt:
			case TechTree.TechBonusID.MonumentAggresiveExpansion:
			case TechTree.TechBonusID.MonumentFountainOfYouth:
			case TechTree.TechBonusID.MonumentGoldenAge:
			case TechTree.TechBonusID.MonumentBabyBoom:
			case TechTree.TechBonusID.MonumentBerryBushes:
			case TechTree.TechBonusID.ForgottenCommandmentRefund:
			case TechTree.TechBonusID.JungleHabitantsMining:
			case TechTree.TechBonusID.DesertHabitantsOstrichHunting:
			case TechTree.TechBonusID.HuntYieldAllSpecies:
			case TechTree.TechBonusID.ExtinctAnimalFaithBoost:
			case TechTree.TechBonusID.FishReplenish:
			case TechTree.TechBonusID.InterpretationTime:
				return TechUI.TechType.InsightMajor;
			
			default:
				return TechUI.TechType.None;
		}
	}
}
