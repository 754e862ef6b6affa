/*
 * Attaches pooled screen-space progress displays to followers and keeps each one over its
 * follower's home tile. Start fills one queue per indicator type with preloaded prefab instances.
 * EnableFollower takes a display from that queue, spawning another when the queue is empty.
 * DisableFollower and ClearFollowers park displays off-screen and queue them again, and LateUpdate
 * moves, scales and fills every active one each frame. allProgressDisplays maps each spawned
 * RectTransform to its IProgressDisplay, so the RectTransform serves as the handle throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[AddComponentMenu("Feedback/Follower")]
public class FollowerFeedback : MonoBehaviour
{
	[Tooltip ("Uses main camera if left empty")]
	[SerializeField] new Camera camera;
	[SerializeField] Map map;
	[Tooltip ("Uses self if left empty")]
	[SerializeField] Transform imageParent;
	[SerializeField] FeedbackLayer feedbackLayer;

	[SerializeField] Vector3 offset;
	/// <summary>
	/// Divided by screen depth in LateUpdate: at 50, a tile 25 units from the camera gets scale 2,
	/// and one at 100 units gets scale 0.5.
	/// </summary>
	[SerializeField] float baseScale = 50;
	/// <summary>
	/// Count preloaded per indicator type, so the default of 2 spawns four instances in Start.
	/// </summary>
	[SerializeField] int numPreloadUIs = 2;

	public enum Resource
	{
		Undefined,
		Age,
		Metal,
		Gems,
		Gold,
		Obsidian,
		Hunger,
		Fertility
	}

	public enum IndicatorType
	{
		Undefined,
		Icons,
		Bar
	}

	/// <summary>
	/// It is a struct, so changes made to a copy taken from activeFollowers must be written back
	/// into the dictionary.
	/// </summary>
	public struct ActiveProgressDisplay
	{
		public Resource resource;
		public IndicatorType indicator;
		public RectTransform transform;
		public UnityAction deathAction;

		public ActiveProgressDisplay (Resource r, IndicatorType i,
										RectTransform t, UnityAction death)
		{
			resource = r;
			indicator = i;
			transform = t;
			deathAction = death;
		}
	}

	/// <summary>
	/// Displays are hidden by moving them here, ten screen widths left of the origin, rather than
	/// by deactivating them. The value is computed once, from the screen width when the class is
	/// initialized.
	/// </summary>
	public static readonly Vector3 INACTIVE_UI_LOCATION = Vector3.left * Screen.width * 10f;

	[Header("Icons")]
	public Sprite moodUnhappyIcon;
	public string moodUnhappyTooltipKey;

	public Sprite moodNeutralIcon;
	public string moodNeutralTooltipKey;

	public Sprite moodHappyIcon;
	public string moodHappyTooltipKey;

	[Space]
	[SerializeField] Sprite ageIcon;
	[SerializeField] string ageTooltipKeyOld;
	[SerializeField] string ageTooltipKeyAdult;
	[SerializeField] string ageTooltipKeyYoung;

	[Space]
	[SerializeField] Sprite hungerHungryIcon;
	[SerializeField] string hungerHungryTooltipKey;
	[SerializeField] Sprite hungerFullIcon;
	[SerializeField] string hungerFullTooltipKey;
	[SerializeField] Sprite hungerOverfedIcon;
	[SerializeField] string hungerOverfedTooltipKey;

	[Space]
	[SerializeField] Sprite fertilityIcon;
	[SerializeField] string fertilityTooltipKey;

	[Space]
	[SerializeField] Sprite metalIcon;
	[SerializeField] string metalTooltipKey;

	[Space]
	[SerializeField] Sprite gemsIcon;
	[SerializeField] string gemsTooltipKey;

	[Space]
	[SerializeField] Sprite goldIcon;
	[SerializeField] string goldTooltipKey;

	[Space]
	[SerializeField] Sprite obsidianIcon;
	[SerializeField] string obsidianTooltipKey;

	[Space]
	[Header("Overlay")]
	[SerializeField] Sprite overlaySprite;
	[SerializeField] GameObject barPrefab;
	[SerializeField] GameObject iconsPrefab;

	/// <summary>
	/// Every display ever spawned, pooled or in use; entries are only added, so lookups by
	/// RectTransform succeed for any display handed out.
	/// </summary>
	Dictionary<RectTransform, IProgressDisplay> allProgressDisplays
		= new Dictionary<RectTransform, IProgressDisplay> ();

	/// <summary>
	/// Idle displays per indicator type; only Bar and Icons get queues, which are created in
	/// SpawnUI.
	/// </summary>
	Dictionary<IndicatorType, Queue<RectTransform>> availableProgressDisplays
		= new Dictionary<IndicatorType, Queue<RectTransform>> (2);

	Dictionary<Follower, ActiveProgressDisplay> activeFollowers
		= new Dictionary<Follower, ActiveProgressDisplay> ();

	List<City> cities;

	/// <summary>
	/// Asking again for the resource already shown hides the display. Asking for another resource
	/// with the same indicator type keeps the display and only changes what it reports. Otherwise a
	/// display is taken from the pool. For example, with an Age bar showing, Gold switches that bar
	/// to gold and a second Gold hides it. The queues are created in Start, so this must not run
	/// earlier.
	/// </summary>
	public void EnableFollower (Follower follower, Resource resource)
	{
		IndicatorType it = GetIndicatorTypeForResource (resource);
		bool openCertificateOrScroll = false;

		if (activeFollowers.ContainsKey (follower)) {

			if (activeFollowers [follower].indicator == it) {
				if (activeFollowers [follower].resource == resource) {
					DisableFollower (follower);
					return;
				}
				openCertificateOrScroll = true;
			}
			else {
				// The indicator type differs, so the old display returns to its own queue before a
				// new one is taken.
				DisableFollower (follower);
			}
		}
		if (openCertificateOrScroll) {
			ActiveProgressDisplay apd = activeFollowers [follower];
			apd.indicator = it;
			apd.resource = resource;
			// Writes the modified copy back; without this the dictionary entry would keep the old
			// resource.
			activeFollowers [follower] = apd;
		}
		else {
			// The lambda captures this follower, so its death returns the display to the pool. The
			// same delegate instance is stored so DisableFollower can unsubscribe it.
			ActiveProgressDisplay apd = new ActiveProgressDisplay (resource, it, GetAvailableUI (it), () => {
				DisableFollower (follower);
			});
			follower.deathCallback.AddListener (apd.deathAction);
			allProgressDisplays [apd.transform].StopReset ();
			activeFollowers.Add (follower, apd);
		}
	}

	/// <summary>
	/// Does nothing for a follower without a display, so a second call is harmless. The display is
	/// requeued under the indicator type recorded when it was taken.
	/// </summary>
	public void DisableFollower (Follower follower)
	{
		if (!activeFollowers.ContainsKey (follower)) {
			return;
		}
		ActiveProgressDisplay apd = activeFollowers [follower];
		apd.transform.position = INACTIVE_UI_LOCATION;
		follower.deathCallback.RemoveListener (apd.deathAction);
		allProgressDisplays [apd.transform].StopReset ();
		availableProgressDisplays [apd.indicator].Enqueue (apd.transform);
		activeFollowers.Remove (follower);
	}

	public void ClearFollowers ()
	{
		ActiveProgressDisplay apd;
		foreach (KeyValuePair<Follower, ActiveProgressDisplay> kvp in activeFollowers) {
			apd = kvp.Value;
			apd.transform.position = INACTIVE_UI_LOCATION;
			allProgressDisplays [apd.transform].StopReset ();
			availableProgressDisplays [apd.indicator].Enqueue (apd.transform);
		}
		// Cleared after the loop, because removing entries while enumerating the dictionary would
		// throw.
		activeFollowers.Clear ();
	}

	void Awake ()
	{
		if (!camera) {
			camera = Camera.main;
		}
		if (!imageParent) {
			imageParent = transform;
		}
	}

	void Start ()
	{
		cities = map.cities;
		SpawnUI ();
	}

	void SpawnUI ()
	{
		availableProgressDisplays.Add (IndicatorType.Bar, new Queue<RectTransform> (numPreloadUIs));
		availableProgressDisplays.Add (IndicatorType.Icons, new Queue<RectTransform> (numPreloadUIs));
		for (int i = 0; i < numPreloadUIs; i++) {
			availableProgressDisplays [IndicatorType.Bar].Enqueue (SpawnProgressDisplay (IndicatorType.Bar)); 
			availableProgressDisplays [IndicatorType.Icons].Enqueue (SpawnProgressDisplay (IndicatorType.Icons)); 
		}
	}

	RectTransform SpawnProgressDisplay (IndicatorType it)
	{
		// Icons gets the icons prefab; every other type, Undefined included, gets the bar prefab.
		GameObject prefab = barPrefab;
		if (it == IndicatorType.Icons) {
			prefab = iconsPrefab;
		}
		GameObject g = Instantiate (prefab, imageParent, false);
		RectTransform rt = g.GetComponent<RectTransform> ();
		rt.position = INACTIVE_UI_LOCATION;
		IProgressDisplay pd = g.GetComponentInChildren<IProgressDisplay> ();
		allProgressDisplays.Add (rt, pd);
		return rt;
	}

	void LateUpdate ()
	{
		foreach (KeyValuePair<Follower, ActiveProgressDisplay> kvp in activeFollowers) {
			Vector3 worldPos = kvp.Key.homeTile.point;

			RectTransform rt = kvp.Value.transform;
			// An out-of-view display stays assigned to its follower and is only parked until the
			// tile is visible again; its values are refreshed only while it is visible.
			if (feedbackLayer.IsVisible (camera, worldPos)) {
				Vector3 screenPosition = camera.WorldToScreenPoint (worldPos + offset);
				// screenPosition.z is the depth in world units in front of the camera, so nearer
				// tiles get larger displays.
				float size = baseScale / screenPosition.z;
				rt.position = screenPosition;
				rt.localScale = Vector3.one * size;

				SetValues (kvp.Key, allProgressDisplays [rt], kvp.Value.resource);
			}
			else {
				rt.position = INACTIVE_UI_LOCATION;
			}
		}
	}

	/// <summary>
	/// Turns one resource reading into a fill fraction, a sprite and a localized tooltip; Undefined
	/// draws nothing.
	/// </summary>
	void SetValues (Follower follower, IProgressDisplay display, Resource resource)
	{
		FollowerValues vals = Values.follower;
		Sprite sprite = null;

		switch (resource) {
		case Resource.Age:
			// The casts avoid integer division: age 30 with maxAge 60 gives 0.5.
			float agePercent = (float)follower.age / (float)follower.maxAge;
			string ageTooltipKey = string.Empty;
			if (follower.age > follower.retirementAge) {
				ageTooltipKey = ageTooltipKeyOld;
			}
			else if (follower.age > follower.adulthoodAge) {
				ageTooltipKey = ageTooltipKeyAdult;
			}
			else {
				ageTooltipKey = ageTooltipKeyYoung;
			}
			display.Set (agePercent, ageIcon, LocalizationUtility.GetTextValue(ageTooltipKey));
			break;
		case Resource.Hunger:
			string hungerTooltipKey = string.Empty;
			// A larger hunger value means hungrier. Above starvingLevel shows the hungry icon,
			// above hungerLevel the full icon, and anything lower the overfed icon. The fill
			// itself uses stored food, not hunger.
			if (follower.hunger > follower.starvingLevel) {
				sprite = hungerHungryIcon;
				hungerTooltipKey = hungerHungryTooltipKey;
			}
			else if (follower.hunger > follower.hungerLevel) {
				sprite = hungerFullIcon;
				hungerTooltipKey = hungerFullTooltipKey;
			}
			else {
				sprite = hungerOverfedIcon;
				hungerTooltipKey = hungerOverfedTooltipKey;
			}
			float hungerPercent = follower.food / Values.storage.foodMax;
			display.Set (hungerPercent, sprite, LocalizationUtility.GetTextValue(hungerTooltipKey));
			break;
		case Resource.Fertility:
			float fertilisationPercent = follower.fertility / vals.fertilityPop;
			display.Set (fertilisationPercent, fertilityIcon, LocalizationUtility.GetTextValue(fertilityTooltipKey));
			break;
		case Resource.Metal:
			// Metal compares the city's whole stock against one maximum and is not scaled by
			// follower count.
			float metalPercent = follower.homeCity.cProps.storage.totalMetal / Values.storage.metalMax;
			display.Set (metalPercent, metalIcon, LocalizationUtility.GetTextValue(metalTooltipKey));
			break;
		case Resource.Gems:
			// Gems, gold and obsidian are measured against a per-follower maximum times the city's
			// follower count. For example, 30 gold with goldMax 10 and three followers gives 1.0.
			// These three show no tooltip.
			float gemsPercent = follower.homeCity.cProps.storage.totalGems / (Values.storage.gemsMax * follower.homeCity.followers.Count);
			display.Set (gemsPercent, gemsIcon, string.Empty);
			break;
		case Resource.Gold:
			float goldPercent = follower.homeCity.cProps.storage.totalGold / (Values.storage.goldMax * follower.homeCity.followers.Count);
			display.Set (goldPercent, goldIcon, string.Empty);
			break;
		case Resource.Obsidian:
			float obsidianPercent = follower.homeCity.cProps.storage.totalObsidian / (Values.storage.obsidianMax * follower.homeCity.followers.Count);
			display.Set (obsidianPercent, obsidianIcon, string.Empty);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Spawned displays join the queue when released, so the pool grows to the peak number shown at
	/// once.
	/// </summary>
	RectTransform GetAvailableUI (IndicatorType type)
	{
		if (availableProgressDisplays [type].Count > 0) {
			return availableProgressDisplays [type].Dequeue ();
		}
		return SpawnProgressDisplay (type);
	}

	/// <summary>
	/// Only Resource.Undefined falls to Undefined, which has no pool.
	/// </summary>
	static IndicatorType GetIndicatorTypeForResource (Resource resource)
	{
		switch (resource) {
		case Resource.Age:
		case Resource.Metal:
		case Resource.Gems:
		case Resource.Gold:
		case Resource.Obsidian:
		case Resource.Hunger:
		case Resource.Fertility:
			return IndicatorType.Bar;
		default:
			return IndicatorType.Undefined;
		}
	}

    #region FollowerPopup
    [Header("Popup")]
    public FollowerPopup FollowerPopup;
    public SimpleFollowerPopup SimpleFollowerPopup;

    /// <summary>
    /// The follower argument is used only when opening.
    /// </summary>
    public void OpenFollowerPopup(bool Open, Follower selectedFollower = null)
    {
        if (Open) FollowerPopup.OpenPopup(selectedFollower);
        else FollowerPopup.ClosePopup();
    }

    public void OpenSimpleFollowerPopup(bool Open, SimpleFollower selectedSimpleFollower = null)
    {
        if (Open) SimpleFollowerPopup.OpenPopup(selectedSimpleFollower);
        else SimpleFollowerPopup.ClosePopup();
    }

    #endregion
}
