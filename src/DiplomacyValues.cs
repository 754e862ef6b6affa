/*
 * A ScriptableObject asset of diplomacy tuning numbers, such as feeling bounds, alliance and war
 * inclination rates and thresholds, concern growth, one-shot opinion modifiers and trait-alignment
 * modifiers. CityRelations reads it through Values.diplomacy when it updates opinions each age.
 * Its two predicates decide when an alliance may form or must end.
 */
using UnityEngine;

// This holds the important values that determine how AI acts regarding wars and alliances
[CreateAssetMenu(fileName = "DiplomacyValues", menuName = "Values/Diplomacy Values", order = 12)]
public class DiplomacyValues : ScriptableObject {
	[Header("Feeling Bounds")]
	public int indifferenceMinValue;
	public int indifferenceMaxValue;
	public int loveMinValue;
	public int hateMaxValue;

	[Range(0f,100f)]
	[Tooltip ("How much concern is added when a alliance commandment is activated.")]
	public float concernIncreaseWhenAllianceCommandment;
	[Range(0f,100f)]
	[Tooltip ("How much concern is added when a war commandment is activated.")]
	public float concernIncreaseWhenWarCommandment;
	
	[Header ("Alliances")]
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float allianceChangeWhenLove;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float allianceChangeWhenLike;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float allianceChangeWhenIndifferent;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float allianceChangeWhenDislike;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float allianceChangeWhenHate;
	
	[Space]
	[Tooltip ("Alliance inclination increase when a diplomat has been sent.")]
	public float successfulDiplomatAllianceInclinationIncrease;
	/// <summary>
	/// IsAlliancePossible requires inclination strictly above this value, and UpdateAlliances shows
	/// the GearingForAlliance thought while inclination is below it.
	/// </summary>
	[Tooltip ("The minimum alliance inclination needed to form an alliance")]
	[Range(0f,100f)]
	public float minimunAllianceInclinationNeeded;
	
	
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float warChangeWhenIndifferent;

	/// <summary>
	/// UpdateWar starts a war when inclination is at or above this value.
	/// </summary>
	[Space]
	[Tooltip ("Minimum war inclination needed for war")]
	[Range(0f,100f)]
	public float minWarInclinationNeeded;
	
	[Header ("Positive Opinion Modifiers (Over Time)")]
	[Tooltip ("How much will opinion increase when both cities like a commandment, (or both dislike it).")]
	public float sharingCommandmentViews;

	[Header ("Positive Opinion Modifiers (One Shots")]
	[Tooltip ("How much will the opinion increase when a Alliance Commandment is activated.")]
	public int   opinionForCreateAllianceCommandment;
	[Tooltip ("How much will the opinion increase when a NotAlliance Commandment is activated.")]
	public float opinionForDestroyAllianceCommandment;
	[Tooltip ("How much will the opinion increase when a War Commandment is activated.")]
	public float opinionForCreateWarCommandment;
	/// <summary>
	/// Used by ChangeOpinionOfCity for StopWarCommandment.
	/// </summary>
	[Tooltip ("How much will the opinion increase when a NotWar Commandment is activated.")]
	public float opinionForDestroyWarCommandment;
	
	[Header ("Negative Opinion Modifiers (Over Time)")]
	[Tooltip ("How much will opinion decrease when not liking the same commandments")]
	public float baseDislikeForDisagreeingOnCommandments;
	/// <summary>
	/// Used by ChangeOpinionOfCity for WageWarCommandment.
	/// </summary>
	[Tooltip ("How much angrier they get at disliked cities if a produce war commandment exists")]
	public int   opinionForWarCommandment;

	[Header ("Negative Opinion Modifiers (One Shots)")]
	[Tooltip ("How angry if partner breaks off an alliance?")]
	public int opinionForBrokenAlliance;
	[Tooltip ("How angry if they attacks an ally")]
	public int opinionForAttackingAnAlly;

	/// <summary>
	/// Used by ChangeOpinionOfCity for WagedWarOnUs.
	/// </summary>
	[Tooltip ("How angry if someone attacks our city.")]
	public int warVictimOpinionModifier;

	

	[Header ("Doctrine Dispostion Effects")]
	[HideInInspector]
	public float hateDoctrine;
	[HideInInspector] 
	public float dislikeDoctrine;
	[HideInInspector]
	public float likeDoctrine;
	[HideInInspector]
	public float loveDoctrine;

	[Header ("Border Transgressions")]
	[SerializeField]
	[Tooltip ("How the doctrines react to border transgressions.")]
	float borderTransgressionEffect;

	public float GetBorderTransgression
	{
		get
		{
			return borderTransgressionEffect;
		}
		
	}	

	[Header ("Concern")]
	[Tooltip ("Increases concern of other cities passively every age update.")]
	public float concernIncreasePerAge = 0.12f;
	[Tooltip ("Concern increase every age update that someone is inside the borders")]
	public float concernIncreaseBorderTransgression = 0.2f;
	[Tooltip ("How high must concern be before cities can start to trade.")]
	[Range(0,100)]
	public float minimumConcernToTrade = 20f;
	[Tooltip ("How high must concern be before cities can start war or create alliances?")]
	[Range(0,100)]
	public float minimumConcernToAllianceOrWar = 80f;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100. The value is negated when NotAlliance.")]
	public float allianceChangeWhenCommandment = 10f;
	[Tooltip ("Bonus inclination per expertise level in Diplomacy.")]
	public float diplomacyExpertiseBonusInclination = 0.1f;

	[Header ("War")]
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float warChangeWhenLove = -5f;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float warChangeWhenLike = -2.5f;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float warChangeWhenDislike = 1.5f;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100.")]
	public float warChangeWhenHate = 3f;
	[Tooltip ("Inclination changes each Age Update. Ranges from 0 - 100. The value is negated when NotWar.")]
	public float warChangeWhenCommandment = 10f;
	/// <summary>
	/// A one-shot change applied through ChangeOpinionOfCity with WarAmbition.
	/// </summary>
	[Tooltip ("Diplomacy opinion change by ambition. Awarded for each level of war expertise each age.")]
	public float warAmbition = -0.5f;


	[Header("Traits")]
	public float traitAlignmentOpinionModifierNoDifference = 20f;
	public float traitAlignmentOpinionModifierSmallDifference = 0.0f;
	public float traitAlignmentOpinionModifierBigDifference = -20f;

	/// <summary>
	/// All three tests are strict, so an inclination exactly equal to the minimum, or a concern of
	/// exactly 80 at the default, does not allow an alliance.
	/// </summary>
	public bool IsAlliancePossible(CityOpinion opinion) {
		return !opinion.areAllied && opinion.allianceInclination > minimunAllianceInclinationNeeded && opinion.Concern > minimumConcernToAllianceOrWar;
	}
	/// <summary>
	/// Only Indifference, Dislike and Hate end an alliance; Like and Love keep it.
	/// </summary>
	public bool IsAllianceBreakable(CityOpinion opinion) {
		var feeling = opinion.GetCurrentFeeling();
		return opinion.areAllied && (feeling == CityFeelings.Indifference || feeling == CityFeelings.Dislike || feeling == CityFeelings.Hate);
	}
}
