/*
 * Panel summarizing non-razed cities by faith feeling: counts, summed influence, the next cycle
 * reward, and one coloured row per city under the faithful, faithless or undecided list. While
 * enabled it subscribes to city faith and follower list changes, and it unsubscribes on disable.
 * Every change restarts one coroutine that waits for the end of the frame before rebuilding, so
 * several changes in one frame yield a single rebuild. Each rebuild destroys all previous rows
 * before creating new ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.Linq;
using System.Collections;

public class FaithPopup : MonoBehaviour
{
	[SerializeField] Map map;
	[SerializeField] RightWindows rightWindows;

	[Space][SerializeField] UnityEngine.UI.Toggle toggle;
	[SerializeField] Button _infoButton;
	[SerializeField] string _infoPageName;

	[Space][SerializeField] Text faithfulFollowersCount;
	[SerializeField] Text faithlessFollowersCount;
	[SerializeField] Text undecidedFollowersCount;

	[Space][SerializeField] CityFollowerCountUI cityFollowerCountPrefab;
	[SerializeField] RectTransform faithfulCityFollowerCountsParent;
	[SerializeField] RectTransform faithlessCityFollowerCountsParent;
	[SerializeField] RectTransform undecidedCityFollowerCountsParent;

	[Space][SerializeField] Text influenceFaithfulCount;
	[SerializeField] Text influenceFaithlessCount;

	[Space][SerializeField] Text nextCycleRewardCount;

	[Space][SerializeField] Color faithfulTextColor = Color.green;
	[SerializeField] Color undecidedTextColor = Color.yellow;
	[SerializeField] Color faithlessTextColor = Color.blue;
	
	public List<CityFollowerCountUI> FollowerCountUIs { get; private set; }
	
	void Awake()
	{
		// Must exist before the first rebuild, which destroys its entries.
		FollowerCountUIs = Memory.New<List<CityFollowerCountUI>>();
	}
	
	void OnEnable()
	{
		UpdateUI();
		toggle.isOn = true;

		CityFaith.OnAnyCityFaithUnitsChanged += UpdateUI;
		City.OnCityFollowerListChanged += UpdateUI;
		TutorialFlags.Set(TutorialFlags.Flag.GlobalFaithShown);
		
		rightWindows.OnRightWindowOpened();
		
		_infoButton.onClick.AddListener(ShowInfoPage);
	}
	
	void OnDisable()
	{
		toggle.isOn = false;
		
		CityFaith.OnAnyCityFaithUnitsChanged -= UpdateUI;
		City.OnCityFollowerListChanged -= UpdateUI;
		TutorialFlags.Clear(TutorialFlags.Flag.GlobalFaithShown);
		
		_infoButton.onClick.RemoveListener(ShowInfoPage);
	}

	/// <summary>
	/// Adapters that let events with one or two arguments of any type trigger the parameterless
	/// refresh; the arguments are ignored.
	/// </summary>
	private void UpdateUI<T1, T2>(T1 a, T2 __) => UpdateUI();
	private void UpdateUI<T>(T a) => UpdateUI();
	private void UpdateUI()
	{
		// Stops every coroutine on this component, dropping any pending rebuild so only the latest
		// one runs.
		StopAllCoroutines();
		StartCoroutine(UpdateUIDelayed());
	}
	
	IEnumerator UpdateUIDelayed()
	{
		// add a frame delay so that we update after the monoscript logics
		yield return Memory.New<WaitForEndOfFrame>();
		
		// These queries are lazy and are re-evaluated, including each feeling lookup, every time
		// they are counted, summed or enumerated.
		var activeCities = map.cities.Where(city => !city.isRazed);

		var faithfulCities = activeCities.Where(city => Values.FeelingFromCity(city) == FaithFeeling.Faithful);
		var faithlessCities = activeCities.Where(city => Values.FeelingFromCity(city) == FaithFeeling.Faithless);
		var undecidedCities = activeCities.Where(city => Values.FeelingFromCity(city) == FaithFeeling.Undecided);
		
		influenceFaithfulCount.text = InfluenceTextFormat(faithfulCities.Select(Values.InfluenceFromCity).Sum());
		influenceFaithlessCount.text = InfluenceTextFormat(faithlessCities.Select(Values.InfluenceFromCity).Sum());
		
		nextCycleRewardCount.text = Values.TotalInfluenceReward(map).ToString();
		
		faithfulFollowersCount.text = faithfulCities.Count().ToString();
		faithlessFollowersCount.text = faithlessCities.Count().ToString();
		undecidedFollowersCount.text = undecidedCities.Count().ToString();

		FollowerCountUIs.ForEach(gui => Destroy(gui.gameObject));
		FollowerCountUIs.Clear();
		
		// ToList forces the rows to be instantiated now and only once; left lazy, each enumeration
		// would instantiate them again.
		FollowerCountUIs =
			Enumerable.Empty<CityFollowerCountUI>()
				.Concat(faithfulCities.Select(city =>   InstantiateFollowerCountUI(cityFollowerCountPrefab, faithfulCityFollowerCountsParent, city, faithfulTextColor)))
				.Concat(faithlessCities.Select(city =>  InstantiateFollowerCountUI(cityFollowerCountPrefab, faithlessCityFollowerCountsParent, city, faithlessTextColor)))
				.Concat(undecidedCities.Select(city =>  InstantiateFollowerCountUI(cityFollowerCountPrefab, undecidedCityFollowerCountsParent, city, undecidedTextColor)))
				.ToList()
				;
	}
	
	private static CityFollowerCountUI InstantiateFollowerCountUI(CityFollowerCountUI prefab, RectTransform parent, City city, Color textColor)
	{
		var countUI = Instantiate(prefab, parent);
		countUI.City = city;

		// Tints every active Text in the row with the group colour.
		foreach(var text in countUI.GetComponentsInChildren<Text>())
		{
			text.color = textColor;
		}
		
		return countUI;
	}
	
	/// <summary>
	/// Non-negative values get a plus sign: 5 gives +5, 0 gives +0, and -3 gives -3.
	/// </summary>
	private static string InfluenceTextFormat(int influence) => (influence >= 0 ? "+" : string.Empty) + influence;
	private static string CountTextFormat(int count) => "+" + count;

	public void ToggleShow() => toggle.isOn = !toggle.isOn;
	
	private void ShowInfoPage()
	{
		InformationPanel.instance.OpenPage(_infoPageName);
	}
}
