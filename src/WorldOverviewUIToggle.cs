using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the worldoverview toggle button, has to wait for the game
/// to load cities before it can set the button to be intractable.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class WorldOverviewUIToggle : GameTimeSystem, ITimeUpdate {
	[SerializeField] WorldOverviewUI worldOverviewUI = null;
	Toggle toggle;

	void Awake () {
		toggle = GetComponent<Toggle>();
		toggle.interactable = false;
	}

	/// <summary>
	/// Polls until at least two cities exist, then activates the overview once and removes this
	/// component so the polling stops.
	/// </summary>
	void ITimeUpdate.TimeUpdate() {
		if(Map.current.cities.Count >= 2) {
			worldOverviewUI.Activate();
			Destroy(this);
		}
	}
}
