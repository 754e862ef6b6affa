// OLD SFX AND NEW SFX
using UnityEngine;

/// <summary>
/// Holds sound-effect clip references as one ScriptableObject asset. CreateAssetMenu lists the type
/// in the Assets Create menu, so an instance is made and filled in the inspector. The type has no
/// methods; other code reads the fields directly. Header attributes shape only the inspector
/// layout: moving fields between headers keeps their assigned clips, while renaming a field drops
/// its serialized value.
/// </summary>
[CreateAssetMenu]
public class SFXStore : ScriptableObject
{
	// UI
	[Header("OLD SFX")]
	public AudioClip error;
	public AudioClip disable;
	public AudioClip event_discovery;
	/// <summary>
	/// No field follows this header directly, so Unity draws it together with the Ambience header
	/// above environmentHarbour.
	/// </summary>
	[Header("--NEW SFX!--")]
	
	// Environment
	[Header("Ambience")]
	public AudioClip environmentHarbour;
	public AudioClip cityAmbience;
	public AudioClip environmentCityRaided;
	public AudioClip festivalAmbience;
	public AudioClip warDrums;

	// UI - EVENTS
	[Header("Events")]
	public AudioClip eventAllianceStarted;
	/// <summary>
	/// A single-clip field left unassigned in the asset reads as null at runtime.
	/// </summary>
	public AudioClip eventAllianceEnded;
	public AudioClip eventFestival;
	public AudioClip eventFortune;
	public AudioClip eventMisfortune;
	public AudioClip eventNewSettlement;
	public AudioClip eventWarStarted;
	public AudioClip eventWarEnded;
	public AudioClip eventGameOver;
	public AudioClip eventBirth;
	public AudioClip eventTradeInitiated;
 
	// Human Generic
	[Header("Human")]
	public AudioClip[] humanAllWalk;
	public AudioClip humanThought;
	/// <summary>
	/// Array fields hold several clips for one sound, and this asset makes no choice among them.
	/// Unity serializes an unassigned array as empty rather than null, so a length of zero is
	/// possible.
	/// </summary>
	public AudioClip[] advisorWalkSplash;

	// Boats
	[Header("Boats")]
	public AudioClip boatEmbark;
	public AudioClip boatBreaking;
	public AudioClip boatSailFlap;

	// Buildings
	[Header("Buildings")]
	public AudioClip buildingHutBuild;
	public AudioClip buildingHutCollapse;
	public AudioClip cityDegrade;
	public AudioClip cityTraitReveal;
	public AudioClip mineBurning;

	
	// Expertise Buildings
	[Header("Expertise Buildings")]
	public AudioClip diplomacyBuilt;
	public AudioClip constructionBuilt;
	public AudioClip granaryBuilt;
	public AudioClip miningBuilt;
	public AudioClip tradingBuilt;
	public AudioClip warfareBuilt;
	public AudioClip expertiseGained;

	// Monuments
	[Header("Monuments")]
	public AudioClip monumentDegrade;
	public AudioClip monumentBuiltRising;
	public AudioClip monumentCompletedTier1;
	public AudioClip monumentCompletedTier2;
	public AudioClip monumentCompletedTier3;

	// Humans - Builder
	[Header("Builder")]
	public AudioClip humanBuilderBuild;

	// Humans - Cannibal
	[Header("Cannibal")]
	public AudioClip humanCannibalDieBodyFall;
	public AudioClip humanCannibalDieKneeFall;
	public AudioClip humanCannibalDiePainRoar;
	public AudioClip humanCannibalEat;

	// Humans - Explorer
	[Header("Explorer")]
	public AudioClip humanExplorerDieKneeFall;
	public AudioClip humanExplorerDieSigh;

	// Humans - Farmer
	[Header("Farmer")]
	public AudioClip humanFarmerBuild;
	public AudioClip humanFarmerDieBodyFall;
	public AudioClip humanFarmerDiePainSigh;
	public AudioClip humanFarmerFarmHoeDrag;
	public AudioClip humanFarmerFarmHoeHit;
	public AudioClip humanFarmerBerryPicking;

	// Humans - Hunter
	[Header("Hunter")]
	public AudioClip humanHunterHuntSuccess;
	
	//Humans - Lovemaker
	[Header("Lovemaker")]
	public AudioClip[] humanLovemakerRite;
	
	// Humans - Miner
	[Header("Miner")]
	public AudioClip humanMinerBuild;
	public AudioClip humanMinerDieBodyFall;
	public AudioClip humanMinerDieSigh;
	public AudioClip humanMinerMine;

	//Humans - Priest
	[Header("Priest")]
	public AudioClip humanPriestPraise;

