using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Selecting and inspecting in the world scene, as FeedbackControls, City.SelectCity and the
    /// followers' selection read it: the city nameplate (its button toggles the city's selection),
    /// the city's popup, the follower popups under FollowerFeedback, the select popup with its pages,
    /// and the windows on the right that they share. The world's screens follow (WorldScreens).
    /// </summary>
    public static class WorldSelection
    {
        public static void Build(FeedbackControls feedback, Transform ui, Camera camera)
        {
            // A new game starts with the view over the first island: at the origin when it is
            // alone, above it when there are more (WorldGenerator), both in view from here.
            camera.transform.position = new Vector3(0f, 330f, -100f);
            camera.transform.rotation = Quaternion.Euler(60f, 0f, 0f);

            // What a click in the world picks, each on its layer.
            feedback.cityLayer = 1 << Prefabs.CityLayer;
            feedback.mainBuildingLayer = 1 << Prefabs.MainBuildingLayer;
            feedback.hutLayer = 1 << Prefabs.HutLayer;
            feedback.followerLayer = 1 << Prefabs.FollowerLayer;
            feedback.selectionLayer = 1 << Prefabs.SelectionLayer;
            Kit.Wire(feedback, "cityNameplatePrefab", Nameplate());
            CityPopup cityPopup = BuildCityPopup(ui);
            Kit.Wire(feedback, "cityPopup", cityPopup);

            FollowerFeedback huts = Kit.Add<FollowerFeedback>("FollowerFeedback", ui);
            Kit.Wire(huts, "barPrefab", ProgressDisplay("Bar"));
            Kit.Wire(huts, "iconsPrefab", ProgressDisplay("Icons"));
            huts.FollowerPopup = BuildFollowerPopup(ui, feedback);
            huts.SimpleFollowerPopup = BuildSimpleFollowerPopup(ui);
            feedback.huts = huts;
            BuildSelectPopup(ui);

            WorldScreens.Build(ui, cityPopup);
        }

        /// <summary>An icon of a city (CityIcon: its symbol, a tooltip; a click selects the city and goes there).</summary>
        public static CityIcon CityIconIn(Transform parent, string name = "CityIcon")
        {
            GameObject go = Kit.UiObj(name, parent);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            CityIcon icon = go.AddComponent<CityIcon>();
            Kit.Wire(icon, "backgroundImage", go.GetComponent<Image>());
            Kit.Wire(icon, "cityImage", Kit.Image("Symbol", go.transform));
            EngineHost.AddPersistentListener(button.onClick, icon, "SelectCity");
            return icon;
        }

        private static Image[] Images(string name, Transform parent, int count)
        {
            Transform row = Kit.UiObj(name, parent).transform;
            return Enumerable.Range(1, count).Select(i => Kit.Image(name + i, row)).ToArray();
        }

        /// <summary>A name field as the popups have it: upper case, letters and digits, no empty name.</summary>
        private static FilteredInputField NameField(Transform parent)
        {
            FilteredInputField field = Kit.Input("Name", parent).gameObject.AddComponent<FilteredInputField>();
            field.allowEmptyText = false;
            field.messageText = Kit.Label("Message", parent);
            return field;
        }

        // A window on the right: it closes when another one opens, and tells FeedbackControls so as it closes.
        private static void RightWindow(GameObject window, UnityEngine.Events.UnityAction onClose)
        {
            EscapeMenuItem item = Kit.TiedItem(window);
            ((UnityEngine.Events.UnityEvent)EngineHost.Read(item, "closeEvent")).AddListener(onClose);
            Kit.RightWindow(item);
        }

        /// <summary>The nameplate over each city: its name, symbol, followers and faith; a click on it selects the city.</summary>
        private static GameObject Nameplate()
        {
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.UiObj("CityNameplate", null);
                go.AddComponent<Canvas>();
                go.AddComponent<Image>();
                Button button = go.AddComponent<Button>();
                CityNameplate plate = go.AddComponent<CityNameplate>();
                EngineHost.AddPersistentListener(button.onClick, plate, "ToggleSelectionOfCity");
                Kit.AutoWire(go);
                return go;
            });
        }

        private static CityPopup BuildCityPopup(Transform ui)
        {
            GameObject window = Kit.Panel("CityPopup", ui);
            CityPopup popup = window.AddComponent<CityPopup>();
            Kit.Wire(popup, "nameField", NameField(window.transform));
            Kit.Wire(popup, "followerListParent", Kit.UiObj("Followers", window.transform).transform);
            Kit.Wire(popup, "followerButtonPrefab", EngineHost.BuildAsset(() => Kit.Button("Follower", null, string.Empty)));
            Transform needs = Kit.UiObj("Needs", window.transform).transform;
            Kit.Wire(popup, "needTexts", Enumerable.Range(0, (int)Need.Count).Select(i => Kit.Label(((Need)i).ToString(), needs)).ToArray());
            return popup;
        }

        private static GameObject ProgressDisplay(string name)
        {
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.UiObj(name, null);
                go.AddComponent<ProgressBar>();
                Kit.AutoWire(go);
                return go;
            });
        }

        /// <summary>
        /// The selected follower: its name (a field that renames it), its city, work time, food
        /// and hunger, children, age, thoughts and what it does; arrows step to the city's next
        /// and previous follower.
        /// </summary>
        private static FollowerPopup BuildFollowerPopup(Transform ui, FeedbackControls feedback)
        {
            GameObject window = Kit.Panel("FollowerPopup", ui);
            FollowerPopup popup = window.AddComponent<FollowerPopup>();
            Transform t = window.transform;
            Kit.Wire(popup, "nameField", NameField(t));
            Kit.Wire(popup, "CityIcon", CityIconIn(t));
            Kit.Wire(popup, "workTimeFill", Kit.Fill("WorkTime", t));
            Kit.Wire(popup, "ageFill", Kit.Fill("Age", t));
            Kit.Wire(popup, "HungerBar", Kit.Fill("Hunger", t));
            Kit.Wire(popup, "FoodStorageSymbols", Images("Food", t, 5));
            Kit.Wire(popup, "FoodEatenSymbols", Images("Eaten", t, 5));
            // The marker, then the two ends of the hunger bar.
            Kit.Wire(popup, "HungerSymbols", Images("HungerMark", t, 3));
            // Each child symbol: its fill, then its outline.
            Image[] children = Images("Child", t, 4);
            foreach (Image child in children)
            {
                Kit.Fill("Fill", child.transform);
                Kit.Image("Circle", child.transform);
            }
            Kit.Wire(popup, "FertilitySymbols", children);
            Kit.Wire(popup, "feedbackControll", feedback);
            Kit.Wire(popup, "previousArrow", Kit.Button("Previous", t, "<", () => popup.SelectNextFollower(false)).gameObject);
            Kit.Wire(popup, "nextArrow", Kit.Button("Next", t, ">", () => popup.SelectNextFollower(true)).gameObject);
            Kit.Button("SnapTo", t, "Go to", popup.SnapTo);
            RightWindow(window, popup.ClosePopup);
            return popup;
        }

        private static SimpleFollowerPopup BuildSimpleFollowerPopup(Transform ui)
        {
            GameObject window = Kit.Panel("SimpleFollowerPopup", ui);
            SimpleFollowerPopup popup = window.AddComponent<SimpleFollowerPopup>();
            Kit.Wire(popup, "CityIcon", CityIconIn(window.transform));
            Kit.Wire(popup, "_infoButton", Kit.Button("Info", window.transform, "?"));
            Kit.Button("SnapTo", window.transform, "Go to", popup.SnapTo);
            RightWindow(window, popup.ClosePopup);
            return popup;
        }

        /// <summary>The popup of a selected thing (ore, animal, farm, ...): one page for each kind, made ready by the scene's Initializer.</summary>
        private static void BuildSelectPopup(Transform ui)
        {
            GameObject window = Kit.Panel("SelectPopup", ui);
            SelectPopup popup = window.AddComponent<SelectPopup>();
            Kit.Wire(popup, "_infoButton", Kit.Button("Info", window.transform, "?"));
            Type[] kinds =
            {
                typeof(SelectMonumentPage), typeof(SelectExpertisePage), typeof(SelectAnimalPage), typeof(SelectOrePage), typeof(SelectFarmPage),
                typeof(SelectChildPage), typeof(SelectBerriesPage), typeof(SelectFishSchoolPage), typeof(SelectTradeCowPage), typeof(SelectHutConstructionPage)
            };
            SelectPage[] pages = kinds.Select(kind => (SelectPage)Kit.UiObj(kind.Name, window.transform).AddComponent(kind)).ToArray();
            foreach (SelectPage page in pages)
            {
                if (page is SelectExpertisePage)
                {
                    Kit.Wire(page, "projectMeters", Kit.Add<BuildProjectMeters>("Meters", page.transform));
                    Kit.Wire(page, "progressLayoutGroup", Kit.Add<UI.FormLayoutGroup>("Progress", page.transform));
                    Kit.Wire(page, "stars", Enumerable.Range(1, 3).Select(i => Kit.UiObj("Star" + i, page.transform)).ToArray());
                }
                else if (page is SelectMonumentPage)
                {
                    Kit.Wire(page, "buildProjectMeters", Kit.Add<BuildProjectMeters>("Meters", page.transform));
                }
                else if (page is SelectHutConstructionPage)
                {
                    // One part for each of the city's three locked huts.
                    Kit.Wire(page, "_subPages", Enumerable.Range(1, 3).Select(i => HutSubPage(Kit.UiObj("Hut" + i, page.transform).transform)).ToArray());
                }
            }
            Kit.Wire(popup, "pages", pages);
            RightWindow(window, popup.Close);

            GameObject initializer = Kit.Obj("Initializer");
            Kit.Wire(initializer.AddComponent<Initializer>(), "initializables", new Initializable[] { popup });
        }

        private static SelectHutConstructionPage.SubPage HutSubPage(Transform part)
        {
            return new SelectHutConstructionPage.SubPage
            {
                parent = part.gameObject, upperText = Kit.Label("Text", part), timeFill = Kit.Fill("Time", part), foodFill = Kit.Fill("Food", part),
                exp1TierText = Kit.Label("Expertise1Tier", part), exp2TierText = Kit.Label("Expertise2Tier", part),
                exp1TypeImage = Kit.Image("Expertise1", part), exp2TypeImage = Kit.Image("Expertise2", part),
                exp1CheckImage = Kit.Image("Expertise1Met", part), exp2CheckImage = Kit.Image("Expertise2Met", part),
                expTierText = Kit.Label("ExpertiseTier", part), monumentText = Kit.Label("Monument", part), expTypeImage = Kit.Image("Expertise", part),
                expCheckImage = Kit.Image("ExpertiseMet", part), monumentCheckImage = Kit.Image("MonumentMet", part)
            };
        }
    }
}
