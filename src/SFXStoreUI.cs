/*
 * Holds the UI audio clips as a ScriptableObject asset whose Header and Space attributes only
 * group them in the inspector. Code reads them from the shared GlobalSFXStore.StoreUI instance,
 * and the static helpers map an animal or expertise type to its selection clip from that same
 * instance.
 */
using UnityEngine;

/// <summary>
/// A storage object of all AudioClips used for UI in the game, logically grouped into advisors or other stackable objects.
/// </summary>
[CreateAssetMenu]
public class SFXStoreUI : ScriptableObject
{
	[Header("-- UI SFX --")]
	[Header("General")]
	public AudioClip clickLight;
	public AudioClip clickMedium;

	[Header("Advisor")]
	public AudioClip ancestorAvailable;

	[Header("Associations")]
	public AudioClip associationSplash;

	[Header("Book Of Learning")]
	public AudioClip bookOfLearningSpend;
	public AudioClip teachingsCollect;
	public AudioClip teachingsTaskCompleted;

	[Header("Bulletin Board (Notifications)")]
	public AudioClip notificationNegative;
	public AudioClip notificationNeutral;
	public AudioClip notificationPositive;

	/// <summary>
	/// Played by the calendar panel at full volume when it opens and when it closes.
	/// </summary>
	[Header("Calendar")]
	public AudioClip calendarOpen;
	public AudioClip calendarClose;

	[Header("City")]
	public AudioClip selectCity;
	public AudioClip pressCityOverlayButton;

	[Header("Commandment Tablet")]
	public AudioClip commandmentTabletClose;
	public AudioClip commandmentTabletOpen;
	public AudioClip commandmentSorting;

	[Header("Disco Panel")]
	public AudioClip faithLossWarning;

	[Header("Main Menu")]
	public AudioClip mainMenuButtonClick;
	public AudioClip mainMenuHover;

	[Header("Renaming")]
	public AudioClip renameSelected;
	public AudioClip renameOK;
	public AudioClip renameError;

	[Header("Select Popup")]
	public AudioClip[] selectFollower;				// Since we use these a lot we treat them
													// as an array of clips

	[Space]
	public AudioClip selectAntelope;
	public AudioClip selectHippo;
	public AudioClip selectHyena;
	public AudioClip selectLion;
	public AudioClip selectOstrich;
	/// <summary>
	/// No case in GetSelectAnimalByType returns this clip.
	/// </summary>
	public AudioClip selectFish;

	[Space]
	public AudioClip selectMetalOre;
	public AudioClip selectOtherOre;
	public AudioClip selectBerryBush;
	public AudioClip selectDistrict;
	public AudioClip selectMonument;

	[Space]
	public AudioClip selectExpertiseConstruction;
	public AudioClip selectExpertiseDiplomacy;
	public AudioClip selectExpertiseGranary;
	public AudioClip selectExpertiseMining;
	public AudioClip selectExpertiseTrading;
	public AudioClip selectExpertiseWarfare;

	[Header("Tutorial")]
	public AudioClip tutorialPageTurn;
	public AudioClip tutorialCompleted;

	[Header("Twitch")]
	public AudioClip twitchVoteYes;
	public AudioClip twitchVoteNo;
	public AudioClip twitchVoteEnded;

	[Header("Underworld")]
	public AudioClip underworldCharacterChange;
	public AudioClip underworldClose;
	public AudioClip underworldOpen;
	public AudioClip underworldSpiralScroll;
	public AudioClip underworldAdvisorClick;
	public AudioClip underworldAdvisorClearQueue;

	[Header("Word Tablet")]
	public AudioClip wordtabletChangeTab;
	public AudioClip wordtabletClose;
	public AudioClip wordtabletOpen;
	public AudioClip wordtabletPlaceSubstantive;
	public AudioClip wordtabletPlaceVerb;
	public AudioClip wordtabletProclaim;
	public AudioClip wordtabletRemoveWord;
	public AudioClip wordtabletError;

	#region Static Functions
	/// <summary>
	/// Reads from GlobalSFXStore.StoreUI rather than from any other instance, and returns null for
	/// any type without a case, so callers must allow for null. A clip left unassigned in that
	/// asset is also null.
	/// </summary>
	public static AudioClip GetSelectAnimalByType( AnimalType animalType )
	{
		SFXStoreUI ui = GlobalSFXStore.StoreUI;

		switch( animalType )
		{
			case AnimalType.Antelope:
			return ui.selectAntelope;

			case AnimalType.Hippo:
			return ui.selectHippo;

			case AnimalType.Hyena:
			return ui.selectHyena;

			case AnimalType.Lion:
			return ui.selectLion;

			case AnimalType.Ostrich:
			return ui.selectOstrich;

			default:
			return null;
		}
	}

	/// <summary>
	/// Works the same way for the six expertise types; any other value, or an unassigned clip,
	/// gives null.
	/// </summary>
	public static AudioClip GetSelectedExpertiseBuilding( ExpertiseType expertiseType )
	{
		SFXStoreUI ui = GlobalSFXStore.StoreUI;

		switch( expertiseType )
		{
			case ExpertiseType.Construction:
			return ui.selectExpertiseConstruction;

			case ExpertiseType.Diplomacy:
			return ui.selectExpertiseDiplomacy;

			case ExpertiseType.Granary:
			return ui.selectExpertiseGranary;

			case ExpertiseType.Mining:
			return ui.selectExpertiseMining;

			case ExpertiseType.Trading:
			return ui.selectExpertiseTrading;

			case ExpertiseType.Warfare:
			return ui.selectExpertiseWarfare;

			default:
			return null;
		}
	}
	#endregion
}
