/*
 * Shows the global faith value as a clamped meter fill, one of three mutually exclusive mood
 * indicators, and a vertical list with one graphic per city that exists and is not razed. Update
 * polls the faith value each frame and redraws the meter and the list only when it differs from
 * the cached value. Separately, the map's city events (created, removed, razed, unrazed) rebuild
 * the list at once. Each rebuild destroys every entry and instantiates new ones from the prefab,
 * resizing the parent panel first so that it fits the entry count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GlobalFaithDisplay : MonoBehaviour {

    [SerializeField] private Image globalFaithMeter;
    [SerializeField] private GlobalFaith globalFaith;

    [Header("Indicators")]
    [SerializeField] private GameObject hateIndicator;
    [SerializeField] private GameObject indifferenceIndicator;
    [SerializeField] private GameObject loveIndicator;


    [Header("City List")]
    public GameObject cityGraphicsPrefab;
    public RectTransform cityGraphicsParent;
    public float spacing;
    public float margin;
    /// <summary>
    /// Height of one list entry plus spacing, computed once in Awake from the prefab's rect, so
    /// later changes to the prefab size are not picked up.
    /// </summary>
    private float calculatedSpacing;
    /// <summary>
    /// Starts as NaN, which never compares equal, so the first Update always draws the meter and
    /// the list.
    /// </summary>
    private float currentGlobalFaith = float.NaN;
    List<GameObject> cityGraphics = Memory.New<List<GameObject>>();


    void Awake() {
        // For example, a prefab height of 40 and a spacing of 5 give 45 per entry.
        calculatedSpacing = (cityGraphicsPrefab.transform as RectTransform).rect.height + spacing;

        // These subscriptions are mirrored in OnDestroy, and both rely on globalFaith.map being
        // the same object at both times.
        globalFaith.map.OnCityCreated += OnCityChange;
        globalFaith.map.OnCityRemoved += OnCityChange;
        globalFaith.map.OnCityRaized += OnCityChange;
        globalFaith.map.OnCityUnraized += OnCityChange;
    }

    void OnDestroy() {
        globalFaith.map.OnCityCreated -= OnCityChange;
        globalFaith.map.OnCityRemoved -= OnCityChange;
        globalFaith.map.OnCityRaized -= OnCityChange;
        globalFaith.map.OnCityUnraized -= OnCityChange;
    }

    void Update() {
        if (currentGlobalFaith != globalFaith.GetGlobalFaith()) {
            currentGlobalFaith = globalFaith.GetGlobalFaith();

            UpdateFaithMeterGraphics();
            RebuildCityListGraphics();
        }
    }

    void UpdateFaithMeterGraphics() {
        // Fill is faith divided by maximumFaithUnits, clamped to 0..1; for example, 150 against a
        // maximum of 100 fills fully, and negative faith shows empty.
        globalFaithMeter.fillAmount = Mathf.Clamp((globalFaith.GetGlobalFaith() / globalFaith.values.maximumFaithUnits), 0f, 1f);

        UpdateFaithIndicators();
    }

    private void UpdateFaithIndicators() {
        // Love is tested first, so a value at or above the love threshold shows love even if it
        // also passes the hate test; anything below the hate threshold shows hate.
        if (globalFaith.GetGlobalFaith() >= globalFaith.values.loveFaithUnitThreshold) {
            loveIndicator.SetActive(true);
            indifferenceIndicator.SetActive(false);
            hateIndicator.SetActive(false);
        }
        else if (globalFaith.GetGlobalFaith() >= globalFaith.values.hateFaithUnitThreshold) {
            loveIndicator.SetActive(false);
            indifferenceIndicator.SetActive(true);
            hateIndicator.SetActive(false);
        }
        else {
            loveIndicator.SetActive(false);
            indifferenceIndicator.SetActive(false);
            hateIndicator.SetActive(true);
        }
    }

    void RebuildCityListGraphics() {
        ClearCityList();

        int cityGraphicCount = 0;
        var cities = globalFaith.map.cities;
        // The first pass only counts entries, so the panel height is set before any entry is
        // placed.
        for(int i = 0; i < cities.Count; ++i) {
            if(CityValidForList(cities[i])) {
                ++cityGraphicCount;
            }
        }
        SetPanelHeightBasedOnCount(cityGraphicCount);

        int cityRelativeIndex = 0;
        for (int i = 0; i < cities.Count; ++i) {
            if (CityValidForList(cities[i])) {
                BuildCityGraphicByIndex(cities[i], cityRelativeIndex);
                ++cityRelativeIndex;
            }
        }
    }

    bool CityValidForList(City p_city) {
        // The Unity object truth test also drops null or destroyed cities, not only razed ones.
        return p_city && !p_city.isRazed;
    }

    void SetPanelHeightBasedOnCount(int p_count) {
        // For example, 3 cities with 45 per entry and a margin of 10 give 3*45 + 2*10 = 155.
        cityGraphicsParent.sizeDelta = new Vector3(cityGraphicsParent.sizeDelta.x, (calculatedSpacing * p_count) + margin * 2);
    }

    void BuildCityGraphicByIndex(City p_city, int p_index) {
        // The index is the compact position among listed cities, so it is checked against the full
        // city count, which it never reaches when called from RebuildCityListGraphics.
        if (p_index < 0 || p_index >= globalFaith.map.cities.Count) {
            return;
        }

        GameObject cityGraphic = Instantiate(cityGraphicsPrefab, cityGraphicsParent, false);
        // The offset scales with this object's local Y scale; entry 2 at 45 per entry and scale 1
        // sits at -margin - 90.
        float distance = calculatedSpacing * transform.localScale.y * p_index;
        cityGraphic.transform.localPosition = new Vector3(0, -margin - distance);

        cityGraphic.GetComponent<GlobalFaithCityGraphics>().SetCity(p_city);

        cityGraphics.Add(cityGraphic);
    }

    void ClearCityList() {
        for(int i = 0; i < cityGraphics.Count; ++i) {
            // Destroy takes effect at the end of the frame, so the old entries can still exist
            // while the new ones are built in the same frame.
            Destroy(cityGraphics[i]);
        }
        cityGraphics.Clear();
    }

    void OnCityChange(City p_city) {
        RebuildCityListGraphics();
    }

}
