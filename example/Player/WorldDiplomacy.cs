using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The relations between the cities in the world scene: the relations tablet (DiplomacyUIController,
    /// bound to Dispositions, N) with a group per city and a bar per other city, the diplomacy lines
    /// between the cities (DiplomacyRelationsDrawer, under the feedback controls) with their toggle,
    /// the diplomacy popup that FeedbackControls opens, the lines of the trade routes (drawn for a
    /// selected city), and the trade cow's page of the select popup.
    /// </summary>
    public static class WorldDiplomacy
    {
        public static void Build(Transform ui)
        {
            FeedbackControls feedback = Object.FindObjectOfType<FeedbackControls>();

            // The tablet: closed until shown; its escape item closes it as the right windows do.
            GameObject window = Kit.UiObj("Diplomacy", ui);
            window.SetActive(false);
            DiplomacyUIController tablet = window.AddComponent<DiplomacyUIController>();
            EscapeMenuItem escape = window.AddComponent<EscapeMenuItem>();
            Kit.Wire(tablet, "cityGroupPrefab", CityGroupPrefab());
            Kit.Wire(tablet, "tabletSurface", Kit.UiObj("Surface", window.transform).transform);
            Kit.Wire(tablet, "escapeMenu", escape);
            Kit.Wire(tablet, "rightWindows", Kit.RightWindow(escape));

            // The lines and their toggle, which can be turned on once there is a second city.
            Toggle toggle = Kit.Toggle("DispositionButton", ui, "Relations");
            GameObject drawerObject = Kit.Obj("DiplomacyRelationsDrawer", feedback.transform);
            drawerObject.SetActive(false);
            DiplomacyRelationsDrawer drawer = drawerObject.AddComponent<DiplomacyRelationsDrawer>();
            Kit.Wire(drawer, "toggle", toggle);
            drawer.diplomacyUIController = tablet;
            drawer.diplomacyLinePrefab = LinePrefab();
            drawer.buttonOnSprite = Kit.UiObj("On", toggle.transform);
            drawer.buttonOnSprite.SetActive(false);
            drawerObject.SetActive(true);
            toggle.onValueChanged.AddListener(drawer.ShowDiplomacy);
            ((UnityEngine.Events.UnityEvent)EngineHost.Read(escape, "closeEvent")).AddListener(() => drawer.ShowDiplomacy(false));
            Kit.Bind("Dispositions", drawer.ToggleShow);
            Kit.Wire(feedback, "diplomacyRelationsDrawer", drawer);
            Kit.Wire(feedback, "_diplomacyPopup", Popup(ui));
            Kit.Wire(Object.FindObjectOfType<DrawTradeRelationsLine>(), "relationsLinePrefab", TradeLinePrefab());

            TradeCowPage();
        }

        /// <summary>A city's group on the tablet: its name, then a bar for each other city.</summary>
        private static GameObject CityGroupPrefab()
        {
            CityOpinionButton bar = EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.UiObj("CityOpinion", null);
                CityOpinionButton button = go.AddComponent<CityOpinionButton>();
                button.ourTargetCityButton = TargetCityButton("OurCity", go.transform, out button.ourCitySprite);
                button.relationSprite = Kit.Image("Relation", go.transform);
                button.feelingText = Kit.Label("Feeling", go.transform);
                button.theirTargetCityButton = TargetCityButton("TheirCity", go.transform, out button.theirCitySprite);
                Kit.AutoWire(go);
                return button;
            });
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.UiObj("DiplomacyCityGroup", null);
                DiplomacyCityGroupUI group = go.AddComponent<DiplomacyCityGroupUI>();
                group.cityNameHeader = Kit.Label("CityName", go.transform);
                group.dispositionBarPrefab = bar;
                Kit.AutoWire(go);
                return go;
            });
        }

        // A city's symbol, which takes the camera to the city; its tooltip is the city's name.
        private static TargetCityButton TargetCityButton(string name, Transform parent, out Image symbol)
        {
            symbol = Kit.Image(name, parent);
            TargetCityButton button = symbol.gameObject.AddComponent<TargetCityButton>();
            button.tooltip = symbol.gameObject.AddComponent<Tooltip>();
            return button;
        }

        /// <summary>
        /// The popup of two cities' relation: their names and symbols, the feeling, the war and
        /// alliance inclinations with a hint, and the recent changes (in the game's own layout group,
        /// which the entries reflow). It is closed until FeedbackControls opens it.
        /// </summary>
        private static DiplomacyUI.DiplomacyPopup Popup(Transform ui)
        {
            GameObject go = Kit.UiObj("DiplomacyPopup", ui);
            go.SetActive(false);
            DiplomacyUI.DiplomacyPopup popup = go.AddComponent<DiplomacyUI.DiplomacyPopup>();
            Transform hint = Kit.UiObj("Inclinations", go.transform).transform;
            Kit.Wire(popup, "_inclinationHelpParent", Kit.UiObj("Hint", hint));
            Transform history = Kit.UiObj("History", go.transform).transform;
            history.gameObject.AddComponent<UI.FormLayoutGroup>();
            DiplomacyUI.HistoryEntry[] entries = new DiplomacyUI.HistoryEntry[3];
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = Kit.UiObj("Entry " + i, history).AddComponent<DiplomacyUI.HistoryEntry>();
                Kit.Wire(entries[i], "parentTrans", entries[i].transform);
            }
            Kit.Wire(popup, "_historyEntries", entries);
            Kit.Wire(popup, "_infoPageName", "Relations");
            return popup;
        }

        /// <summary>
        /// The select popup's page for a trade cow, which shows what it hauls; added to the scene's
        /// select popup (WorldSelection).
        /// </summary>
        private static void TradeCowPage()
        {
            SelectPopup select = UnityEngine.Object.FindObjectOfType<SelectPopup>(true);
            SelectTradeCowPage page = Kit.Add<SelectTradeCowPage>("TradeCowPage", select.transform);
            page.gameObject.SetActive(false);
            Kit.Wire(page, "haulImage", Kit.Image("Haul", page.transform));
            Kit.Wire(page, "informationPageName", "Trade");
            SelectPage[] pages = (SelectPage[])EngineHost.Read(select, "pages") ?? new SelectPage[0];
            Kit.Wire(select, "pages", pages.Concat(new SelectPage[] { page }).ToArray());
        }

        /// <summary>
        /// A trade route between two cities: a line each way, drawn with a material (RelationsLine
        /// scales its arrows' texture to the width), and on either side an icon for each resource.
        /// </summary>
        private static GameObject TradeLinePrefab()
        {
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.Obj("TradeLine");
                RelationsLine line = go.AddComponent<RelationsLine>();
                line.outgoingLine = TradeLineRenderer("Outgoing", go.transform);
                line.inComingLine = TradeLineRenderer("Incoming", go.transform);
                foreach (string resource in new[] { "food", "metal", "gems", "gold", "obsidian", "wealth" })
                {
                    Kit.Wire(line, resource + "SpriteGO", TradeIcon(resource, go.transform));
                    Kit.Wire(line, "out" + resource + "SpriteGO", TradeIcon("out" + resource, go.transform));
                }
                Kit.AutoWire(go);
                return go;
            });
        }

        private static LineRenderer TradeLineRenderer(string name, Transform parent)
        {
            LineRenderer renderer = Kit.Add<LineRenderer>(name, parent);
            renderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = "TradeLine" };
            return renderer;
        }

        // An icon of a resource over the line, turned to the camera.
        private static GameObject TradeIcon(string name, Transform parent)
        {
            GameObject icon = Kit.Add<SpriteRenderer>(name, parent).gameObject;
            icon.AddComponent<TradeSprite>();
            return icon;
        }

        /// <summary>Half a line from a city towards another, with the feeling's icon and an icon at its end.</summary>
        private static GameObject LinePrefab()
        {
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.Obj("DiplomacyLine");
                DiplomacyRelationsLine line = go.AddComponent<DiplomacyRelationsLine>();
                line.thisLineRenderer = go.AddComponent<LineRenderer>();
                line.thisLinesIcon = Kit.Add<SpriteRenderer>("Icon", go.transform);
                line.thisLineEndIcon = Kit.Add<SpriteRenderer>("EndIcon", go.transform).gameObject;
                Kit.AutoWire(go);
                return go;
            });
        }
    }
}
