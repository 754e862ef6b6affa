/*
 * A screen-space nameplate that follows a city each frame. It shows the city's name, symbol,
 * follower count against its cap, faith icon and, while the Twitch API is authorized, a
 * joined-viewer count. SetCity moves the name-change subscription and the sorting registration to
 * the new city. LateUpdate hides the plate once the city is gone and otherwise refreshes its
 * information, scale and position.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityNameplate : MonoBehaviour {
	[SerializeField] private Text cityNameText;
	[SerializeField] private Image citySymbolImage;
	[SerializeField] private Text followerCountText;
	[SerializeField] private Image faithImage;

	[Header("Sprites")]
	[SerializeField] private Sprite faithlessSprite;
	[SerializeField] private Sprite indifferentSprite;
	[SerializeField] private Sprite faithfulSprite;

	[Header("Screen Transform")]
	new private Camera camera;
	[SerializeField] private Vector3 offset;
	[SerializeField] private float minScale;
	[SerializeField] private float maxScale;
	[SerializeField] private float baseScale;

	[Header("Twitch")]
	[SerializeField] private Text joinedViewers;

	public City city { get; private set; }

	private void Awake() {
		// These static events outlive this object, so OnDestroy unsubscribes from both.
		TwitchJoinCities.OnJoinedViewersChanged += OnTwitchJoinedViewersChanged;
		TwitchAPI.OnAuthorizedChanged += OnTwitchAuthorizedChanged;

		this.joinedViewers.enabled = false;
		this.joinedViewers.text = "0";

		if (this.camera == null) { this.camera = Camera.main; }
	}

	public void SetCity(City city, bool alsoActivateGameObject = true) {
		// Unsubscribing from the previous city stops its name changes from overwriting the new
		// city's name.
		if (this.city != null) {
			this.city.OnCityNameChanged -= UpdateCityNameText;
		}
		this.city = city;
		var hasCity = city != null;
		if (hasCity) {
			this.cityNameText.text = city.CityName;
			this.citySymbolImage.sprite = city.citySymbolSprite;
			UpdateCityInformation();
			city.OnCityNameChanged += UpdateCityNameText;
			if (alsoActivateGameObject && !this.gameObject.activeSelf) {
				this.gameObject.SetActive(true);
			}
			// Registers this plate's Canvas against the city's transform with the shared sorter;
			// OnDestroy removes it again.
			NamePlateSorting.instance.Add(this.GetComponent<Canvas>(), city.transform);
		} else {
			this.gameObject.SetActive(false);
		}

		this.joinedViewers.enabled = TwitchAPI.Authorized;
		this.joinedViewers.text = "0";
	}

	private void OnDestroy() {
		TwitchJoinCities.OnJoinedViewersChanged -= OnTwitchJoinedViewersChanged;
		TwitchAPI.OnAuthorizedChanged -= OnTwitchAuthorizedChanged;

		if (this.city != null) {
            this.city.OnCityNameChanged -= UpdateCityNameText;
        }

		if (NamePlateSorting.instance != null) {
            NamePlateSorting.instance.Remove(this.GetComponent<Canvas>());
        }
	}

	private void OnTwitchJoinedViewersChanged(City city, int count) {
		if (this.city == city) {
			// Counts below zero are shown as 0.
			var val = Mathf.Max(count, 0);
			this.joinedViewers.text = val.ToString();
		}
	}

	private void OnTwitchAuthorizedChanged(bool value) {
		this.joinedViewers.enabled = value;
		this.joinedViewers.text = "0";
	}

	void LateUpdate () {
		// Uses Unity's object truth test, so a destroyed city also hides the plate.
		if (!this.city) {
			this.gameObject.SetActive(false);
			return;
		}
		UpdateCityInformation();
		UpdatePosition ();
	}

	void UpdateCityInformation () {
		// Example: 12 followers with a cap of 20 shows "12" followed by "/20" in grey.
		followerCountText.text = string.Format ("{0}<color=#AAAAAAFF>/{1}</color>", city.followers.Count.ToString(), city.FollowerCap);
		FaithLevel level = city.cProps.faith.GetFaithLevel;
		faithImage.sprite = GetSpriteByFaithLevel(level);
	}

	Sprite GetSpriteByFaithLevel(FaithLevel level) {
		switch (level) {
		case FaithLevel.Faithful:
			return faithfulSprite;
		case FaithLevel.Indifferent:
			return indifferentSprite;
		case FaithLevel.Faithless:
			return faithlessSprite;
		}
		// A faith level not listed above shows no sprite.
		return null;
	}

	void UpdatePosition () {
		var worldPoint = this.city.transform.position + this.offset;
		var screenPoint = this.camera.WorldToScreenPoint(worldPoint);

		// The scale shrinks with depth; example: base scale 10 at depth 20 gives 0.5 before
		// clamping to minScale..maxScale.
		var scale = Mathf.Clamp (baseScale / screenPoint.z, minScale, maxScale);
		this.transform.localScale = new Vector3 (scale, scale, 1);

		// simple ortho-view specific check
        Vector3 camToCity = (worldPoint - this.camera.transform.position);
        // A non-positive dot product with the camera's forward direction means the city is behind
        // the camera, so the plate is parked at the inactive UI location rather than at a mirrored
        // screen point.
        bool cityBehindCameraNearPlane = Vector3.Dot(this.camera.transform.TransformDirection(Vector3.forward), camToCity) <= 0;
		this.transform.position = cityBehindCameraNearPlane ? FollowerFeedback.INACTIVE_UI_LOCATION : screenPoint;
	}

	void UpdateCityNameText (string text) {
		cityNameText.text = text;
	}

	public void ToggleSelectionOfCity() {
		if (this.city) {
			FeedbackControls controls = CityCreator.GetInstance().feedbackControls;
			// Clicking an already selected city clears all selections; otherwise it selects this
			// city.
			bool hasSelectedCity = controls.CityIsSelected(this.city);
			if (hasSelectedCity) {
				controls.ClearCitySelections();
			} else {
				this.city.SelectCity();
			}
		}
	}

	public void SelectCity() {
		if (this.city) {
			this.city.SelectCity();
		}
	}
}
