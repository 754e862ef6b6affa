using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The world's screens for looking things over: the world overview (a row for each city, O),
    /// the main counts (faith, followers, ages), the calendar with each period's challenges (B) and
    /// the water drainage page, each opened by its control on the screen.
    /// </summary>
    public static class WorldScreens
    {
        public static void Build(Transform ui, CityPopup cityPopup)
        {
            WorldOverviewUI overview = BuildOverview(ui);
            DynamicTargetFinder targets = Object.FindObjectOfType<DynamicTargetFinder>();
            Kit.Wire(targets, "cityPopup", cityPopup);
            Kit.Wire(targets, "worldOverviewUI", overview);

            Kit.Add<MainUIController>("MainUI", ui);
            BuildCalendar(ui);
            BuildWaterDrainage(ui);
        }

        /// <summary>
        /// The overview, which its toggle opens once there are two cities (WorldOverviewUIToggle);
        /// the O key toggles it from then on.
        /// </summary>
        private static WorldOverviewUI BuildOverview(Transform ui)
        {
            GameObject window = Kit.Panel("WorldOverview", ui);
            WorldOverviewUI overview = window.AddComponent<WorldOverviewUI>();
            Toggle toggle = Kit.Opener("WorldOverviewToggle", ui, "World", window);
            Kit.Wire(toggle.gameObject.AddComponent<WorldOverviewUIToggle>(), "worldOverviewUI", overview);
            overview.toggle = toggle;
            overview.cityInfoUIParent = Kit.UiObj("Cities", window.transform).transform;
            overview.cityInfoUIPrefab = Prefabs.Ui("CityInfo", CityInfo).GetComponent<CityInfoUI>();
            overview.emptyCityInfoUIPrefab = Prefabs.Ui("EmptyCityInfo", go => go.AddComponent<Image>());
            Kit.Wire(overview, "_infoButton", Kit.Button("Info", window.transform, "?"));
            Kit.Bind("WorldOverview", overview.ToggleShow);
            return overview;
        }

        /// <summary>
        /// A city's row: its button (symbol and name as tooltip; a click selects the city), name,
        /// faith, followers, warfare, monument, food and faith stores, and a background for each of
        /// its six needs' traits, coloured by the trait's alignment, with the trait as tooltip.
        /// </summary>
        private static void CityInfo(GameObject go)
        {
            CityInfoUI info = go.AddComponent<CityInfoUI>();
            info.background = go.AddComponent<Image>();
            GameObject city = Kit.UiObj("City", go.transform);
            city.AddComponent<Image>();
            info.cityButton = city.AddComponent<TargetCityButton>();
            info.cityButton.citySymbol = Kit.Image("Symbol", city.transform);
            info.cityButton.tooltip = city.AddComponent<Tooltip>();
            Transform traits = Kit.UiObj("Traits", go.transform).transform;
            Image[] backgrounds = Enumerable.Range(0, (int)Need.Count).Select(i => Kit.Image(((Need)i).ToString(), traits)).ToArray();
            Kit.Wire(info, "traitBackgrounds", backgrounds);
            Kit.Wire(info, "traitTooltips", backgrounds.Select(b => b.gameObject.AddComponent<Tooltip>()).ToArray());
            Kit.Wire(info, "noTraitIconColor", Color.gray);
            Kit.Wire(info, "positiveIconColor", Color.green);
            Kit.Wire(info, "neutralIconColor", Color.white);
            Kit.Wire(info, "negativeIconColor", Color.red);
        }

        /// <summary>
        /// The calendar: a card for each period of the cycle, with its season, the current one
        /// marked, and the cities given a challenge in it.
        /// </summary>
        private static void BuildCalendar(Transform ui)
        {
            CalendarGUI calendar = Kit.Add<CalendarGUI>("CalendarGUI", ui);
            GameObject panel = Kit.Panel("Panel", calendar.transform);
            calendar.panelAnim = panel.AddComponent<Animator>();
            panel.AddComponent<ClosingClip>();
            Kit.Wire(calendar, "escapeItem", calendar.gameObject.AddComponent<EscapeMenuItem>());
            Kit.Wire(calendar, "periodVisualParent", Kit.UiObj("Periods", panel.transform).transform);
            Kit.Wire(calendar, "scrollbar", Kit.UiObj("Scrollbar", panel.transform).AddComponent<Scrollbar>());
            GameObject cityIcon = EngineHost.BuildAsset(() => WorldSelection.CityIconIn(null).gameObject);
            Kit.Wire(calendar, "periodVisualPrefab", Prefabs.Ui("Period", go =>
            {
                CalendarPeriodVisual period = go.AddComponent<CalendarPeriodVisual>();
                Kit.Wire(period, "cityIconPrefab", cityIcon);
                Kit.Wire(period, "backgroundImage", go.AddComponent<Image>());
                Kit.Wire(period, "standardBackgroundColor", Color.gray);
                Kit.Wire(period, "activeBackgroundColor", Color.white);
                Kit.Wire(period, "rainParent", Kit.Label("Rain", go.transform, "Rainy season").gameObject);
                Kit.Wire(period, "dryParent", Kit.Label("Dry", go.transform, "Dry season").gameObject);
                Kit.Wire(period, "normalParent", Kit.Label("Temperate", go.transform, "Temperate season").gameObject);
                Kit.Wire(period, "periodSymbols", Enumerable.Range(1, CalendarProgressionSystem.periodsPerCycle).Select(i => Kit.UiObj("Symbol" + i, go.transform)).ToArray());
            }));
            Kit.Button("CalendarButton", ui, "Calendar", calendar.TogglePanel);
            Kit.Bind("Calender", calendar.TogglePanel);
        }

        /// <summary>
        /// Where each island's water goes: a tab for each island, a pie chart of the drains of the
        /// last period and its legend. Its toggle opens it and the islands show their drained tiles.
        /// </summary>
        private static void BuildWaterDrainage(Transform ui)
        {
            GameObject window = Kit.Panel("WaterDrainage", ui);
            WaterDrainageUI water = window.AddComponent<WaterDrainageUI>();
            Kit.Wire(water, "toggle", Kit.Opener("WaterDrainageToggle", ui, "Water", window));
            Kit.Wire(water, "_infoPageButton", Kit.Button("Info", window.transform, "?"));
            Kit.Wire(water, "islandTabPrefab", Prefabs.Ui("Island", go =>
            {
                Kit.Image("Background", go.transform);
                Kit.Label("Name", go.transform);
                go.AddComponent<Toggle>();
            }).GetComponent<Toggle>());
            Kit.Wire(water, "islandTabGroup", Kit.UiObj("Islands", window.transform).AddComponent<ToggleGroup>());
            Kit.Wire(water, "pieChart", Kit.UiObj("Chart", window.transform).AddComponent<PieChart>());
            Kit.Wire(water, "chartDotPrefab", Prefabs.Ui("Drain", go =>
            {
                Kit.Image("Dot", go.transform);
                Kit.Label("Name", go.transform);
            }));
            Kit.Wire(water, "chartDotParent", Kit.UiObj("Legend", window.transform).transform);
        }
    }

    /// <summary>
    /// What a panel's closing clip does at its end: the panel is hidden once its animator is told
    /// to close (the engine stand-in's animators play no clips).
    /// </summary>
    public class ClosingClip : MonoBehaviour
    {
        private void Update()
        {
            if (GetComponent<Animator>().GetBool("Closing"))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
