using TechTree;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The tech tree's part of the world scene: the teachings window (TechTreeTaskUI), whose rows
    /// pay a completed task's points, and the book of learning (TechTreeManagerUI), where the
    /// points unlock techs; the menubar's teachings toggle and book button, each with its badge
    /// (the manager's notifiers), and the TechTree key.
    /// </summary>
    public static class WorldTechTree
    {
        private static TaskUI taskPrefab;
        private static GameObject treePrefab, layoutPrefab, spacingPrefab, linePrefab, activeInsightPrefab, highlightPrefab;
        private static TechUI wordPrefab, minorPrefab, majorPrefab;

        public static void Build(Transform ui, TechTreeManager techTree)
        {
            // The highlight around the techs that the points can unlock.
            ObjectHighlighter highlighter = Kit.Add<ObjectHighlighter>("ObjectHighlighter");
            highlighter.tag = ObjectHighlighter.TAG;
            Kit.Wire(highlighter, "highlightPrefab", highlightPrefab = highlightPrefab ?? EngineHost.BuildAsset(() => Kit.Image("Highlight", null).gameObject));

            GameObject menubar = Kit.UiObj("Menubar", ui);
            Toggle teachingsToggle = Kit.Toggle("Teachings", menubar.transform, "Teachings");
            Kit.Wire(techTree, "completedTaskNotifier", Badge(teachingsToggle.transform));
            TechTreeManagerUI book = BuildBook(ui, techTree);
            Button bookButton = Kit.Button("BookOfLearning", menubar.transform, "Book of learning", book.ToggleWindowOpen);
            Kit.Wire(techTree, "techPointsAvailableNotification", Badge(bookButton.transform));
            Kit.Bind("TechTree", book.ToggleWindowOpen);

            TechTreeTaskUI teachings = BuildTeachings(ui);
            teachings.tasksMenubarToggle = teachingsToggle;
            teachingsToggle.onValueChanged.AddListener(teachings.gameObject.SetActive);
        }

        // A badge that counts what waits (Notifier), hidden while there is nothing.
        private static Notifier Badge(Transform parent)
        {
            Notifier notifier = Kit.UiObj("Notifier", parent).AddComponent<Notifier>();
            GameObject badge = Kit.Image("Badge", notifier.transform).gameObject;
            Kit.Wire(notifier, "badge", badge);
            Kit.Wire(notifier, "countText", Kit.Label("Count", badge.transform));
            badge.SetActive(false);
            return notifier;
        }

        /// <summary>
        /// The teachings window, hidden until its toggle is on: a tab for each task category (the
        /// last one opens once a task was collected), and under the scroll view's content a panel
        /// for each category, whose child 0 takes the permanent and temporary tasks, child 1 the
        /// others and the last child the collected ones.
        /// </summary>
        private static TechTreeTaskUI BuildTeachings(Transform ui)
        {
            GameObject window = Kit.UiObj("Teachings", ui);
            window.SetActive(false);
            TechTreeTaskUI teachings = window.AddComponent<TechTreeTaskUI>();
            teachings.toggleGroup = Kit.UiObj("Tabs", window.transform).AddComponent<ToggleGroup>();
            teachings.tasksScrollRect = Kit.UiObj("Scroll", window.transform).AddComponent<ScrollRect>();
            teachings.tasksContent = (RectTransform)Kit.UiObj("Content", teachings.tasksScrollRect.transform).transform;
            teachings.taskUIPrefab = taskPrefab = taskPrefab ?? EngineHost.BuildAsset(TaskRow);
            Kit.Wire(teachings, "aquiredPointsText", Kit.Label("Points", window.transform));
            Kit.Wire(teachings, "_infoButton", Kit.Button("Info", window.transform, "?"));

            string[] categories = { "Practical", "Spiritual", "Dedication", "Ascendance" };
            for (int i = 0; i < categories.Length; i++)
            {
                Toggle tab = Kit.Toggle(categories[i], teachings.toggleGroup.transform, categories[i], i == 0);
                tab.group = teachings.toggleGroup;
                tab.interactable = i < categories.Length - 1;
                GameObject panel = Kit.UiObj(categories[i], teachings.tasksContent);
                foreach (string list in new[] { "Current", "Optional", "Collected" })
                {
                    Kit.UiObj(list, panel.transform);
                }
                panel.SetActive(i == 0);
                tab.onValueChanged.AddListener(panel.SetActive);
                Kit.Wire(teachings, categories[i].ToLowerInvariant() + "Content", panel.transform);
                Kit.Wire(teachings, categories[i].ToLowerInvariant() + "Notifier", Badge(tab.transform));
            }
            return teachings;
        }

        // One task of the teachings window, with the button that collects its points.
        private static TaskUI TaskRow()
        {
            TaskUI row = Kit.UiObj("TaskUI", null).AddComponent<TaskUI>();
            Kit.Wire(row, "titleText", Kit.Label("Title", row.transform));
            Kit.Wire(row, "descriptionText", Kit.Label("Description", row.transform));
            Kit.Wire(row, "progressText", Kit.Label("Progress", row.transform));
            Kit.Wire(row, "rewardText", Kit.Label("Reward", row.transform));
            Kit.Wire(row, "collect", Kit.Button("Collect", row.transform, "Collect"));
            Kit.Wire(row, "tutorialCollectFocus", Kit.UiObj("TutorialFocus", row.transform));
            return row;
        }

        /// <summary>
        /// The book of learning: its child 0 is the window, hidden until opened, with the tech
        /// points, the scroll view's content that takes a tree's view for each tree, the active
        /// insights (major ones before the minor title, minor ones after), the unlock dialog and
        /// the overlays shown over the tech the pointer is on.
        /// </summary>
        private static TechTreeManagerUI BuildBook(Transform ui, TechTreeManager techTree)
        {
            GameObject root = Kit.UiObj("BookOfLearning", ui);
            TechTreeManagerUI book = root.AddComponent<TechTreeManagerUI>();
            GameObject window = Kit.UiObj("Window", root.transform);
            book.techTree = techTree;
            Kit.Wire(book, "windowParent", window);
            Kit.Label("TechPointsTitle", window.transform, "Tech points");
            book.techPoints = Kit.Label("TechPoints", window.transform);
            ScrollRect scroll = Kit.UiObj("Scroll", window.transform).AddComponent<ScrollRect>();
            book.treeScrollViewContent = (RectTransform)Kit.UiObj("Content", scroll.transform).transform;

            GameObject insights = Kit.UiObj("ActiveInsights", window.transform);
            book.bonusLayoutContent = insights.transform;
            Kit.Label("MajorTitle", insights.transform, "Major insights");
            Kit.Wire(book, "noMajor", Kit.Label("NoMajor", insights.transform, "None yet").gameObject);
            Kit.Label("MinorTitle", insights.transform, "Minor insights");
            Kit.Wire(book, "noMinor", Kit.Label("NoMinor", insights.transform, "None yet").gameObject);

            book.unlockTechDialog = MenuScenes.Dialog("UnlockDialog", window.transform);
            book.techUIOverlayWord = Overlay("WordOverlay", window.transform);
            book.techUIOverlayInsightMinor = Overlay("MinorInsightOverlay", window.transform);
            book.techUIOverlayInsightMajor = Overlay("MajorInsightOverlay", window.transform);
            book.greyscaleMaterial = new Material(Shader.Find("Standard"));
            Kit.Wire(book, "_infoButton", Kit.Button("Info", window.transform, "?"));
            Kit.Wire(book, "_infoPageName", "BookOfLearning");
            book.addPointButton = Kit.UiObj("AddPoint", window.transform);
            Kit.Button("Close", window.transform, "Close", book.ToggleWindowOpen);

            BuildBookPrefabs();
            book.treeUIPrefab = treePrefab;
            book.treeNodeLayoutParentPrefab = layoutPrefab;
            book.treeNodeWordItemUISpacing = spacingPrefab;
            book.treeNodeWordItemUIPrefab = wordPrefab;
            book.treeNodeMinorInsigthItemUIPrefab = minorPrefab;
            book.treeNodeMajorInsightItemUIPrefab = majorPrefab;
            Kit.Wire(book, "linePrefab", linePrefab);
            Kit.Wire(book, "activeBonusItemPrefab", activeInsightPrefab);
            window.SetActive(false);
            return book;
        }

        private static TechUIOverlay Overlay(string name, Transform parent)
        {
            TechUIOverlay overlay = Kit.UiObj(name, parent).AddComponent<TechUIOverlay>();
            overlay.background = Kit.Image("Background", overlay.transform);
            overlay.icon = Kit.Image("Icon", overlay.transform);
            overlay.banner = Kit.Image("Banner", overlay.transform);
            overlay.bannerText = Kit.Label("Text", overlay.banner.transform);
            overlay.description = Kit.Image("Description", overlay.transform);
            overlay.descriptionText = Kit.Label("Text", overlay.description.transform);
            overlay.gameObject.SetActive(false);
            return overlay;
        }

        // The book's prefabs: a tree's view (its child 0 takes the tree's nodes, one layout each),
        // a node's layout, the spacing between two techs of a node, the techs of each kind, a line
        // between techs and an entry of the active insights.
        private static void BuildBookPrefabs()
        {
            if (treePrefab != null)
            {
                return;
            }
            EngineHost.BuildAsset(() =>
            {
                treePrefab = Kit.UiObj("Tree", null);
                Kit.UiObj("Nodes", treePrefab.transform);
                layoutPrefab = Kit.UiObj("Layout", null);
                spacingPrefab = Kit.UiObj("Spacing", null);
                wordPrefab = Tech("Word");
                minorPrefab = Tech("MinorInsight");
                majorPrefab = Tech("MajorInsight");

                TechLine line = Kit.Image("TechLine", null).gameObject.AddComponent<TechLine>();
                Kit.Wire(line, "image", line.GetComponent<Image>());
                linePrefab = line.gameObject;

                ActiveInsightUI insight = Kit.UiObj("ActiveInsight", null).AddComponent<ActiveInsightUI>();
                Kit.Wire(insight, "icon", Kit.Image("Icon", insight.transform));
                Kit.Wire(insight, "nameText", Kit.Label("Name", insight.transform));
                Kit.Wire(insight, "descriptionText", Kit.Label("Description", insight.transform));
                activeInsightPrefab = insight.gameObject;
                return treePrefab;
            });
        }

        private static TechUI Tech(string name)
        {
            TechUI tech = Kit.UiObj(name, null).AddComponent<TechUI>();
            tech.backgroundImage = Kit.Image("Background", tech.transform);
            tech.iconImage = Kit.Image("Icon", tech.transform);
            tech.banner = Kit.Image("Banner", tech.transform);
            tech.bannerText = Kit.Label("Text", tech.banner.transform);
            tech.unlockButton = Kit.Button("Unlock", tech.transform, "Unlock");
            return tech;
        }
    }
}
