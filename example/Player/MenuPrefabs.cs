using System.Collections.Generic;
using System.Reflection;
using HistoryEvents;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The prefabs that the menu and end screen instantiate, and the assets they read besides the
    /// ...Values ones: the chronicle's icons and the story's sentence lists. Art is a blank
    /// placeholder; so are the story's sentences (each list holds its own name).
    /// </summary>
    public static class MenuPrefabs
    {
        /// <summary>One entry of the graveyard's list (GraveyardMenuButton).</summary>
        public static GraveyardMenuButton GraveyardButton()
        {
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.UiObj("Chronicle", null);
                GraveyardMenuButton entry = go.AddComponent<GraveyardMenuButton>();
                entry.heading = Kit.Label("Heading", go.transform, "Chronicle {0}");
                GameObject name = Kit.Input("Name", go.transform).gameObject;
                entry.title = name.AddComponent<FilteredInputField>();
                entry.statistics = Kit.Label("Statistics", go.transform, "{0} followers, {1} cities, played {2}, {3} cycles");
                entry.screenshot = Kit.UiObj("Screenshot", go.transform).AddComponent<RawImage>();
                entry.loadButton = Kit.Button("Load", go.transform, "Open");
                entry.deleteButton = Kit.Button("Delete", go.transform, "Delete");
                entry.faders = new List<CanvasRenderer> { entry.statistics.canvasRenderer, entry.deleteButton.GetComponent<Image>().canvasRenderer };
                entry.expander = (RectTransform)go.transform;
                return entry;
            });
        }

        /// <summary>One history event on the end screen's time spiral.</summary>
        public static HistoryEventButton HistoryEventButton()
        {
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.UiObj("HistoryEvent", null);
                go.AddComponent<Image>();
                go.AddComponent<Button>();
                HistoryEventButton button = go.AddComponent<HistoryEventButton>();
                Kit.Wire(button, "historyEventIcons", HistoryEventIcons());
                Kit.Wire(button, "icon", Kit.Image("Icon", go.transform));
                Kit.Wire(button, "selection", Kit.Image("Selection", go.transform));
                return button;
            });
        }

        /// <summary>A filter toggle of the end screen's chronicle, one per event icon.</summary>
        public static HistoryEventTypeToggler FilterToggle()
        {
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.UiObj("Filter", null);
                go.AddComponent<Toggle>().isOn = true;
                HistoryEventTypeToggler toggler = go.AddComponent<HistoryEventTypeToggler>();
                Kit.Wire(toggler, "icon", Kit.Image("Icon", go.transform));
                go.AddComponent<Tooltip>();
                go.AddComponent<LocalizedTooltip>();
                return toggler;
            });
        }

        /// <summary>A chunk of the time spiral.</summary>
        public static GameObject SpiralChunk()
        {
            return EngineHost.BuildAsset(() => Kit.Obj("Chunk"));
        }

        /// <summary>
        /// The history event icons, one per event type in the order of EventType. Types that the
        /// chronicle filters together share an icon; each icon's first type is one the filter knows.
        /// </summary>
        public static HistoryEventIcons HistoryEventIcons()
        {
            HistoryEventIcons icons = Assets.Get<HistoryEventIcons>();
            // The asset's placeholders are one apiece; the chronicle's filters want them shared by group.
            if (icons.sprites.Count != (int)EventType.Count)
            {
                icons.sprites.Clear();
                Dictionary<string, Sprite> shared = new Dictionary<string, Sprite>();
                for (EventType type = 0; type < EventType.Count; type++)
                {
                    string group = IconGroup(type);
                    Sprite sprite;
                    if (!shared.TryGetValue(group, out sprite))
                    {
                        sprite = Kit.Blank(group);
                        shared[group] = sprite;
                    }
                    icons.sprites.Add(sprite);
                }
            }
            return icons;
        }

        private static string IconGroup(EventType type)
        {
            switch (type)
            {
                case EventType.CommandmentProclaimed:
                case EventType.CommandmentForgotten:
                case EventType.CommandmentConverted:
                    return "Commandment";
                case EventType.CityBuilt:
                    return "CityBuilt";
                case EventType.CityRebuilt:
                    return "CityRebuilt";
                case EventType.CityRazed:
                    return "CityRazed";
                case EventType.FollowerActivity:
                case EventType.FollowerDeath:
                    return "Follower";
                case EventType.DoctrineDominance:
                    return "Doctrine";
                case EventType.War:
                    return "War";
                default:
                    return "Event";
            }
        }

        /// <summary>The story's sentences: each list left empty holds one placeholder, its own name.</summary>
        public static StoryBuilderSentences StorySentences()
        {
            StoryBuilderSentences sentences = Assets.Get<StoryBuilderSentences>();
            foreach (FieldInfo field in typeof(StoryBuilderSentences).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                string[] list = field.GetValue(sentences) as string[];
                if (field.FieldType == typeof(string[]) && (list == null || list.Length == 0))
                {
                    field.SetValue(sentences, new[] { "(" + field.Name + ")" });
                }
            }
            return sentences;
        }

        private static CustomGameDifficultyValues standard, easy, hard;

        /// <summary>The custom game page's presets, from values.txt: standard, then easy and hard.</summary>
        public static CustomGameDifficultyValues Standard
        {
            get { return standard ?? (standard = Assets.New<CustomGameDifficultyValues>("CustomGameStandard")); }
        }

        public static CustomGameDifficultyValues[] EasyHard
        {
            get
            {
                return new[]
                {
                    easy ?? (easy = Assets.New<CustomGameDifficultyValues>("CustomGameEasy")),
                    hard ?? (hard = Assets.New<CustomGameDifficultyValues>("CustomGameHard"))
                };
            }
        }
    }
}
