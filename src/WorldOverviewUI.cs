/*
 * Shows a world overview window with one CityInfoUI row per non-razed city. WorldOverviewUI
 * creates the rows when it is enabled, keeps them in step with the map's city events and destroys
 * them all when it is disabled. After each change it pads the layout with empty placeholders and
 * alternates the row backgrounds. Each CityInfoUI gets its city through Create before Start, then
 * follows name and follower events and refreshes faith, warfare, monument, storage and traits on
 * every time unit. The window can only be opened once Activate has made its toggle interactive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Smooth.Slinq;

/// <summary>
/// One overview row for a single city. Create assigns the city right after instantiation, before
/// Start runs.
/// </summary>
public class CityInfoUI : GameTimeSystem, ITimeUnitUpdate {
	public Image background;
	public City City { get; private set; }
	public TargetCityButton cityButton;
	public Text cityName;
	public Image faithIcon;
	public Text followerCount;
	public Text warfareLevel;
	public Text monumentLevel;
	public Slider foodSlider;
	public Slider faithSlider;
	
	[Header("Icon Colors"), SerializeField] Color noTraitIconColor = default(Color), positiveIconColor = default(Color);
	[SerializeField] Color neutralIconColor = default(Color), negativeIconColor = default(Color);
	[SerializeField] Image[] traitBackgrounds = null;
	[SerializeField] Tooltip[] traitTooltips = null;

	[Space] public Sprite faithfulSprite;
	public Sprite faithlessSprite;
	public Sprite undecidedSprite;

	[Space] public GameObject tutorialFocusFaith;
	public GameObject tutorialFocusFoodStorage;
	public GameObject tutorialFocusTraits;
	public GameObject tutorialFocusOther;

	/// <summary>
	/// Ticks can arrive before Start. Until Start has bound the button, labels and events,
	/// TimeUnitUpdate does nothing.
	/// </summary>
	bool hasStarted;

	/// <summary>
	/// The subscriptions made here are undone in OnDestroy. One refresh runs at the end so the row
	/// is filled before the first tick.
	/// </summary>
	void Start() {
		hasStarted = true;
		cityButton.SetTargetCity(City);
		SetName(City.CityName);
		SetFollowerCount(City.followers.Count);
		City.OnCityNameChanged += SetName;
		City.OnCityFollowerListChanged += OnAnyCityFollowerListChanged;

		TimeUnitUpdate();
	}
	/// <summary>
	/// Sliders use InverseLerp, which clamps to 0..1: with a food maximum of 100 and 25 stored the
	/// slider reads 0.25, and anything above the maximum reads 1. The monument label shows the
	/// second element of the monument value, or "None" when the city has no monument.
	/// </summary>
	public void TimeUnitUpdate () {
		if(!hasStarted) {
			return;
		}
		// Faith
		FaithFeeling feeling = Values.FeelingFromCity(City);
		// Faithful and Faithless get their own sprites; any other feeling shows the undecided
		// sprite.
		faithIcon.sprite = feeling == FaithFeeling.Faithful ? faithfulSprite :
							feeling == FaithFeeling.Faithless ? faithlessSprite : undecidedSprite;
		// Warfare
		warfareLevel.text = WarfareLevelName();
		// Monument
		monumentLevel.text = City.Monument.isSome? City.Monument.value._2.ToString(): "None";
		// Food-Storage
		foodSlider.value = Mathf.InverseLerp(0, Values.storage.maxStoredFoodInCity, City.cProps.storage.GetStorageFood);
		// FaithUnit (Storage).
		faithSlider.value = Mathf.InverseLerp(0, Values.cityFaith.maximumFaithUnits, City.cProps.faith.CurrentFaithUnits);
		// City Traits
		SetTraitUI();
	}
	void OnDestroy () {
		City.OnCityNameChanged -= SetName;
		City.OnCityFollowerListChanged -= OnAnyCityFollowerListChanged;
	}
	/// <summary>
	/// The follower event fires for any city, so only changes to this row's city update the count.
	/// </summary>
	void OnAnyCityFollowerListChanged (City city, ICollection<Follower> followers) {
		if(city == City) {
			SetFollowerCount(followers.Count);
		}
	}
	void SetName (string name) {
		cityName.text = name;
	}
	void SetFollowerCount (int count) {
		followerCount.text = count.ToString();
	}
	/// <summary>
	/// Fills six fixed slots in need order: Sustenance, Offspring, Fellowship, Surplus, Esteem,
	/// Safety. Both arrays therefore need at least six entries. A need with no trait gets the
	/// no-trait color and an empty tooltip.
	/// </summary>
	void SetTraitUI () {
		CityTraits cityTraits = City.cProps.cityTraits;
		// Each slot first checks the result of GetTraitByNeed with true for null, then takes its
		// color from the trait returned with false.
		traitBackgrounds[0].color = cityTraits.GetTraitByNeed(Need.Sustenance, true) != null ? GetColorByTrait(cityTraits.GetTraitByNeed(Need.Sustenance, false)) : noTraitIconColor;
		traitBackgrounds[1].color = cityTraits.GetTraitByNeed(Need.Offspring, true) != null ? GetColorByTrait(cityTraits.GetTraitByNeed(Need.Offspring, false)) : noTraitIconColor;
		traitBackgrounds[2].color = cityTraits.GetTraitByNeed(Need.Fellowship, true) != null ? GetColorByTrait(cityTraits.GetTraitByNeed(Need.Fellowship, false)) : noTraitIconColor;
		traitBackgrounds[3].color = cityTraits.GetTraitByNeed(Need.Surplus, true) != null ? GetColorByTrait(cityTraits.GetTraitByNeed(Need.Surplus, false)) : noTraitIconColor;
		traitBackgrounds[4].color = cityTraits.GetTraitByNeed(Need.Esteem, true) != null ? GetColorByTrait(cityTraits.GetTraitByNeed(Need.Esteem, false)) : noTraitIconColor;
		traitBackgrounds[5].color = cityTraits.GetTraitByNeed(Need.Safety, true) != null ? GetColorByTrait(cityTraits.GetTraitByNeed(Need.Safety, false)) : noTraitIconColor;

		traitTooltips[0].text = cityTraits.GetTraitByNeed(Need.Sustenance, true) != null? GetTooltipByTrait(cityTraits.GetTraitByNeed(Need.Sustenance, false)) : string.Empty;
		traitTooltips[1].text = cityTraits.GetTraitByNeed(Need.Offspring, true) != null? GetTooltipByTrait(cityTraits.GetTraitByNeed(Need.Offspring, false)) : string.Empty;
		traitTooltips[2].text = cityTraits.GetTraitByNeed(Need.Fellowship, true) != null? GetTooltipByTrait(cityTraits.GetTraitByNeed(Need.Fellowship, false)) : string.Empty;
		traitTooltips[3].text = cityTraits.GetTraitByNeed(Need.Surplus, true) != null? GetTooltipByTrait(cityTraits.GetTraitByNeed(Need.Surplus, false)) : string.Empty;
		traitTooltips[4].text = cityTraits.GetTraitByNeed(Need.Esteem, true) != null? GetTooltipByTrait(cityTraits.GetTraitByNeed(Need.Esteem, false)) : string.Empty; ;
		traitTooltips[5].text = cityTraits.GetTraitByNeed(Need.Safety, true) != null? GetTooltipByTrait(cityTraits.GetTraitByNeed(Need.Safety, false)) : string.Empty; ;
	}
	/// <summary>
	/// Any alignment other than the three handled here shows yellow.
	/// </summary>
	Color GetColorByTrait (CityTrait trait) {
		return trait.alignment == TraitAlignment.Negative? negativeIconColor :
				trait.alignment == TraitAlignment.Neutral? neutralIconColor :
				trait.alignment == TraitAlignment.Positive? positiveIconColor : Color.yellow;
	}
	string GetTooltipByTrait (CityTrait trait) {
		return trait.name + "\n\n" + trait.description;
	}
	string WarfareLevelName () {
		float warfare = 0f;
		CityDiplomacy diplomacy = City.cProps.diplomacy;
		// At war the label comes from the war power; otherwise it comes from the city's war
		// strength.
		warfare = diplomacy.IsAtWar? diplomacy.AtWarPower.power: War.GetWarStrength(City);
		StorageValues v = Values.storage;
		return CityStorage.GetResourceLabelByPercentage( warfare );
	}
	public static CityInfoUI Create (CityInfoUI prefab, Transform parent, City city) {
		CityInfoUI c = Instantiate(prefab, parent);
		c.City = city;
		return c;
	}
}

/// <summary>
/// The overview window itself. It holds one CityInfoUI per non-razed city while it is enabled and
/// destroys them when it is disabled.
/// </summary>
public class WorldOverviewUI : MonoBehaviour {
	[SerializeField] FullscreenWindowManager fullscreenWindowManager = null;
	public Toggle toggle;
	public CityInfoUI cityInfoUIPrefab;
	public GameObject emptyCityInfoUIPrefab;
	public Transform cityInfoUIParent;
	public Sprite darkBackground;
	public Sprite lightBackground;
	
	// Serialized: Assigned AfterInstantiation
	[SerializeField] EscapeMenuControls escapeMenuControls = null;
	
	/// <summary>
	/// The property creates this list lazily, so it exists even before OnEnable.
	/// </summary>
	List<CityInfoUI> cityInfoUIs;
	public List<CityInfoUI> CityInfoUIs {
		get { return cityInfoUIs ?? (cityInfoUIs = new List<CityInfoUI>()); }
	}
	List<GameObject> emptyCityInfoUIs;
	public List<GameObject> EmptyCityInfoUIs { 
		get { return emptyCityInfoUIs ?? (emptyCityInfoUIs = new List<GameObject>()); }
	}

	[Header("Info Page")]
	[SerializeField] Button _infoButton = null;
	[SerializeField] string _infoPageName = null;

	bool activated;
	public bool IsOpen { get { return activated; } }

	void OnEnable () {
		// Show all City-boxes as active.
		AddMany(Map.current.cities.Where(c => !c.isRazed));
		// These subscriptions are removed in OnDisable. A created or unrazed city gets a new row,
		// and a razed or removed city loses its row.
		Map.current.OnCityCreated += Add;
		Map.current.OnCityUnraized += Add;
		Map.current.OnCityRaized += Remove;
		Map.current.OnCityRemoved += Remove;
		if(toggle != null) {
			toggle.isOn = true;
		}
		TutorialFlags.Set(TutorialFlags.Flag.WorldOverviewShown);
		// Enabling still works without activation, but it logs a warning.
		if(!activated) {
			Debug.LogWarning("WorldOverviewUI should not be enabled when not activated");
		}

		// OnDisable removes this listener with RemoveAllListeners, so repeated enables don't stack
		// it.
		_infoButton.onClick.AddListener(
			() => InformationPanel.instance.OpenPage(_infoPageName)
		);
		fullscreenWindowManager.OnWindowOpened(gameObject);
	}
	void OnDisable () {
		// Rows are destroyed on every disable and rebuilt from the map on the next enable.
		Clear();
		if(Map.current != null) {
			Map.current.OnCityCreated -= Add;
			Map.current.OnCityUnraized -= Add;
			Map.current.OnCityRaized -= Remove;
			Map.current.OnCityRemoved -= Remove;
		}
		TutorialFlags.Clear(TutorialFlags.Flag.WorldOverviewShown);
		if(toggle != null) {
			toggle.isOn = false;
		}
		_infoButton.onClick.RemoveAllListeners();
		fullscreenWindowManager.OnWindowClosed(gameObject);
	}
	void AddMany (IEnumerable<City> cities) {
		foreach(City city in cities) {
			CityInfoUI cityUI = CityInfoUI.Create(cityInfoUIPrefab, cityInfoUIParent, city);
			CityInfoUIs.Add(cityUI);
			// Picking a city in any row closes the overview.
			cityUI.cityButton.Button.onClick.AddListener(Hide);
		}
		// The layout is updated once, after all rows have been added.
		UpdateUI();
	}
	void Add (City city) {
		CityInfoUI cityUI = CityInfoUI.Create(cityInfoUIPrefab, cityInfoUIParent, city);
		CityInfoUIs.Add(cityUI);
		cityUI.cityButton.Button.onClick.AddListener(Hide);
		UpdateUI();
	}
	/// <summary>
	/// Only the first row for the city is removed. If no row matches, the list is unchanged and
	/// only the layout refreshes.
	/// </summary>
	void Remove (City city) {
		CityInfoUIs
			.AsEnumerable()
			.Find(ui => ui.City == city)
			.Do(ui => {
				CityInfoUIs.Remove(ui);
				Destroy(ui.gameObject);
			});
		UpdateUI();
	}
	
	/// <summary>
	/// Placeholders are left in place here; the next UpdateUI, run by AddMany on enable, replaces
	/// them.
	/// </summary>
	void Clear () {
		CityInfoUIs.ForEach(ui => Destroy(ui.gameObject));
		CityInfoUIs.Clear();
	}
	
	/// <summary>
	/// Pads the rows with placeholders up to a multiple of three, adding three more when there are
	/// three or fewer rows. Four rows get 2 (six slots), 3 rows get 3 (six), 2 rows get 4 (six), 7
	/// rows get 2 (nine) and 0 rows get 3. The placeholders are rebuilt on every change so they
	/// come after all city rows, since new instances become the parent's last children.
	/// </summary>
	void UpdateUI () {
		EmptyCityInfoUIs.ForEach(Destroy);
		EmptyCityInfoUIs.Clear();

		// 1) // While there isn't an even three cities in the list of cities,.
		// Down-round(3 minus the remainder of dividing the count of cities by 3) if the number isn't 3, because 3-mod-3 is never 3, so it's redundant. Also 'sometimes' add 3 to the up-round-result.
		// Down-round(3 minus the remainder of dividing the count of cities by 3) results in the smallest amount of cities to complete the line of sets.
		// (Counts.Mod3 == 0? 0: 3 - (Counts.Mod3)) + (Counts <= 3? 3).
		int count = (CityInfoUIs.Count % 3 == 0? 0: 3 - (CityInfoUIs.Count % 3)) + (CityInfoUIs.Count <= 3? 3: 0);
		// 1/2) // Display dummy items out of 'count'.
		for(int i = 0; i < count; i++) {
			EmptyCityInfoUIs.Add(Instantiate(emptyCityInfoUIPrefab, cityInfoUIParent));
		}
		// 2) // Apply color-parity equal to index.
		for(int i = 0; i < CityInfoUIs.Count; i++) {
			// Even indexes get the dark background and odd indexes the light one, so rows
			// alternate from the top. After a removal, the remaining rows are reassigned.
			CityInfoUIs[i].background.sprite = (i % 2 == 0? darkBackground: lightBackground);
		}
	}

	/// <summary>
	/// Deactivating runs OnDisable, which destroys the rows.
	/// </summary>
	void Hide() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Displays the overview UI dialog and allows the player to interact with it.
	/// </summary>
	public void Activate(bool activate = true) {
		// Until the window is activated, its toggle can't be clicked and ToggleShow does nothing.
		activated = activate;
		toggle.interactable = activate;
	}

	/// <summary>
	/// Called by the ToggleButtonUI.
	/// </summary>
	public void ToggleShow() {
		if(activated) {
			toggle.isOn = !toggle.isOn;
		}
	}
}
