/*
 * Turns mouse clicks into selections of cities, followers reached through their huts or directly,
 * simple followers and generic selectable objects. It keeps the selection sets, the active
 * follower references, their popups and the relation lines in step. Update raycasts from the mouse
 * each frame: cities first, then huts, then followers, selectable objects and simple followers.
 * Labels and gotos skip later checks once a pick is made. It also owns the city nameplates and the
 * diplomacy popup, and it publishes itself through a static instance that is set in Awake and
 * cleared in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeedbackControls : MonoBehaviour {
    public LayerMask cityLayer;
    public LayerMask mainBuildingLayer;
    public LayerMask hutLayer;
    public LayerMask followerLayer;
    public LayerMask selectionLayer;
    [SerializeField]
    [Tooltip("Uses main camera if left empty")]
    private Camera camera;
    [SerializeField]
    private DiplomacyRelationsDrawer diplomacyRelationsDrawer;
    public FollowerFeedback huts;
    public DeathHutFeedback deathHuts;
    [SerializeField]
    private Map map;
    [SerializeField]
    private CityPopup cityPopup;
    [SerializeField]
    private DiplomacyUI.DiplomacyPopup _diplomacyPopup;
    public DrawTradeRelationsLine drawRelationsLine;
    public GameObject relationsManagerPrefab;

    [System.NonSerialized]
    public City firstSelectedCity;

    public GameObject RelationsTriangles;

    public static FeedbackControls instance { get; private set; }
    public City activeCity { get; private set; }
    public bool mouseOnMain { get; private set; }
    public Follower activeFollower { get; private set; }
    public SimpleFollower activeSimpleFollower { get; private set; }

    /// <summary>
    /// This uses Unity's object-to-bool conversion, so destroyed objects count as inactive.
    /// </summary>
    public bool AnyActive => activeCity || activeFollower || activeSimpleFollower;

    /// <summary>
    /// These flags are reset at the start of every Update and set when a follower was just picked,
    /// so the toggle pass at the end of Update does not run for it.
    /// </summary>
    private bool skipFollowerCheck;
    private bool skipSimpleFollowerCheck;
    /// <summary>
    /// This is cleared on every click and set once a hut, follower or selectable object has taken
    /// the click, which blocks the later candidates.
    /// </summary>
    private bool anythingSelectedYet;

    private HashSet<City> selectedCities = Memory.New<HashSet<City>>();
    private HashSet<Follower> selectedFollowers = Memory.New<HashSet<Follower>>();
    private HashSet<SimpleFollower> selectedSimpleFollowers = Memory.New<HashSet<SimpleFollower>>();

    [Header("City Nameplates")]
    [SerializeField]
    private Transform cityNameplateParent;
    [SerializeField]
    private GameObject cityNameplatePrefab;

    private List<CityNameplate> cityNameplates = Memory.New<List<CityNameplate>>();

    private void Awake() {
        if (!camera) {
            camera = Camera.main;
        }

        // Set relationship line highlight if player is the one changing relation
        EventManager.Subscribe<GameEvents.TradeEvent>(e => {
            if (e.IsNewDeal) {
                // A new trade deal redraws relation lines from whichever party is currently
                // selected, checking city A before city B. If neither is selected, nothing is
                // drawn.
                var from = CityIsSelected(e.deal.tradeCityA) ? e.deal.tradeCityA : CityIsSelected(e.deal.tradeCityB) ? e.deal.tradeCityB : null;
                if (from != null) {
                    drawRelationsLine.DrawRelationsFromCityList(from);
                }
            }
        }).AddTo(this);

        instance = this;
    }

    private void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// Creates a nameplate for every city on the current map. AddCity skips any city that already
    /// has one and logs a warning.
    /// </summary>
    public void OnDeserialized() {
        foreach (var city in Map.current.cities) {
            AddCity(city);
        }
    }

    private GameObject GetGameObjectOverMouse(Ray ray, LayerMask layerMask) {
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)layerMask)) {
            return hit.transform.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Returns the component on the transform that was hit first along the ray within the mask. It
    /// returns null when nothing is hit or the hit object lacks a T.
    /// </summary>
    private T GetObjectOverMouse<T>(Ray ray, LayerMask layerMask) where T : Component {
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)layerMask)) {
            return hit.transform.GetComponent<T>();
        }

        return null;
    }

    private bool IsMainBuildingOverMouse(Ray ray) {
        return Physics.Raycast(ray, Mathf.Infinity, (int)mainBuildingLayer);
    }

    public void EnableFollowers(City city, FollowerFeedback.Resource resource) {
        int count = city.followers.Count;
        for (int i = 0; i < count; ++i) {
            huts.EnableFollower(city.followers[i], resource);
        }
    }

    public void DisableFollowers(City city) {
        int count = city.followers.Count;
        for (int i = 0; i < count; ++i) {
            huts.DisableFollower(city.followers[i]);
        }
    }

    public void DisableAllFollowers() {
        huts.ClearFollowers();
    }

    private void Update() {
        // Drops stale references when a follower's own active flag was cleared elsewhere.
        if (this.activeFollower != null && !this.activeFollower.isActiveFollower)
            this.activeFollower = null;
        if (this.activeSimpleFollower != null && !this.activeSimpleFollower.isActiveSimpleFollower)
            this.activeSimpleFollower = null;
        skipFollowerCheck = false;
        skipSimpleFollowerCheck = false;

        Ray ray = camera.ScreenPointToRay(Input.mousePosition);

        // activeCity follows the hover every frame, not only on clicks. mouseOnMain is updated
        // only while hovering a city that is not razed.
        activeCity = GetObjectOverMouse<City>(ray, cityLayer);

        bool citySelected = false;

        if (activeCity && !activeCity.isRazed) {
            mouseOnMain = IsMainBuildingOverMouse(ray);
            // A click selects a city only when it lands on the city's main building.
            if (mouseOnMain && DragCamera.click) {
                ClearSelection();
                SelectCity(activeCity);
                citySelected = true;
                firstSelectedCity = activeCity;
            }
        }

        if (DragCamera.click && !citySelected) {

            // Any selection after this point is unique
            anythingSelectedYet = citySelected;

            Hut hut = GetObjectOverMouse<Hut>(ray, hutLayer);
            if (hut && hut.follower) {
                // Add succeeds for a follower not yet in the set, and otherwise Remove succeeds.
                // The branch therefore runs for any follower whose hut is clicked, and its set
                // membership flips.
                if (selectedFollowers.Add(hut.follower) || selectedFollowers.Remove(hut.follower)) {
                    // Clicking the hut of a different follower switches the active follower.
                    // Clicking the hut of the already active follower clears all follower
                    // selections instead.
                    if (activeFollower != hut.follower) {
                        // If the selected follower is new, remove the old one first
                        if (activeFollower) {
                            activeFollower.isActiveFollower = false;
                            huts.OpenFollowerPopup(false, activeFollower);
                            activeFollower = null;
                        }
                        activeFollower = hut.follower;
                        activeFollower.isActiveFollower = true;
                        huts.OpenFollowerPopup(true, activeFollower);

                        // Clear selection after closing active follower
                        anythingSelectedYet = true;
                        ClearCitySelections();
                        ClearSimpleFollowerSelections();

                        SFXPlayer.Instance.PlaySelectObjectOneShot(GlobalSFXStore.StoreUI.selectDistrict);
                    } else {
                        ClearFollowerSelections();
                    }
                    SelectPopup.instance.Close();
                    // Jumps past the direct follower pick, but still reaches the selectable object
                    // and simple follower checks, which anythingSelectedYet may block.
                    goto afterRegularFollowerCheck;
                }
            }

            SelectPopup.instance.Close();

            Follower follower = GetObjectOverMouse<Follower>(ray, followerLayer);
            // The current selection is not cleared here. A null follower is ignored, and a new
            // active follower sets skipFollowerCheck and anythingSelectedYet.
            SelectFollower(follower, false);

            if (follower != null) {
                // Random.Range with int arguments excludes the upper bound, so any clip in
                // selectFollower can play.
                SFXPlayer.Instance.PlaySelectObjectOneShot(GlobalSFXStore.StoreUI.selectFollower[Random.Range(0, GlobalSFXStore.StoreUI.selectFollower.Length)]);
            }

        afterRegularFollowerCheck:;

            if (!anythingSelectedYet) {
                var selectableObj = GetObjectOverMouse<SelectableObject>(ray, this.selectionLayer);

                if (selectableObj) {
                    ClearSelection();
                    selectableObj.Select();
                    anythingSelectedYet = true;
                }
            }

            if (!anythingSelectedYet) {
                var simpleFollower = GetObjectOverMouse<SimpleFollower>(ray, followerLayer);

                if (simpleFollower && simpleFollower.CanBeSelected) {
                    // This uses the same add-or-remove toggle as huts. A new simple follower
                    // becomes active and clears city and follower selections, while clicking the
                    // active one clears the simple follower selections.
                    if (selectedSimpleFollowers.Add(simpleFollower) || selectedSimpleFollowers.Remove(simpleFollower)) {
                        skipSimpleFollowerCheck = true;

                        if (activeSimpleFollower != simpleFollower) {
                            // If the selected follower is new, remove the old one first
                            if (activeSimpleFollower) {
                                activeSimpleFollower.isActiveSimpleFollower = false;
                                huts.OpenSimpleFollowerPopup(false, activeSimpleFollower);
                                activeSimpleFollower = null;
                            }
                            activeSimpleFollower = simpleFollower;
                            activeSimpleFollower.isActiveSimpleFollower = true;

                            // Clear selection after closing active follower
                            ClearCitySelections();
                            ClearFollowerSelections();

                            huts.OpenSimpleFollowerPopup(true, activeSimpleFollower);
                        } else {
                            ClearSimpleFollowerSelections();
                        }
                        SelectPopup.instance.Close();
                        goto afterSimpleFollowerCheck;
                    }
                }

                // A click that nothing took clears every selection.
                if (DragCamera.click) {
                    ClearSelection();
                }
            }
        }

    afterSimpleFollowerCheck:

        // If we've just selected a follower, don't deselect it here
        if (!skipFollowerCheck) {
            if (DragCamera.click) {
                Follower follower = GetObjectOverMouse<Follower>(ray, followerLayer);
                if (follower && !this.selectedFollowers.Add(follower)) {
                    this.selectedFollowers.Remove(follower);
                }
            }
        }

        if (!skipSimpleFollowerCheck) {
            if (DragCamera.click) {
                var follower = GetObjectOverMouse<SimpleFollower>(ray, followerLayer);
                if (follower && !this.selectedSimpleFollowers.Add(follower))
                {
                    this.selectedSimpleFollowers.Remove(follower);
                }
            }
        }

        // Error Prevention
        if (this.selectedCities.Count > 0 && !(this.firstSelectedCity && this.firstSelectedCity.isRazed)) {
            return;
        } else if (this.firstSelectedCity && this.firstSelectedCity.isRazed) {
            this.selectedCities.Remove(firstSelectedCity);
            this.firstSelectedCity.HighlightCity(City.HighlightedBy.Selection, false);
            this.firstSelectedCity = null;
            this.drawRelationsLine.DisableRelationsLines();
        }
    }

    /// <summary>
    /// Clears the current selection by default. A null or razed city resets firstSelectedCity, and
    /// a city that is already selected changes nothing. Otherwise the city popup is shown, the city
    /// is added and its relation lines are drawn. This method does not set firstSelectedCity;
    /// Update assigns it after the call.
    /// </summary>
    public void SelectCity(City city, bool clearCurrentSelection = true) {
        if (clearCurrentSelection) {
            ClearSelection();
        }

        if (!city || city.isRazed) {
            firstSelectedCity = null;
            return;
        }

        if (this.CityIsSelected(city)) {
            return;
        }

        cityPopup.SetAndShowCity(city);

        this.selectedCities.Add(city);
        this.drawRelationsLine.DrawRelationsFromCityList(city);
    }

    public bool CityIsSelected(City city) {
        return this.selectedCities.Contains(city);
    }

    public void SelectFollower(Follower follower, bool clearCurrentSelection = true) {
        if (clearCurrentSelection) {
            ClearSelection();
        }

        if (follower) {
            // The toggle works as in the hut branch. Only a follower that becomes newly active
            // clears the other selection kinds and marks the click as taken.
            if (selectedFollowers.Add(follower) || selectedFollowers.Remove(follower)) {
                skipFollowerCheck = true;
                if (activeFollower != follower) {
                    if (activeFollower) {
                        activeFollower.isActiveFollower = false;
                        huts.OpenFollowerPopup(false, activeFollower);
                        activeFollower = null;
                    }
                    activeFollower = follower;
                    activeFollower.isActiveFollower = true;
                    huts.OpenFollowerPopup(true, activeFollower);

                    ClearCitySelections();
                    ClearSimpleFollowerSelections();

                    anythingSelectedYet = true;
                } else {
                    ClearFollowerSelections();
                }
            }
        }
    }

    /// <summary>
    /// Clears followers, simple followers and cities, then closes the select popup.
    /// </summary>
    public void ClearSelection() {
        ClearFollowerSelections();
        ClearSimpleFollowerSelections();
        ClearCitySelections();
        SelectPopup.instance.Close();
    }

    /// <summary>
    /// Unhighlights each selected city before emptying the set, then hides the city popup and
    /// relation lines and forgets the first selected city.
    /// </summary>
    public void ClearCitySelections() {
        foreach (City city in selectedCities) {
            city.HighlightCity(City.HighlightedBy.Selection, false);
        }
        selectedCities.Clear();
        cityPopup.Hide();

        this.drawRelationsLine.DisableRelationsLines();
        this.firstSelectedCity = null;
    }

    public void ClearFollowerSelections() {
        if (activeFollower) {
            activeFollower.isActiveFollower = false;
        }
        
        // The popup close call is made whether or not a follower was active.
        huts.OpenFollowerPopup(false, activeFollower);
        activeFollower = null;
        selectedFollowers.Clear();
    }

    public void ClearSimpleFollowerSelections() {
        if (activeSimpleFollower) {
            activeSimpleFollower.isActiveSimpleFollower = false;
        }
        huts.OpenSimpleFollowerPopup(false, activeSimpleFollower);
        activeSimpleFollower = null;
        selectedSimpleFollowers.Clear();
    }

    public void AddCity(City city) {
        foreach (var nameplate in cityNameplates) {
            if (nameplate.city == city) {
                Debug.LogWarning("Attempting to add a city nameplate that already exists");
                return;
            }
        }

        // Spawns a nameplate and moves the city's reactions under it.
        CityNameplate item = PrefabHelper.Spawn<CityNameplate>(cityNameplatePrefab, cityNameplateParent);
        item.SetCity(city);
        cityNameplates.Add(item);

        city.cityReactions.SetReactionsParent(item.transform);
    }

    public void RemoveCity(City city) {
        for (int i = 0; i < cityNameplates.Count; i++) {
            if (cityNameplates[i].city == city) {
                // Stepping the index back after RemoveAt checks the element that shifted into this
                // slot, so every matching entry is removed.
                cityNameplates.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// Opening the pair that is already shown closes the popup. The order matters, so A to B and B
    /// to A are different pairs, and any other pair replaces what is shown.
    /// </summary>
    public void ToggleDiplomacyPopup(City firstCity, City secondCity) {
        if (_diplomacyPopup.isActiveAndEnabled && _diplomacyPopup.FromCity == firstCity && _diplomacyPopup.ToCity == secondCity) {
            //City toggled the same popup again, so hide it entirely
            _diplomacyPopup.Hide();
            return;
        }

        _diplomacyPopup.Open(firstCity, secondCity);
    }

    public void ShowDiplomacyPopup(City firstCity, City secondCity) {
        _diplomacyPopup.Open(firstCity, secondCity);
    }

    /// <summary>
    /// The popup is hidden only when it is currently active and enabled.
    /// </summary>
    public void HideDiplomacyPopup() {
        if (_diplomacyPopup.isActiveAndEnabled) {
            _diplomacyPopup.Hide();
        }
    }
}
