/*
 * Runs the end-of-game chronicle screen, where history events that pass the icon-type filter
 * toggles become buttons on a spiral, and one selected index drives the spiral offset, the
 * overview panel, the chronicler's speech text and the scrollbar. Awake creates one filter toggle
 * per distinct non-null icon sprite. OnEnable reads which toggles are on, builds the buttons
 * through PopulateHistorySpiral, and routes the scrollbar, mouse wheel, button clicks and toggles
 * into SelectHistoryEventByIndex or FilterSprite. OnDisable removes the scrollbar, wheel and
 * toggle listeners again. A selection replaces Offset with a timed interpolation closure, and
 * Update samples that closure every frame to set spiral.offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Behaviors;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = System.Random;

public class EndScreenChroniclerScreen : MonoBehaviour
{
    /// <summary>
    /// Index into HistoryEventButtons of the selected event, and also the spiral offset that
    /// selection rotates towards.
    /// </summary>
    public int SelectedIndex { get; private set; }

    public ChroniclerAnimator chronicler;
    public SpiralChunks       spiral;

    public ScrollbarCustom scrollbar;

    public HistoryEventIcons historyEventIcons;

    [Space]
    public HistoryEventOverview historyEventOverview;

    public                CanvasGroupController chroniclerSpeechBubble;
    public                Text                  chroniclerSpeechText;


    [Space]
    public HistoryEventButton historyEventButtonPrefab;
    public Transform          historyEventButtonsParent;

    [Space]
    public float mouseScrollMultiplier = 1.0f;
    public float spiralRotationTime    = 1.0f;

    public     AnimationCurve spiralRotationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
    /// <summary>
    /// Sampled by Update every frame to drive spiral.offset, and swapped for a new StartRotation
    /// closure on each selection change.
    /// </summary>
    public Func<float>        Offset { get; private set; }

    [Space]
    public Toggle            filterAllToggle;
    public HistoryEventTypeToggler filterTogglesPrefab;
    public Transform filterTogglesParent;
    public List<HistoryEventTypeToggler>     FilterToggles{ get; private set; }
    public List<HistoryEventButton>     HistoryEventButtons{ get; private set; }
    private HistoryEvents.HistoryEvent[] historyEvents;
    /// <summary>
    /// Lazily creates an empty array, so reading this before anything is assigned gives zero events
    /// instead of null.
    /// </summary>
    public  HistoryEvents.HistoryEvent[] HistoryEvents { get => historyEvents ?? (historyEvents = Memory.NewArray<HistoryEvents.HistoryEvent>(0)); set => historyEvents = value; }

    public readonly Events.Event<float>              OnMouseScrolled                  = Memory.New<Events.Event<float>>();
    public readonly Events.Event<HistoryEventButton> OnAnyHistoryEventButtonClicked = Memory.New<Events.Event<HistoryEventButton>>();
    public List<Sprite> FilteredSprites { get; private set; }

    private void Awake()
    {
        HistoryEventButtons = Memory.New<List<HistoryEventButton>>();

        // Until the first selection, Update writes the spiral's own offset back to it, so the
        // spiral does not move.
        Offset = () => spiral.offset;

        // The cast truncates, so an offset of 2.7 starts the selection at 2.
        SelectedIndex = (int) spiral.offset;

        // Distinct merges event types that share one sprite into one toggle. The tooltip key comes
        // from the first event type using that sprite, and a type missing from
        // EventTypeSortingLocalizationKeySuffix throws here.
        FilterToggles = historyEventIcons.sprites.Where(s => s != null).Distinct().Select(sprite =>
        {
            var instance = Instantiate(filterTogglesPrefab, filterTogglesParent);
            instance.Sprite = sprite;
            var tooltip = instance.GetComponent<LocalizedTooltip>();
            var choice =  historyEventIcons.SpriteEventType(sprite);
            tooltip.localizedKey = choice.Select(EventTypeSortingLocalizationKey).ValueOr(string.Empty);

            return instance;
        }).ToList();
    }

    public const string EventTypeSortingLocalizationKeyPrefix = "TOOLTIP_SORTING_";
    /// <summary>
    /// Groups event types into sorting categories, so TradeEnded and RainSeasonStarted both give
    /// "EVENTS" and War gives "WAR". Any type not listed throws through
    /// Error.ThrowNotImplementedException.
    /// </summary>
    public static string EventTypeSortingLocalizationKeySuffix(HistoryEvents.EventType type) => type == global::HistoryEvents.EventType.NoType
                                                                                                    || type == global::HistoryEvents.EventType.GameStart
                                                                                                    || type == global::HistoryEvents.EventType.NewCycleFaith
                                                                                                    || type == global::HistoryEvents.EventType.AllianceFormed
                                                                                                    || type == global::HistoryEvents.EventType.TradeEstablished
                                                                                                    || type == global::HistoryEvents.EventType.TradeEnded
                                                                                                    || type == global::HistoryEvents.EventType.WordDiscovered
                                                                                                    || type == global::HistoryEvents.EventType.NewIsland
                                                                                                    || type == global::HistoryEvents.EventType.RainSeasonStarted
                                                                                                    || type == global::HistoryEvents.EventType.RainSeasonEnded
                                                                                                    || type == global::HistoryEvents.EventType.DrySeasonStarted
                                                                                                    || type == global::HistoryEvents.EventType.DrySeasonEnded
                                                                                                    || type == global::HistoryEvents.EventType.CityRenamed          ? "EVENTS"
                                                                                                                           : type == global::HistoryEvents.EventType.CommandmentProclaimed
                                                                                                                          || type == global::HistoryEvents.EventType.CommandmentForgotten
                                                                                                                          || type == global::HistoryEvents.EventType.CommandmentConverted
                                                                                                                                                                    ? "PROCLAIMED_COMMANDMENTS"
                                                                                                                                                                    : type == global::HistoryEvents.EventType.CityBuilt
                                                                                                                                                                        ? "FOUNDED_CITY"
                                                                                                                                                                        : type == global::HistoryEvents.EventType.CityRebuilt
                                                                                                                                                                            ? "REFOUNDED_CITY"
                                                                                                                                                                            : type == global::HistoryEvents.EventType.CityRazed
                                                                                                                                                                                ? "FALLEN_CITY"
                                                                                                                                                                                : type == global::HistoryEvents.EventType.FollowerActivity
                                                                                                                                                                                    ? "FOLLOWER_ACTIONS"
                                                                                                                                                                                    : type == global::HistoryEvents.EventType.DoctrineDominance ? "DOCTRINE"
                                                                                                                                                                                    : type == global::HistoryEvents.EventType.War               ? "WAR"
                                                                                                                                                                                                                                        : Error.ThrowNotImplementedException<string>($"EventTypeSortingLocalizationSuffix({type})");
    /// <summary>
    /// For example, CityBuilt yields "TOOLTIP_SORTING_FOUNDED_CITY".
    /// </summary>
    public static                  string EventTypeSortingLocalizationKey(HistoryEvents.EventType type)       => $"{EventTypeSortingLocalizationKeyPrefix}{EventTypeSortingLocalizationKeySuffix(type)}";
    void OnEnable()
    {
        spiral.gameObject.SetActive(true);

        // Snapshot of the toggles that are on at enable time. FilterSprite keeps the list in step
        // with later toggle changes.
        FilteredSprites = FilterToggles.Where(t=>t.Toggle.isOn).Select(t=>t.Sprite).ToList();
        this.filterAllToggle.onValueChanged.AddListener(value =>
        {
            // Each change fires that toggle's listener from the end of OnEnable, so FilterSprite,
            // and with it a full rebuild, runs once per toggle that changes.
            FilterToggles.ForEach(t=>t.Toggle.isOn=value);
        });
        PopulateHistorySpiral();

        if(HistoryEventButtons.Count == 0)
        {
            chronicler.Idle();
        }else
        {
            // Selecting index 0 does nothing when SelectedIndex is already 0, so the highlight,
            // text and overview below are set explicitly.
            chronicler.Salute();
            chronicler.SetSaluteCompelte(true);
            SelectHistoryEventByIndex(0);
            var selectedButton = HistoryEventButtons[SelectedIndex];
            selectedButton.EnableSelection(unity: false);
            chroniclerSpeechText.text = selectedButton.historyEvent.text;
            // Hides the panel instantly and then fades it in over one second, so it animates in
            // even if it was visible before.
            historyEventOverview.ShowInstant(isVisible: false);
            historyEventOverview.SetHistoryEvent(selectedButton.historyEvent);
            historyEventOverview.Show(isVisible:true,time:1.0f);
        }

        // Maps the 0..1 scrollbar value onto the spiral's maximum offset, so 0.5 with a maximum of
        // 8 selects index 4.
        scrollbar.onValueChanged.AddListener(value => SelectHistoryEventByIndex(Mathf.RoundToInt(value * spiral.OffsetInterval.max)));

        OnMouseScrolled.AddListener(value =>
        {
            if(HistoryEvents.Length > 1)
            {
                // Adds the scaled wheel delta to the index and rounds. From index 3, a delta of
                // 0.3 rounds back to 3 and changes nothing, while 0.6 moves to 4.
                SelectHistoryEventByIndex(Mathf.RoundToInt(SelectedIndex + value));

                // valueNoCallback moves the handle without re-firing the scrollbar listener above.
                // For example, index 4 over an interval of 0..8 gives 0.5.
                scrollbar.valueNoCallback = SelectedIndex / (spiral.OffsetInterval.max - spiral.OffsetInterval.min);
            }
        });

        OnAnyHistoryEventButtonClicked.AddListener(clickedButton =>
        {
            // Pairs each button with its position to find the clicked one's index. If the button
            // is not in the list, the Option is empty and nothing happens.
            HistoryEventButtons
                      .Zip(Enumerable.Range(0, HistoryEventButtons.Count), Smooth.Algebraics.Tuple.Create)
                      .Find(tuple => tuple._1 == clickedButton)
                      .Select(tuple => tuple._2)
                      .Do(index =>
                          {
                              SelectHistoryEventByIndex(index);

                              scrollbar.valueNoCallback = index / (spiral.OffsetInterval.max - spiral.OffsetInterval.min);
                          });
        });
        // Each toggle adds or removes its own sprite from the filter and rebuilds the spiral.
        FilterToggles.ForEach(toggle => { toggle.Toggle.onValueChanged.AddListener(condition => { FilterSprite(toggle.Sprite,condition); }); });
    }

    void OnDisable()
    {
        spiral.gameObject.SetActive(false);

        scrollbar.onValueChanged.RemoveAllListeners();
        OnMouseScrolled.RemoveAllListeners();
        filterAllToggle.onValueChanged.RemoveAllListeners();
        FilterToggles.ForEach(t=>t.Toggle.onValueChanged.RemoveAllListeners());
    }

    void PopulateHistorySpiral()
    {
        // Records whether the list was empty before the rebuild, so the visibility change below
        // runs only on a transition between empty and non-empty.
        var firstEvents = HistoryEventButtons.Count == 0;
        HistoryEventButtons.ForEach(b =>
        {
            b.Button.onClick.RemoveAllListeners();

            // Old buttons are destroyed rather than reused, so each rebuild instantiates every
            // visible event again.
            Destroy(b.gameObject);
        });
        HistoryEventButtons.Clear();

        // Keeps only the events whose type's sprite is filtered in, in HistoryEvents order.
        // GetSprite indexes by enum value, so every event type needs a slot in the icon list.
        HistoryEventButtons = HistoryEvents.Where(e => FilteredSprites.Contains(historyEventIcons.GetSprite(e.type))).Select(e =>
        {
            var historyEventButton = Instantiate(historyEventButtonPrefab, historyEventButtonsParent);
            historyEventButton.historyEvent = e;
            historyEventButton.SetHistoryEventType(e.type);
            historyEventButton.name = "HistoryEvent";
            historyEventButton.transform.localScale = Vector3.one;

            return historyEventButton;
        }).ToList();

        // Every button raises the shared click event with itself, and the OnEnable listener turns
        // that into an index.
        HistoryEventButtons.ForEach(b => { b.Button.onClick.AddListener(() => { OnAnyHistoryEventButtonClicked.Invoke(b); }); });

        UpdateHistoryEventList(HistoryEventButtons);
        spiral.SetOverlayButtons(HistoryEventButtons);
        // Going from some buttons to none hides the panel and bubble and idles the chronicler,
        // while going from none to some shows them and starts talking. Other cases leave
        // visibility as it is.
        if (!firstEvents && HistoryEventButtons.Count == 0)
        {
            historyEventOverview.Show(isVisible:false,time:spiralRotationTime);
            chroniclerSpeechBubble.Hide(spiralRotationTime);
            chronicler.Idle();
        }else if (firstEvents && HistoryEventButtons.Count > 0)
        {
            historyEventOverview.Show(isVisible:true,time:spiralRotationTime);
            chroniclerSpeechBubble.Show(spiralRotationTime);
            chronicler.Talk();
        }
    }


    void UpdateHistoryEventList(List<HistoryEventButton> historyEvents)
    {
        HistoryEventButtons           = historyEvents;
        // One scrollbar step per button, so the handle snaps to whole events.
        scrollbar.numberOfSteps = historyEvents.Count;
    }

    void Update()
    {
        float scrollWheelAxis = Input.GetAxis("Mouse ScrollWheel");
        if(scrollWheelAxis != 0.0f) OnMouseScrolled.Invoke(scrollWheelAxis * mouseScrollMultiplier);

        // Evaluates the current rotation closure, which keeps returning its end value once the
        // rotation time has passed.
        spiral.offset = Offset();
    }

    private void SelectHistoryEventByIndex(int index)
    {
        // Out-of-range requests stick to the ends of the spiral's interval, so with an interval of
        // 0..5, index 7 becomes 5.
        var clampedIndex = (int) spiral.OffsetInterval.Clamp(index);
        if(clampedIndex != SelectedIndex && HistoryEventButtons.Count > 0)
        {
            var oldSelectedIndex = SelectedIndex;
            SelectedIndex = clampedIndex;

            // The new rotation starts from the current interpolated offset, so interrupting a
            // rotation continues smoothly from where the spiral is now.
            Offset                      = StartRotation(Offset(), clampedIndex);
            historyEventOverview.SetHistoryEvent(HistoryEventButtons[clampedIndex].historyEvent);
            chroniclerSpeechText.text   = HistoryEventButtons[clampedIndex].historyEvent.text;
            chronicler.Talk();
            // After a filter shrinks the list, the old index can point past the end, so its
            // highlight is only cleared when it is still valid.
            if(oldSelectedIndex < HistoryEventButtons.Count) HistoryEventButtons[oldSelectedIndex].EnableSelection(flicker: false, unity: false);
            HistoryEventButtons[clampedIndex].EnableSelection(unity: false);
        }

        // Runs even when the index did not change, so the panels reappear after a filter change
        // hid them.
        if(HistoryEventButtons.Count > 0)
        {
            historyEventOverview.Show(isVisible:true,time:spiralRotationTime);
            chroniclerSpeechBubble.Show(spiralRotationTime);
        }
    }

    /// <summary>
    /// Both ends are clamped on every call against the interval as it is then. LerpUnclamped lets a
    /// curve value above 1 overshoot the target. For example, from 2.4 to 5 with a linear curve,
    /// halfway through the rotation time the closure returns 3.7.
    /// </summary>
    private Func<float> StartRotation(float from, float to)
    {
        var time01 = Time01(spiralRotationTime);

        return () => Mathf.LerpUnclamped(spiral.OffsetInterval.Clamp(from), spiral.OffsetInterval.Clamp(to), spiralRotationCurve.Evaluate(time01()));
    }

    private void FilterSprite(Sprite sprite, bool condition)
    {
        if(condition)
            FilteredSprites.Add(sprite);
        else
            FilteredSprites.Remove(sprite);
        // Rebuilds the spiral and resets the selection to the first remaining event.
        PopulateHistorySpiral();
        if(HistoryEventButtons.Count > 0)
        {
            SelectHistoryEventByIndex(0);
            // Repeated because SelectHistoryEventByIndex(0) skips its update when SelectedIndex is
            // already 0.
            HistoryEventButtons[SelectedIndex].EnableSelection(unity: false);
            chroniclerSpeechText.text = HistoryEventButtons[SelectedIndex].historyEvent.text;
        }
    }

    /// <summary>
    /// Uses unscaled time, so rotations keep running when Time.timeScale is 0. With a duration of
    /// 1, the closure gives 0.25 after 0.25 s and stays at 1 from 1 s on.
    /// </summary>
    private static Func<float> Time01(float duration)
    {
        var timeStarted = Time.unscaledTime;

        return () => ((Time.unscaledTime - timeStarted) / duration).Clamp01();
    }
}
