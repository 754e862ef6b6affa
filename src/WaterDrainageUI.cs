/*
 * Drives the water drainage panel. Island tabs choose which island is shown, a pie chart shows
 * each energy modifier's drain on that island, and the island's tile colors switch to drainage
 * mode while the panel is enabled. Awake builds the tabs, chart slices and legend. Selecting a tab
 * changes selectedIsland, whose change event repaints the old island normally and the new one in
 * drainage mode. Update refreshes the slice values every frame from the selected island.
 */
using System.Collections.Generic;
using System.Linq;
using Smooth.Algebraics;
using UnityEngine;
using UnityEngine.UI;

public class WaterDrainageUI : MonoBehaviour
{
    [SerializeField] Toggle toggle;
    [SerializeField] Button _infoPageButton;
    [SerializeField] string _infoPageName;

    [Space]
    [SerializeField] Toggle islandTabPrefab ;
    [SerializeField] ToggleGroup islandTabGroup;
    [SerializeField] PieChart pieChart;
    [SerializeField] GameObject chartDotPrefab;
    [SerializeField] Transform chartDotParent;

    [Space]
    [SerializeField, Range(0.1f, 2f)] float activeToggleScale = 1.1f;
    [SerializeField, Range(0.1f, 2f)] float inactiveToggleScale = 1f;
    [SerializeField] Color activeToggleTint = Color.white;
    [SerializeField] Color inactiveToggleTint = Color.white * 0.75f;

    Dictionary<NewWater.EnergyModifierID, PieChart.Slice> pieChartSlices = new Dictionary<NewWater.EnergyModifierID, PieChart.Slice>();

    Island _selectedIsland;
    /// <summary>
    /// Starts with an empty handler so invoking it never hits a null delegate.
    /// </summary>
    event System.Action<Island, Island> onSelectedIslandChanged = (a, b) => { };
    Island selectedIsland
    {
        get { return _selectedIsland; }
        set
        {
            // Fires the change event only on a real change, passing the previous island first.
            if (value != _selectedIsland)
            {
                var from = _selectedIsland;
                _selectedIsland = value;
                onSelectedIslandChanged(from, _selectedIsland);
            }
        }
    }

    Tuple<Island, Toggle>[] islandTabs;

    void Awake()
    {
        onSelectedIslandChanged += (from, to) =>
        {
            // On the first change the previous island is null, which UpdateIslandColors ignores.
            UpdateIslandColors(from, Colors.Mode.Normal);
            UpdateIslandColors(to, Colors.Mode.WaterDrainage);
        };
        
        islandTabs = World.GetInstance().islands
                    .Select(i => Tuple.Create(i, Instantiate(islandTabPrefab, islandTabGroup.transform))) //for each island, create a toggle prefab and child it
                    .Do(t =>
                    {
                        t._2.group = islandTabGroup;  //set the toggle group
                        t._2.GetComponentInChildren<Text>().text = t._1.name.ToUpper(); // set the name
                        t._2.onValueChanged.AddListener(b =>
                        {
                            // Turning a tab off keeps the current island, so only the tab switched
                            // on decides the selection.
                            selectedIsland = b ? t._1 : selectedIsland; // set the selected island
                            t._2.transform.localScale = (b ? activeToggleScale : inactiveToggleScale) * Vector3.one; // change the scale if we're hiding
                            t._2.GetComponentInChildren<Text>().color = b ? activeToggleTint : inactiveToggleTint; // tints
                            t._2.GetComponentInChildren<Image>().color = b ? activeToggleTint : inactiveToggleTint; // tints
                        });
                    })
                    .ToArray();

        // Switching each tab on in turn lets the toggle group switch the others off, so every tab
        // receives its scale and tint; the first tab is set last and ends up selected.
        islandTabs.Tail().ForEach(t => t._2.isOn = true);
        islandTabs.First()._2.isOn = true;

        // Slices start at zero and take their colors from the first island's palette.
        pieChartSlices = selectedIsland.water.EnergyModifiers.ToDictionary(
            em => em._1,
            em => pieChart.AddSlice(selectedIsland.colors.EnergyModifierColor(em._1), 0)
            );

        // Create the legend
        foreach(var id in Enum<NewWater.EnergyModifierID>.Values)
        {
            // One legend entry per enum value, whichever modifiers the island lists.
            var g = Instantiate(chartDotPrefab, chartDotParent);
            g.GetComponentInChildren<Image>().color = selectedIsland.colors.EnergyModifierColor(id);
            g.GetComponentInChildren<Text>().text = EnergyModifierName(id);
        }
    }

    void OnEnable()
    {
        UpdateIslandColors(selectedIsland, Colors.Mode.WaterDrainage);
        toggle.isOn = true;

        LayoutRebuilder
            .MarkLayoutForRebuild(transform.parent as RectTransform);

        // Added on every enable and removed in OnDisable, so the listener does not pile up.
        _infoPageButton.onClick
            .AddListener(() => InformationPanel.instance
                               .OpenPage(_infoPageName));
        TutorialFlags.Set(TutorialFlags.Flag.WaterUIShown);
    }

    void OnDisable()
    {
        UpdateIslandColors(selectedIsland, Colors.Mode.Normal);
        toggle.isOn = false;

        _infoPageButton.onClick
            .RemoveAllListeners();

        TutorialFlags.Clear(TutorialFlags.Flag.WaterUIShown);
    }

    void Update()
    {
        foreach(var em in selectedIsland.water.EnergyModifiers)
        {
            var chartSlice = pieChartSlices[em._1];
            var amount = em._2;

            // Only drains are charted: an amount of -3 gives a slice of 3, while +2 gives 0.
            chartSlice.Value = amount < 0 ? Mathf.Abs(amount) : 0;
        }
    }

    void UpdateIslandColors(Island island, Colors.Mode mode)
    {
        if (island != null)
        {
            island.colors.mode = mode;
            // Only tiles drained in the last period are marked dirty before the immediate repaint.
            island.colors.SetDirty(island.water.LastPeriodDrainedTiles.Keys);
            island.colors.UpdateAllTilesNow();
        }
    }

    static string EnergyModifierName(NewWater.EnergyModifierID id)
    {
        // Follower maps to the CITY key; any other id reaches Error.ThrowNotImplementedException.
        return (id == NewWater.EnergyModifierID.Animal)             ? LocalizationUtility.GetTextValue("POPUP_WATERDRAINAGE_ANIMAL") :
               (id == NewWater.EnergyModifierID.BerryBush)          ? LocalizationUtility.GetTextValue("POPUP_WATERDRAINAGE_BERRYBUSH") :
               (id == NewWater.EnergyModifierID.DrySeason)          ? LocalizationUtility.GetTextValue("POPUP_WATERDRAINAGE_DRYSEASON") :
               (id == NewWater.EnergyModifierID.Follower)           ? LocalizationUtility.GetTextValue("POPUP_WATERDRAINAGE_CITY") :

            Error.ThrowNotImplementedException<string>($"WaterDrainageUI.EnergyModifierName({id})");
    }
}
