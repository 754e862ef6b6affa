/*
 * Keeps the tablet's items in step with the CommandmentManager. UpdateTablet removes items whose
 * commandment is gone, adds items for new commandments, then orders and shows them according to
 * the dropdowns. Enabling the tablet, changing a dropdown and highlighting a commandment all run
 * it. Listeners learn about items through OnItemAdded and OnItemRemoved. The text helpers join the
 * localized condition, verb and target with spaces, leaving out unassigned slots or replacing them
 * with hints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The commandment tablet: one TabletItem per commandment (the active ones, or the forgotten ones
/// for the dead tablet), filtered and sorted by its two dropdowns. It also writes a commandment
/// out as text.
/// </summary>
public class TabletGUI : MonoBehaviour
{
    [Tooltip("Shows the forgotten commandments instead of the active ones.")]
    [SerializeField]
    private bool forgotten;
    [SerializeField]
    private TabletItem itemPrefab;
    [SerializeField]
    private Transform itemParent;
    [Tooltip("Shown when a commandment changes while the tablet is closed.")]
    [SerializeField]
    private GameObject notification;

    [Tooltip("0: all commandments, 1: those some city follows, 2: those no city follows.")]
    public Dropdown filterDropdown;
    [Tooltip("0: newest first, 1: oldest first.")]
    public Dropdown sortDropdown;

    public List<TabletItem> items = new List<TabletItem>();

    /// <summary>
    /// Both events start with an empty handler, so raising them needs no null check.
    /// </summary>
    public event Action<TabletItem> OnItemAdded = a => { };
    public event Action<TabletItem> OnItemRemoved = a => { };

    /// <summary>
    /// Cleared and refilled on every update, so the items list itself keeps its own order.
    /// </summary>
    private readonly List<TabletItem> sortedItems = new List<TabletItem>();

    private void Awake()
    {
        if (filterDropdown) filterDropdown.onValueChanged.AddListener(OnDropdownChanged);
        if (sortDropdown) sortDropdown.onValueChanged.AddListener(OnDropdownChanged);
    }

    private void OnEnable()
    {
        // Enabling the tablet clears the notice that something changed while it was closed.
        if (notification) notification.SetActive(false);
        UpdateTablet();
    }

    private void OnDropdownChanged(int value)
    {
        UpdateTablet();
    }

    /// <summary>
    /// Brings the items in line with the commandments, then filters, sorts and refreshes them.
    /// </summary>
    public void UpdateTablet()
    {
        var manager = CommandmentManager.instance;
        // Does nothing until a manager exists and the chosen list is not null.
        if (manager == null) return;
        var commandments = forgotten ? manager.deadCommandments : manager.commandments;
        if (commandments == null) return;

        // Walks backwards, so RemoveAt never shifts an item that has not been checked yet.
        for (int i = items.Count - 1; i >= 0; i--)
        {
            var item = items[i];
            if (!commandments.Contains(item.currentCommandment))
            {
                items.RemoveAt(i);
                // Listeners hear about the removal before the item's object is destroyed.
                OnItemRemoved(item);
                Destroy(item.gameObject);
            }
        }

        foreach (var commandment in commandments)
        {
            // Skips commandments that already have an item, so repeated updates add each item only
            // once.
            if (items.Exists(item => item.currentCommandment == commandment)) continue;

            var newItem = Instantiate(itemPrefab, itemParent != null ? itemParent : transform);
            newItem.Set(commandment);
            items.Add(newItem);
            OnItemAdded(newItem);
            // Only items on the active-commandment tablet are handed to DynamicTargetFinder.
            if (!forgotten && DynamicTargetFinder.instance != null)
            {
                DynamicTargetFinder.instance.SetTabletItem(newItem);
            }
        }

        int filter = filterDropdown ? filterDropdown.value : 0;
        // Any sort value other than 1 means newest first.
        bool oldestFirst = sortDropdown && sortDropdown.value == 1;

        sortedItems.Clear();
        sortedItems.AddRange(items);
        // Example: items created at times 5 and 9 put 9 first by default, and 5 first when
        // oldestFirst is true.
        sortedItems.Sort((a, b) => oldestFirst
            ? a.currentCommandment.TimeCreated.CompareTo(b.currentCommandment.TimeCreated)
            : b.currentCommandment.TimeCreated.CompareTo(a.currentCommandment.TimeCreated));

        for (int i = 0; i < sortedItems.Count; i++)
        {
            var item = sortedItems[i];
            bool affected = item.currentCommandment.IsAffected;
            // The sibling index follows the sorted order, so the layout shows that order, and
            // hidden items keep their slots.
            item.transform.SetSiblingIndex(i);
            // Filter 1 shows commandments that affect some city, and filter 2 shows the rest. Any
            // filter value above 2 hides every item.
            item.gameObject.SetActive(filter == 0 || (filter == 1 && affected) || (filter == 2 && !affected));
            item.Refresh();
        }
    }

    public void AddNotificationIfInactive()
    {
        if (!gameObject.activeInHierarchy && notification)
        {
            notification.SetActive(true);
        }
    }

    public void HighlightCommandment(Commandment commandment)
    {
        // Updates first so the commandment's item exists. Every other item is then unhighlighted.
        UpdateTablet();
        foreach (var item in items)
        {
            item.SetHighlight(item.currentCommandment == commandment);
        }
    }

    public static string CreateTextFromCommandment(Word condition, Verb action, Word target)
    {
        return CreateText(condition, action, target, false);
    }

    /// <summary>
    /// With useHints, an empty slot is written as a hint for what goes there.
    /// </summary>
    public string CreateTextFromCommandment(Word condition, Verb action, Word target, bool useHints)
    {
        return CreateText(condition, action, target, useHints);
    }

    public string CreateTextFromCommandment(CommandmentFoundation foundation, bool useHints)
    {
        return CreateText(foundation.condition, foundation.action, foundation.target, useHints);
    }

    private static string CreateText(Word condition, Verb action, Word target, bool useHints)
    {
        var parts = new List<string>(3);
        // The text is passed as a function, so a slot is localized only when it is assigned.
        AddPart(parts, condition != Word.Unassigned, () => condition.ToLocalizedString(), useHints, "WORDTABLET_HINT_CONDITION");
        AddPart(parts, action != Verb.Unassigned, () => action.ToLocalizedString(), useHints, "WORDTABLET_HINT_ACTION");
        AddPart(parts, target != Word.Unassigned, () => target.ToLocalizedString(), useHints, "WORDTABLET_HINT_TARGET");
        // Without hints, unassigned slots are dropped. A lone verb therefore gives just that word,
        // with no extra spaces.
        return string.Join(" ", parts.ToArray());
    }

    private static void AddPart(List<string> parts, bool assigned, Func<string> text, bool useHints, string hintKey)
    {
        if (assigned)
        {
            parts.Add(text());
        }
        else if (useHints)
        {
            parts.Add(LocalizationUtility.GetTextValue(hintKey));
        }
    }

    /// <summary>
    /// The tooltip of a condition that no follower fits.
    /// </summary>
    public string GetUnaffectedText(Word condition)
    {
        return string.Format(LocalizationUtility.GetTextValue("WORDTABLET_CONDITION_UNAFFECTED"), condition.ToLocalizedString());
    }
}
