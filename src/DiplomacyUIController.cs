/*
 * Keeps a tablet of per-city diplomacy panels in step with the map. ToggleWindow records the
 * state, shows or hides the object and rebuilds when opening. While enabled, the controller
 * listens for city creation, razing, unrazing and war start or end, and each of those events
 * triggers a full rebuild. BuildUI clears every child under the tablet surface and spawns one
 * group per unrazed city.
 */
using UnityEngine;

public class DiplomacyUIController : MonoBehaviour
{
	[SerializeField] GameObject cityGroupPrefab = null;
	[SerializeField] Transform tabletSurface = null;
	[SerializeField, Space(10)] RightWindows rightWindows = null;
	[SerializeField] EscapeMenuItem escapeMenu = null;

	//----------------------------------------------------------------------

	public bool isOn { get; private set; }

	//----------------------------------------------------------------------

	void OnEnable()
	{
		// These subscriptions exist only while the object is enabled, so a hidden window never
		// rebuilds; OnDisable removes the same five handlers.
		Map.current.OnCityCreated += OnCitiesChanged;
		Map.current.OnCityRaized += OnCitiesChanged;
		Map.current.OnCityUnraized += OnCitiesChanged;
		War.OnWarStarted += OnDispositionChanged;
		War.OnWarEnded += OnDispositionChanged;

		// disable red border tutorial texts
		TutorialFlags.Set(TutorialFlags.Flag.DiplomacyLinesShown);

		rightWindows.OnRightWindowOpened();
	}

	void OnDisable()
	{
		// Map.current can already be null during teardown, so only the map handlers are guarded;
		// the War events are static and are always removed.
		if (Map.current != null)
		{
			Map.current.OnCityCreated -= OnCitiesChanged;
			Map.current.OnCityRaized -= OnCitiesChanged;
			Map.current.OnCityUnraized -= OnCitiesChanged;
		}
		War.OnWarStarted -= OnDispositionChanged;
		War.OnWarEnded -= OnDispositionChanged;

		// enable red border tutorial texts
		TutorialFlags.Clear(TutorialFlags.Flag.DiplomacyLinesShown);
	}

	//----------------------------------------------------------------------

	public void ToggleWindow(bool isOn)
	{
		this.isOn = isOn;
		gameObject.SetActive(isOn);
		escapeMenu.SetState(isOn);

		if (isOn)
		{
			BuildUI();
		}
	}

	/// <summary>
	/// Creates city group UI.
	/// </summary>
	void BuildUI()
	{
		// remove all children first
		for (int t = 0; t < tabletSurface.transform.childCount; t++)
		{
			// Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
			// inside this loop and every index stays valid. For the rest of the frame, the new
			// groups sit beside the old ones.
			Destroy(tabletSurface.transform.GetChild(t).gameObject);
		}

		// make a panel for each city
		foreach (City thisCity in Map.current.cities)
		{
			// dont add razed cities
			if (thisCity.isRazed)
				continue;

			// Spawn
			var newCityGroup = PrefabHelper.Spawn<DiplomacyCityGroupUI>(cityGroupPrefab, tabletSurface);
			newCityGroup.Initialize(thisCity);
		}
	}

	//----------------------------------------------------------------------

	void OnDispositionChanged(War.Instance instance)
	{
		BuildUI();
	}

	/// <summary>
	/// Creation, razing and unrazing all cause the same full rebuild, so the city argument is not
	/// used.
	/// </summary>
	void OnCitiesChanged(City city)
	{
		BuildUI();
	}
}