	// Humans - Settler
	[Header("Settler")]
	public AudioClip humanSettlerBuild;
	public AudioClip humanSettlerDieBodyFall;
	public AudioClip humanSettlerDieKneeFall;
	public AudioClip humanSettlerDieSigh;

	// Humans - Socialiser
	[Header("Socaliser")]
	public AudioClip humanSocialiserTalking;

	// Humans - Terraformer
	[Header("Terraformer")]
	public AudioClip humanTerraformerDigHoeDrag;
	public AudioClip humanTerraformerDigHoeHit;
	public AudioClip[] humanTerraformerPlant;
	public AudioClip humanTerraformerWater;
	public AudioClip[] humanTerraformerWoodcut;

	// Humans - Trader
	[Header("Trader")]
	public AudioClip humanTraderBag;

	// Humans - Warrior
	[Header("Warrior")]
	public AudioClip humanWarriorCheer;
	public AudioClip humanWarriorDefend;
	public AudioClip humanWarriorDieBodyFall;
	public AudioClip humanWarriorDieKneeFall;
	public AudioClip humanWarriorDiePainSigh;
	public AudioClip humanWarriorFightImpact;
	public AudioClip humanWarriorFightSwordCling;
	public AudioClip humanWarriorFightSwordSwoosh;
	public AudioClip humanWarriorFightYell;
	public AudioClip[] humanWarriorRun;
	public AudioClip humanWarriorShieldBashImpact;
	public AudioClip humanWarriorShieldBashRoar;
	public AudioClip humanWarriorShout;
	public AudioClip[] humanWarriorSiegeClang;
	public AudioClip humanWarriorSiegeHiaa;
	public AudioClip humanWarriorSiegeHuaa;
	public AudioClip humanWarriorStompRoar;
	public AudioClip humanWarriorStompStomp;
	public AudioClip humanWarriorThreatenGrowl;
	public AudioClip humanWarriorThreatenSwordSwoosh;
	public AudioClip humanWarriorThreatenYell;
	public AudioClip humanWarriorVictoryRoarRuaaa;
	public AudioClip humanWarriorVictoryRoarWhah;
	public AudioClip[] humanWarriorWalk;

	// Animal Generic
	[Header("|-- Animal --|")]
	[Header("Antelope")]
	public AudioClip animalAntelopeDieFall;
	/// <summary>
	/// The Animal and Antelope headers both attach to animalAntelopeDieFall, so they appear
	/// stacked.
	/// </summary>
	public AudioClip animalAntelopeDieScream;
	public AudioClip animalAntelopeEat;
	public AudioClip[] animalAntelopeIdle;
	public AudioClip animalAntelopeMate;
	public AudioClip[] animalAntelopeWalk;

	// Giraffe
	[Header("Giraffe")]

	// Hippo
	[Header("Hippo")]
	public AudioClip animalHippoDie;
	/// <summary>
	/// The Giraffe and Hippo headers both attach to animalHippoDie, so the inspector shows them
	/// stacked with no giraffe fields between.
	/// </summary>
	public AudioClip animalHippoEat;
	public AudioClip animalHippoFight;
	public AudioClip animalHippoMate;
	public AudioClip animalHippoMatingClimax;
	public AudioClip[] animalHippoWalk;

	// Hyena
	[Header("Hyena")]
	public AudioClip animalHyenaDie;
	public AudioClip[] animalHyenaEat;
	public AudioClip animalHyenaFight;
	public AudioClip[] animalHyenaIdle;
	public AudioClip animalHyenaMate;
	public AudioClip[] animalHyenaWalk;

	// Leopard
	[Header("Leopard")]

	// Lion
	[Header("Lion")]
	public AudioClip animalLionDie;
	/// <summary>
	/// Likewise, the Leopard header stacks with the Lion header on animalLionDie.
	/// </summary>
	public AudioClip animalLionEat;
	public AudioClip animalLionFight;
	public AudioClip[] animalLionIdle;
	public AudioClip animalLionMate;
	public AudioClip[] animalLionWalk;

	// Ostrich
	[Header("Ostrich")]
	public AudioClip animalOstrichDieBodyFall;
	public AudioClip animalOstrichDieSigh;
	public AudioClip[] animalOstrichEat;
	public AudioClip animalOstrichFight;
	public AudioClip[] animalOstrichIdle;
	public AudioClip animalOstrichMate;
	public AudioClip[] animalOstrichWalk;

	// Seagulls
	[Header("Seagulls")]
	public AudioClip animalSeagulls;

	// Watusi
	[Header("Watusi")]
	public AudioClip animalWatusiMoo;
	public AudioClip animalWatusiBell;
	public AudioClip[] animalWatusiWalk;

	// Whale
	[Header("Whale")]
	public AudioClip animalWhaleSplash;
}
