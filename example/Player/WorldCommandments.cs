/*
 * Builds the commandment interface under a canvas transform at run time and fills the serialized
 * fields of the game's components, mostly by field name given as a string. Build is the single
 * entry point. It creates the two tablet panels and their openers, then fills in the word tablet,
 * the tablets of proclaimed and forgotten commandments, the history tree, the influence and faith
 * displays, the association popup and tree, and the word tree. The CommandmentManager passed in
 * collects most of the references. The TabletGUI of proclaimed commandments that BuildTablets
 * returns is also handed to the following-cities popup and the DynamicTargetFinder. Several
 * objects are kept inactive while they are wired, so that their Awake runs only once the fields
 * are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The world's commandment controls, as CommandmentManager and its parts read them: the word
    /// tablet (three slots, the words, the verbs, the previews), the tablets of the proclaimed and
    /// the forgotten commandments with their items, history tree and following cities, influence
    /// and global faith on screen, the new-association popup and the association tree, and the
    /// word tree. Windows start closed; a toggle on the screen (and a key where the game has one)
    /// opens each.
    /// </summary>
    public static class WorldCommandments
    {
        /// <summary>
        /// Expects the canvas transform to already hold a child named CommandmentHistory with a
        /// CommandmentHistoryTreeUI, and the scene to hold a DynamicTargetFinder, a GodCurrency and
        /// a WorldOverviewUI. The other objects are created here.
        /// </summary>
        public static void Build(Transform ui, CommandmentManager commandments)
        {
            GameObject wordTablet = Kit.Panel("WordTablet", ui);
            GameObject tablet = Kit.Panel("CommandmentTablet", ui);
            // Each opener is a Toggle tied to its panel. Its transform is passed to BuildTablets
            // below so the "new" mark for the proclaimed tablet sits on it.
            Toggle tabletToggle = Kit.Opener("CommandmentTabletToggle", ui, "Tablet", tablet);
            Toggle wordTabletToggle = Kit.Opener("WordTabletToggle", ui, "Word tablet", wordTablet);
            // The key bindings flip isOn rather than calling the panel directly. Setting isOn
            // raises the Toggle's onValueChanged, so key and click open and close the panel the
            // same way.
            Kit.Bind("CommandTablet", () => tabletToggle.isOn = !tabletToggle.isOn);
            Kit.Bind("WordTablet", () => wordTabletToggle.isOn = !wordTabletToggle.isOn);

            BuildWordTablet(wordTablet.transform, commandments);
            // BuildTablets returns the list of proclaimed commandments, not the forgotten one.
            // That list is the one later given to the following-cities popup and the target
            // finder.
            TabletGUI active = BuildTablets(tablet.transform, tabletToggle.transform, commandments);
            commandments.commandmentTabletToggle = tabletToggle;
            // The pairs that CommandmentInterpreter has no case for (its word switches of Produce,
            // Consume, Destroy and Distribute, with or without Don't, end in "Unimplemented word"):
            // Proclaim is disabled for them.
            Verb[] verbs = { Verb.Produce, Verb.Consume, Verb.Destroy, Verb.Distribute };
            Word[] words = { Word.Food, Word.Wealth, Word.Mountain, Word.Water };
            // Each verb yields itself and its Don't form, and each of those is paired with every
            // word: 4 verbs × 2 forms × 4 words = 32 entries. The order is Produce with Food,
            // Wealth, Mountain and Water, then Produce|DontFlag with the same four words, then
            // Consume, and so on.
            commandments.DisabledCommandments = verbs.SelectMany(verb => new[] { verb, verb | Verb.DontFlag })
                .SelectMany(verb => words.Select(word => new CommandmentManager.CommandmentAction { action = verb, target = word })).ToList();
            // The button comes from the manager's own field, so it must already be set on the
            // manager before Build runs.
            commandments.AddCommandmentButton.onClick.AddListener(commandments.TryCreateCommandment);
            // Transform.Find returns null when no child has that name, and GetComponent on it then
            // throws. The history object is therefore a precondition, unlike the panels made
            // above.
            CommandmentHistoryTreeUI history = ui.Find("CommandmentHistory").GetComponent<CommandmentHistoryTreeUI>();
            Kit.Wire(commandments, "cmdHistoryTree", history);
            // Runs after the tree is handed to the manager. Wiring a reference only stores it, so
            // the tree can still be filled in afterwards.
            BuildHistoryTree(history);
            FollowingCitiesPopup following = Ui<FollowingCitiesPopup>("FollowingCities", ui);
            following.tabletGUI = active;
            // The popup gets the TargetCityButton component of the city-button prefab, the same
            // kind of button the like preview uses.
            following.targetCityButtonPrefab = CityButton.GetComponent<TargetCityButton>();
            // The scroll rect is the one TabletList adds to the proclaimed list's own object.
            following.tabletScrollRect = active.GetComponent<ScrollRect>();

            // The parameterless FindObjectOfType skips inactive objects, so the
            // DynamicTargetFinder must be active in the scene.
            DynamicTargetFinder targets = UnityEngine.Object.FindObjectOfType<DynamicTargetFinder>();
            // GetComponentInChildren with true also searches inactive children. The word tablet
            // panel may be closed at this point.
            Kit.Wire(targets, "wordTabletWordArray", wordTablet.GetComponentInChildren<WordArray>(true));
            Kit.Wire(targets, "wordTabletVerbArray", wordTablet.GetComponentInChildren<VerbArray>(true));
            Kit.Wire(targets, "tabletGUI", active);

            BuildInfluenceAndFaith(ui, wordTablet.transform, tablet.transform);
            BuildAssociations(ui);
            BuildWordTree(ui);
        }

        /// <summary>
        /// Creates a UI object under the parent and adds the component to it, so each such
        /// component sits on its own object named after the element.
        /// </summary>
        private static T Ui<T>(string name, Transform parent) where T : Component
        {
            return Kit.UiObj(name, parent).AddComponent<T>();
        }

        // A button whose image is its graphic, as the tabs recolour it.
        private static Button Tab(string name, Transform parent, string caption)
        {
            Button button = Kit.Button(name, parent, caption);
            button.targetGraphic = button.GetComponent<Image>();
            return button;
        }

        /// <summary>
        /// Makes a holder with count children named from one upward. For example, count 3 gives
        /// children "1", "2" and "3". Their RectTransforms are returned in that order.
        /// </summary>
        private static RectTransform[] Points(string name, Transform parent, int count)
        {
            Transform holder = Kit.UiObj(name, parent).transform;
            return Enumerable.Range(1, count).Select(i => (RectTransform)Kit.UiObj(i.ToString(), holder).transform).ToArray();
        }

        /// <summary>
        /// The caption starts as the first option, so at least one option must be given, or
        /// options[0] throws. The caption text and the option list are set through the Dropdown's
        /// own private serialized fields.
        /// </summary>
        private static Dropdown Choice(string name, Transform parent, params string[] options)
        {
            Dropdown dropdown = Kit.UiObj(name, parent).AddComponent<Dropdown>();
            Text caption = Kit.Label("Label", dropdown.transform, options[0]);
            Kit.Wire(dropdown, "m_CaptionText", caption);
            Kit.Wire(dropdown, "m_Options", options.Select(o => new Dropdown.OptionData(o)).ToList());
            return dropdown;
        }

        // ---- The word tablet ----

        private static void BuildWordTablet(Transform tablet, CommandmentManager commandments)
        {
            // One line shows the commandment as it is composed, for the three slots.
            Text sentence = Kit.Label("Commandment", tablet);
            // The three slots share one sentence label. Each WordSlot writes to it, so the line
            // shows the commandment as composed across all three.
            Image condition = Slot("Condition", tablet, WordSlot.Type.Condition, commandments, sentence);
            Image action = Slot("Action", tablet, WordSlot.Type.Action, commandments, sentence);
            Image target = Slot("Target", tablet, WordSlot.Type.Target, commandments, sentence);
            Kit.Wire(commandments, "conditionImageBackground", condition);
            // For the condition and the target, the word's image is a child of the background, so
            // background and word image are wired separately. The action slot has only one image.
            Kit.Wire(commandments, "conditionImage", condition.GetComponent<WordSlot>().image);
            Kit.Wire(commandments, "conditionHighlight", Kit.Image("Highlight", condition.transform));
            // The action's word image is its background (see Slot), which is why the action gets a
            // single image and no highlight.
            Kit.Wire(commandments, "actionImage", action);
            Kit.Wire(commandments, "targetImageBackground", target);
            Kit.Wire(commandments, "targetImage", target.GetComponent<WordSlot>().image);
            Kit.Wire(commandments, "targetHighlight", Kit.Image("Highlight", target.transform));

            WordArray words = Ui<WordArray>("Words", tablet);
            Kit.Wire(words, "wordPrefab", WordButton);
            Kit.Wire(words, "commandmentManager", commandments);

            VerbArray verbs = Ui<VerbArray>("Verbs", tablet);
            Kit.Wire(verbs, "commandmentManager", commandments);
            // The pairs in the order VerbArray gives them their verbs.
            Verb[] order = { Verb.Produce, Verb.Consume, Verb.Migrate, Verb.Destroy, Verb.Distribute, Verb.Praise, Verb.War, Verb.Alliance, Verb.Trade };
            // verbsUIs holds one pair per verb in the listed order. Reordering the list changes
            // which verb each position of VerbArray receives.
            verbs.verbsUIs = order.Select(verb => VerbPair(verb, verbs.transform)).ToArray();

            NeedsPreview needs = Ui<NeedsPreview>("NeedsPreview", tablet);
            Kit.Wire(needs, "noNeedsParent", Kit.Label("NoNeeds", needs.transform, "No needs").gameObject);
            // There is one preview per value below Need.Count, named Need1, Need2 and so on. The
            // cast means Need.Count must be the last counted member of Need.
            NeedPreview[] previews = Enumerable.Range(1, (int)Need.Count).Select(i =>
            {
                NeedPreview preview = Ui<NeedPreview>("Need" + i, needs.transform);
                Kit.Wire(preview, "needText", Kit.Label("Text", preview.transform));
                Kit.Wire(preview, "alignmentImage", Kit.Image("Alignment", preview.transform));
                return preview;
            }).ToArray();
            Kit.Wire(needs, "allPreviews", previews);
            // Each preview gets a point: the point holder has as many children as there are
            // previews.
            Kit.Wire(needs, "points", Points("NeedsPoints", tablet, previews.Length));
            Kit.Wire(commandments, "needsPreview", needs);

            LikePreview like = Ui<LikePreview>("LikePreview", tablet);
            LikeCitiesPopup cities = Ui<LikeCitiesPopup>("Cities", like.transform);
            // The cities popup starts hidden. The three judgement buttons below toggle it for
            // their group.
            cities.gameObject.SetActive(false);
            Kit.Wire(cities, "targetCityButtonPrefab", CityButton.GetComponent<TargetCityButton>());
            Kit.Wire(like, "citiesPopup", cities);
            Judgement(like, "Like", like.ToggleLikeCitiesList);
            Judgement(like, "Indifferent", like.ToggleIndifferentCitiesList);
            Judgement(like, "Dislike", like.ToggleDislikeCitiesList);
            // The like preview has three groups (like, indifferent, dislike), so three points.
            Kit.Wire(like, "points", Points("LikePoints", tablet, 3));
            Kit.Wire(commandments, "likePreview", like);

            Kit.Wire(commandments, "creationHelper", Kit.Label("CreationHelper", tablet,
                "Pick a condition (who), a verb (what to do) and a word (to what), then proclaim.").gameObject);
            Kit.Wire(commandments, "currencyCostText", Kit.Label("Cost", tablet));
        }

        // A slot of the tablet: its background (image, button, WordSlot) holds the word's image;
        // the condition's also tells, in its tooltip and a mark, when no follower fits it.
        private static Image Slot(string name, Transform tablet, WordSlot.Type type, CommandmentManager commandments, Text sentence)
        {
            GameObject go = Kit.UiObj(name, tablet);
            Image background = go.AddComponent<Image>();
            go.AddComponent<Button>();
            WordSlot slot = go.AddComponent<WordSlot>();
            slot.type = type;
            slot.cmdManager = commandments;
            slot.text = sentence;
            // Only the action slot uses its own background as the word image. The condition and
            // target slots get a child "Word" image, which is what the manager's conditionImage
            // and targetImage refer to.
            slot.image = type == WordSlot.Type.Action ? background : Kit.Image("Word", go.transform);
            // Only the condition slot gets the tooltip and the "No follower fits" mark.
            if (type == WordSlot.Type.Condition)
            {
                go.AddComponent<Tooltip>();
                slot.unaffectedImage = Kit.Label("Unaffected", go.transform, "No follower fits").gameObject;
            }
            return background;
        }

        // A group of the like preview: a button that lists its cities, and their count.
        private static void Judgement(LikePreview like, string name, UnityAction toggleList)
        {
            Button group = Kit.Button(name, like.transform, name);
            group.onClick.AddListener(toggleList);
            // The group's name with its first letter lowered gives the field prefix. For example,
            // "Indifferent" gives indifferentParent and indifferentCountText, so each name must
            // match those fields on LikePreview.
            string field = char.ToLowerInvariant(name[0]) + name.Substring(1);
            Kit.Wire(like, field + "Parent", group.gameObject);
            Kit.Wire(like, field + "CountText", Kit.Label("Count", group.transform));
        }

        // A verb and its contradiction, each a button on its slot.
        private static VerbPairUI VerbPair(Verb verb, Transform verbs)
        {
            VerbPairUI pair = Ui<VerbPairUI>(verb.ToString(), verbs);
            // The pass with true builds the Do slot, with the button named after the verb. The
            // pass with false builds the Dont slot, with the button named after the verb that
            // Commandment.GetContradictionVerb returns.
            foreach (bool positive in new[] { true, false })
            {
                Image slot = Kit.Image(positive ? "Do" : "Dont", pair.transform);
                GameObject button = Kit.UiObj(positive ? verb.ToString() : Commandment.GetContradictionVerb(verb).ToString(), slot.transform);
                button.AddComponent<Image>();
                button.AddComponent<Button>();
                button.AddComponent<LocalizedTooltip>();
                button.AddComponent<CmdButton>();
                // The slots go to posParent and negParent, the buttons to posObject and negObject.
                // These follow the same true-then-false order.
                Kit.Wire(pair, positive ? "posParent" : "negParent", slot.gameObject);
                Kit.Wire(pair, positive ? "posObject" : "negObject", button);
            }
            return pair;
        }

        // A word of the tablet: image, button, tooltip and CmdButton (WordArray sets the rest).
        private static GameObject WordButton
        {
            get
            {
                // Prefabs.Ui takes a name and a setup callback that adds the parts. WordArray
                // receives this object as its wordPrefab.
                return Prefabs.Ui("WordButton", go =>
                {
                    go.AddComponent<Image>();
                    go.AddComponent<Button>();
                    go.AddComponent<LocalizedTooltip>();
                    go.AddComponent<CmdButton>();
                });
            }
        }

        // A button that selects its city; the city's name is its tooltip.
        private static GameObject CityButton
        {
            get
            {
                // CityButtonIn below builds the same parts directly under a parent, for the faith
                // screen's city entries.
                return Prefabs.Ui("TargetCityButton", go =>
                {
                    go.AddComponent<Image>();
                    TargetCityButton button = go.AddComponent<TargetCityButton>();
                    button.citySymbol = Kit.Image("Symbol", go.transform);
                    button.tooltip = go.AddComponent<Tooltip>();
                });
            }
        }

        // ---- The tablets of the proclaimed and the forgotten commandments ----

        private static TabletGUI BuildTablets(Transform window, Transform toggle, CommandmentManager commandments)
        {
            // The CommandmentTablet sits on the window itself and switches between the two lists
            // through the tabs.
            CommandmentTablet tablet = window.gameObject.AddComponent<CommandmentTablet>();
            Button activeTab = Tab("ActiveTab", window, "ACTIVE");
            Button forgottenTab = Tab("ForgottenTab", window, "FORGOTTEN");
            Kit.Wire(tablet, "activeButton", activeTab);
            Kit.Wire(tablet, "forgottenButton", forgottenTab);
            Kit.Wire(tablet, "activeButtonText", activeTab.GetComponentInChildren<Text>(true));
            // Each tab turns the other list off before turning its own on. Only one list shows at
            // a time, whichever was open before.
            activeTab.onClick.AddListener(() => { tablet.OpenForgottenTablet(false); tablet.OpenActiveTablet(true); });
            forgottenTab.onClick.AddListener(() => { tablet.OpenActiveTablet(false); tablet.OpenForgottenTablet(true); });
            Text none = Kit.Label("NoCommandment", window);
            Kit.Wire(tablet, "noCommandmentTextObject", none.gameObject);
            Kit.Wire(tablet, "noCommandmentText", none);

            // A mark on what opens each tablet, shown when a commandment changes while it is closed.
            TabletGUI active = TabletList("Active", window, false, Kit.Label("New", toggle, "new").gameObject);
            TabletGUI forgotten = TabletList("Forgotten", window, true, Kit.Label("New", forgottenTab.transform, "new").gameObject);
            Kit.Wire(tablet, "activeTabletParent", active.gameObject);
            Kit.Wire(tablet, "forgottenTabletParent", forgotten.gameObject);
            // The manager knows both lists: tablet for proclaimed commandments, deadTablet for
            // forgotten ones.
            Kit.Wire(commandments, "tablet", active);
            Kit.Wire(commandments, "deadTablet", forgotten);
            return active;
        }

        /// <summary>
        /// Both lists are built the same way; only the forgotten flag and the mark differ.
        /// </summary>
        private static TabletGUI TabletList(string name, Transform window, bool forgotten, GameObject notification)
        {
            // The mark starts hidden whatever object it was made on.
            notification.SetActive(false);
            GameObject go = Kit.UiObj(name, window);
            go.AddComponent<ScrollRect>();
            TabletGUI list = go.AddComponent<TabletGUI>();
            Kit.Wire(list, "forgotten", forgotten);
            Kit.Wire(list, "itemPrefab", TabletItem.GetComponent<TabletItem>());
            // The filter and sort dropdowns go straight to public fields, while the other parts
            // are wired by name.
            list.filterDropdown = Choice("Filter", go.transform, "All", "Followed", "Not followed");
            list.sortDropdown = Choice("Sort", go.transform, "Newest first", "Oldest first");
            // Items are created under their own child, apart from the dropdowns.
            Kit.Wire(list, "itemParent", Kit.UiObj("Items", go.transform).transform);
            Kit.Wire(list, "notification", notification);
            return list;
        }

        // A commandment on a tablet: its text, its life, and its buttons.
        private static GameObject TabletItem
        {
            get
            {
                return Prefabs.Ui("TabletItem", go =>
                {
                    TabletItem item = go.AddComponent<TabletItem>();
                    Kit.Wire(item, "text", Kit.Label("Text", go.transform));
                    Kit.Wire(item, "energyBar", Kit.Fill("Life", go.transform));
                    Kit.Wire(item, "highlight", Kit.Image("Highlight", go.transform).gameObject);
                    Kit.Wire(item, "condemnButton", Kit.Button("Condemn", go.transform, "Condemn"));
                    Kit.Wire(item, "historyButton", Kit.Button("History", go.transform, "History"));
                    // The cities button and the focus transform are public fields; the rest are
                    // wired by name.
                    item.followingCitiesPopupButton = Kit.Button("Cities", go.transform, "Cities");
                    item.generalFocus = go.transform;
                });
            }
        }

        // The history: a tablet for each change, an arrow before each but the first; it opens and
        // closes with its own object.
        private static void BuildHistoryTree(CommandmentHistoryTreeUI tree)
        {
            // History entries go under a Content child, so the Close button made below stays
            // outside the list.
            Kit.Wire(tree, "contentTransform", Kit.UiObj("Content", tree.transform).transform);
            Kit.Wire(tree, "tabletItemPrefab", HistoryItem.GetComponent<HistoryTabletItem>());
            Kit.Wire(tree, "arrowPrefab", Prefabs.Ui("HistoryArrow", go =>
            {
                HistoryTabletArrow arrow = go.AddComponent<HistoryTabletArrow>();
                // Each part gets its own arrow label, wired to conditionArrow, actionArrow and
                // targetArrow. The labels read "v condition", "v action" and "v target".
                foreach (string part in new[] { "condition", "action", "target" })
                {
                    Kit.Wire(arrow, part + "Arrow", Kit.Label(part, go.transform, "v " + part).gameObject);
                }
            }).GetComponent<HistoryTabletArrow>());
            Kit.TiedItem(tree.gameObject);
            Kit.Button("Close", tree.transform, "Close", tree.Close);
            // The tree starts hidden after its parts are wired. Its Close button calls tree.Close.
            tree.gameObject.SetActive(false);
        }

        private static GameObject HistoryItem
        {
            get
            {
                return Prefabs.Ui("HistoryTablet", go =>
                {
                    HistoryTabletItem item = go.AddComponent<HistoryTabletItem>();
                    Kit.Wire(item, "canvasGroup", go.AddComponent<CanvasGroup>());
                    Kit.Wire(item, "tabletBackground", go.AddComponent<Image>());
                    // A history entry draws its commandment with a CommandmentGUI built like the
                    // word tablet: the condition and target words are images inside their
                    // backgrounds, and the action is a single image.
                    CommandmentGUI gui = Ui<CommandmentGUI>("Commandment", go.transform);
                    gui.conditionBackground = Kit.Image("Condition", gui.transform);
                    gui.condition = Kit.Image("Word", gui.conditionBackground.transform);
                    gui.action = Kit.Image("Action", gui.transform);
                    gui.targetBackground = Kit.Image("Target", gui.transform);
                    gui.target = Kit.Image("Word", gui.targetBackground.transform);
                    Kit.Wire(item, "cmdGUI", gui);
                    Kit.Wire(item, "conditionBackground", gui.conditionBackground);
                    // The action image also serves as the entry's action background, as in the
                    // word tablet's action slot.
                    Kit.Wire(item, "actionBackground", gui.action);
                    Kit.Wire(item, "targetBackground", gui.targetBackground);
                    Kit.Wire(item, "condemnedObject", Kit.Label("Condemned", go.transform, "Condemned").gameObject);
                    Kit.Wire(item, "forgottenObject", Kit.Label("Forgotten", go.transform, "Forgotten").gameObject);
                });
            }
        }

        // ---- Influence and faith ----

        private static void BuildInfluenceAndFaith(Transform ui, Transform wordTablet, Transform tablet)
        {
            GodCurrency currency = UnityEngine.Object.FindObjectOfType<GodCurrency>();
            // The influence amount is shown on one label, given to GodCurrency as a one-item list.
            Kit.Wire(currency, "currentTexts", new List<Text> { Kit.Label("Influence", ui) });
            Kit.Label("GlobalFaithPercent", ui).gameObject.AddComponent<GlobalFaithPercentText>();

            // The notice of influence gained, spent or lacking: a banner that fades in and out.
            GodCurrencyNotification notification = Ui<GodCurrencyNotification>("GodCurrencyNotification", ui);
            GameObject banner = Kit.UiObj("Banner", notification.transform);
            // The banner is inactive while its CanvasGroupController is added and configured. Its
            // Awake then runs only when it is turned on again below, with enableDisableGameObject
            // and onByDefault already set.
            banner.SetActive(false);
            banner.AddComponent<CanvasGroup>();
            CanvasGroupController fade = banner.AddComponent<CanvasGroupController>();
            fade.enableDisableGameObject = true;
            fade.onByDefault = false;
            Kit.Wire(notification, "canvasGroupControl", fade);
            Kit.Wire(notification, "text", Kit.Label("Text", banner.transform));
            // The banner is turned back on here. With onByDefault false, the controller keeps it
            // faded out until there is a notice.
            banner.SetActive(true);
            Kit.Wire(notification, "popupParent", Kit.UiObj("Popups", notification.transform).transform);
            // The notice can also spawn inside either tablet, under a Notifications child made on
            // each.
            Kit.Wire(notification, "wordTabletSpawnParent", Kit.UiObj("Notifications", wordTablet).transform);
            Kit.Wire(notification, "cmdTabletSpawnParent", Kit.UiObj("Notifications", tablet).transform);
            // The popup that appears by the pointer has its own CanvasGroup and controller,
            // separate from the banner's.
            Kit.Wire(notification, "mouseNotifyPrefab", Prefabs.Ui("CurrencyPopup", go =>
            {
                go.AddComponent<CanvasGroup>();
                GodCurrencyNotificationPopup popup = go.AddComponent<GodCurrencyNotificationPopup>();
                Kit.Wire(popup, "canvasGroupControl", go.AddComponent<CanvasGroupController>());
                Kit.Wire(popup, "text", Kit.Label("Text", go.transform));
            }).GetComponent<GodCurrencyNotificationPopup>());

            // The global faith screen, one of the windows on the right.
            GameObject window = Kit.Panel("FaithPopup", ui);
            // The faith window is tied to an EscapeMenuItem, which is also what places it among
            // the right-hand windows.
            EscapeMenuItem item = Kit.TiedItem(window);
            FaithPopup faith = window.AddComponent<FaithPopup>();
            Toggle toggle = Kit.Opener("FaithToggle", ui, "Faith", window);
            Kit.Wire(faith, "toggle", toggle);
            Kit.Wire(faith, "rightWindows", Kit.RightWindow(item));
            Kit.Wire(faith, "_infoButton", Kit.Button("Info", window.transform, "?"));
            Kit.Wire(faith, "cityFollowerCountPrefab", Prefabs.Ui("CityFollowerCount", go =>
            {
                CityFollowerCountUI count = go.AddComponent<CityFollowerCountUI>();
                count.cityName = Kit.Label("Name", go.transform);
                // The city entry's button is built in place here rather than copied from the
                // city-button prefab, with the same image, symbol and tooltip.
                count.cityButton = CityButtonIn(go.transform);
            }).GetComponent<CityFollowerCountUI>());
            foreach (string field in new[] { "faithfulFollowersCount", "faithlessFollowersCount", "undecidedFollowersCount",
                "influenceFaithfulCount", "influenceFaithlessCount", "nextCycleRewardCount" })
            {
                // The field name with its first letter raised names the label. For example,
                // faithfulFollowersCount gets a label named FaithfulFollowersCount.
                Kit.Wire(faith, field, Kit.Label(char.ToUpperInvariant(field[0]) + field.Substring(1), window.transform));
            }
            foreach (string kind in new[] { "faithful", "faithless", "undecided" })
            {
                // Each kind gets its parent for city entries. For example, "faithful" makes
                // FaithfulCities and wires it to faithfulCityFollowerCountsParent.
                Kit.Wire(faith, kind + "CityFollowerCountsParent", Kit.UiObj(char.ToUpperInvariant(kind[0]) + kind.Substring(1) + "Cities", window.transform).transform);
            }
            // The GlobalFaith binding calls the popup's ToggleShow rather than flipping the opener
            // toggle.
            Kit.Bind("GlobalFaith", faith.ToggleShow);
        }

        private static TargetCityButton CityButtonIn(Transform parent)
        {
            GameObject go = Kit.UiObj("City", parent);
            go.AddComponent<Image>();
            TargetCityButton button = go.AddComponent<TargetCityButton>();
            button.citySymbol = Kit.Image("Symbol", go.transform);
            button.tooltip = go.AddComponent<Tooltip>();
            return button;
        }

        // ---- Associations ----

        private static void BuildAssociations(Transform ui)
        {
            // The popup of a new association: it plays, then a click sends it away.
            NewAssociationPopup popup = Ui<NewAssociationPopup>("NewAssociationPopup", ui);
            GameObject content = Kit.UiObj("Content", popup.transform);
            // The content starts hidden; the popup shows it when an association appears.
            content.SetActive(false);
            Kit.Wire(popup, "content", content);
            // The canvas is the one on the transform passed in. GetComponent gives null if that
            // transform has no Canvas.
            Kit.Wire(popup, "canvas", ui.GetComponent<Canvas>());
            Kit.Wire(popup, "canvasGroup", content.AddComponent<CanvasGroup>());
            Kit.Wire(popup, "mainHeaderText", Kit.Label("MainHeader", content.transform, "A new association"));
            Kit.Wire(popup, "headerText", Kit.Label("Header", content.transform));
            Kit.Wire(popup, "storyText", Kit.Label("Story", content.transform));
            foreach (string image in new[] { "left", "right", "middle" })
            {
                // "left", "right" and "middle" give children Left, Right and Middle, wired to
                // leftImage, rightImage and middleImage.
                Kit.Wire(popup, image + "Image", Kit.Image(char.ToUpperInvariant(image[0]) + image.Substring(1), content.transform));
            }
            // The curve holds at 1 from time 0 to time 1.
            Kit.Wire(popup, "animationCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));

            // The tree: a card for each word or verb that has associations, on two tabs, in a
            // window; the tree itself stays, so that cards are added while the window is closed.
            GameObject treeObject = Kit.UiObj("AssociationTree", ui);
            // Keeping the tree object inactive delays the AssociationTreeUI's Awake until its
            // fields and tints are set.
            treeObject.SetActive(false);
            AssociationTreeUI tree = treeObject.AddComponent<AssociationTreeUI>();
            GameObject window = Kit.UiObj("Window", treeObject.transform);
            // The window has its own inactive state, so it stays closed when the tree object is
            // turned on at the end. The opener controls only the window.
            window.SetActive(false);
            Kit.Opener("AssociationsToggle", ui, "Associations", window);
            EscapeMenuItem item = Kit.TiedItem(window);
            // Opening and closing the window through its EscapeMenuItem calls the tree's OnOpened
            // and OnClosed.
            UnityEvent opened = new UnityEvent();
            opened.AddListener(tree.OnOpened);
            Kit.Wire(item, "openEvent", opened);
            UnityEvent closed = new UnityEvent();
            closed.AddListener(tree.OnClosed);
            Kit.Wire(item, "closeEvent", closed);

            GameObject card = AssociationCard;
            Kit.Wire(tree, "wordCard", card.GetComponent<AssociationTreeObject>());
            // Word and verb cards come from the same card prefab; the tree tells them apart by
            // which field it uses.
            Kit.Wire(tree, "verbCard", card.GetComponent<AssociationTreeObject>());
            GameObject empty = Prefabs.Ui("EmptyCard", go => { });
            Kit.Wire(tree, "emptyCard", empty);
            Transform words = Kit.UiObj("Words", window.transform).transform;
            Transform verbs = Kit.UiObj("Verbs", window.transform).transform;
            // An empty place for each card there can be.
            for (int i = 0; i < WordHelper.AllValidWords.Count; i++)
            {
                UnityEngine.Object.Instantiate(empty, words).name = "EmptyCard";
            }
            // Enum.GetValues counts every named constant of Verb, including DontFlag and any other
            // flag members, so the verb grid gets that many empty places.
            for (int i = 0; i < Enum.GetValues(typeof(Verb)).Length; i++)
            {
                UnityEngine.Object.Instantiate(empty, verbs).name = "EmptyCard";
            }
            // The tree opens on the word tab: the verb content is hidden, the word content is not.
            verbs.gameObject.SetActive(false);
            Kit.Wire(tree, "wordContent", words);
            Kit.Wire(tree, "verbContent", verbs);
            Button wordTab = Tab("WordsTab", window.transform, "Words");
            Button verbTab = Tab("VerbsTab", window.transform, "Verbs");
            // Each tab shows its content, hides the other and tells the tree which tab is on and
            // which is off.
            wordTab.onClick.AddListener(() => { words.gameObject.SetActive(true); verbs.gameObject.SetActive(false); tree.WordTabChanged(true); tree.VerbTabChanged(false); });
            verbTab.onClick.AddListener(() => { words.gameObject.SetActive(false); verbs.gameObject.SetActive(true); tree.WordTabChanged(false); tree.VerbTabChanged(true); });
            Kit.Wire(tree, "wordButton", wordTab);
            Kit.Wire(tree, "verbButton", verbTab);
            // Two dialogs cover removing a card, one when enough currency is held and one when it
            // is not.
            Kit.Wire(tree, "removeCardDialogEnoughCurrency", MenuScenes.Dialog("RemoveDialog", window.transform));
            Kit.Wire(tree, "removeCardDialogNotEnoughCurrency", MenuScenes.Dialog("CannotRemoveDialog", window.transform));
            // Its tints come from values.txt before it wakes.
            Kit.AutoWire(treeObject);
            // Turning the tree object on runs its Awake with everything above in place. The window
            // under it stays hidden.
            treeObject.SetActive(true);
        }

        // A card: the word or verb, up to two associations (each with its story as tooltip), and
        // the button that forgets them.
        private static GameObject AssociationCard
        {
            get
            {
                return Prefabs.Ui("AssociationCard", go =>
                {
                    AssociationTreeObject card = go.AddComponent<AssociationTreeObject>();
                    Kit.Wire(card, "background", go.AddComponent<Image>());
                    // UIObject is a private nested type of AssociationTreeObject, reached by name.
                    // If it is renamed or made public, part is null and CreateInstance throws.
                    Type part = typeof(AssociationTreeObject).GetNestedType("UIObject", BindingFlags.NonPublic);
                    string[] names = { "Main", "First", "Second" };
                    for (int i = 0; i < names.Length; i++)
                    {
                        GameObject main = Kit.UiObj(names[i], go.transform);
                        // Passing true allows a non-public constructor. Each pass makes a separate
                        // data object for one part of the card.
                        object data = Activator.CreateInstance(part, true);
                        Kit.Wire(data, "mainObject", main);
                        Kit.Wire(data, "objectImage", main.AddComponent<Image>());
                        Kit.Wire(data, "objectText", Kit.Label("Text", main.transform));
                        Kit.Wire(data, "tooltip", main.AddComponent<Tooltip>());
                        Kit.Wire(data, "highLight", Kit.Label("New", main.transform, "new").gameObject);
                        // Main, First and Second go to object1, object2 and object3 in that order.
                        Kit.Wire(card, "object" + (i + 1), data);
                        // Only the main part shows at first. The association parts are turned on
                        // when the card has associations.
                        main.SetActive(i == 0);
                    }
                    card.forgetButton = Kit.Button("Forget", go.transform, "Forget");
                });
            }
        }

        // ---- The word tree ----

        private static void BuildWordTree(Transform ui)
        {
            GameObject window = Kit.Panel("WordTree", ui);
            WordTreeUI tree = window.AddComponent<WordTreeUI>();
            Kit.Wire(tree, "toggles", new[] { Kit.Opener("WordTreeToggle", ui, "Word tree", window) });
            Kit.Wire(tree, "itemUIPrefab", WordTreeItem);
            // The tree has four tiers, Tier0 to Tier3, in the window.
            Kit.Wire(tree, "tierParents", Enumerable.Range(0, 4).Select(i => Kit.UiObj("Tier" + i, window.transform).transform).ToArray());
            // The random button is created with an empty caption. Its Text is handed to the tree
            // as randomButtonText.
            Button random = Kit.Button("Random", window.transform, string.Empty, tree.OnUnlockRandomWordButtonPressed);
            Kit.Wire(tree, "randomButton", random);
            Kit.Wire(tree, "randomButtonText", random.GetComponentInChildren<Text>(true));
            Kit.Wire(tree, "confirmDialog", MenuScenes.Dialog("ConfirmDialog", window.transform));
            Kit.Wire(tree, "messageDialog", MenuScenes.Dialog("MessageDialog", window.transform));
            // It closes the world overview (WorldScreens) as it opens.
            Kit.Wire(tree, "worldOverviewUI", UnityEngine.Object.FindObjectOfType<WorldOverviewUI>(true));
        }

        // A word of the tree: its icon, its cost while locked, a mark once unlocked; a click asks to buy it.
        private static GameObject WordTreeItem
        {
            get
            {
                return Prefabs.Ui("WordTreeItem", go =>
                {
                    WordTreeItemUI item = go.AddComponent<WordTreeItemUI>();
                    Kit.Wire(item, "backgroundImage", go.AddComponent<Image>());
                    Button button = go.AddComponent<Button>();
                    // The click is added as a persistent listener naming OnButtonPress. A listener
                    // added with AddListener is not serialized, so copies made from this prefab
                    // would not keep it.
                    EngineHost.AddPersistentListener(button.onClick, item, "OnButtonPress");
                    Kit.Wire(item, "tooltip", go.AddComponent<Tooltip>());
                    Kit.Wire(item, "icon", Kit.Image("Icon", go.transform));
                    // The cost label lives under its own object, so costObject can hide the cost
                    // as a whole.
                    GameObject cost = Kit.UiObj("Cost", go.transform);
                    Kit.Wire(item, "costObject", cost);
                    Kit.Wire(item, "costText", Kit.Label("Text", cost.transform));
                    Kit.Wire(item, "unlockedObject", Kit.Label("Unlocked", go.transform, "Unlocked").gameObject);
                });
            }
        }
    }
}
