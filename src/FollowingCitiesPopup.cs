/*
 * Shows a popup listing the cities affected by a tablet item's current commandment, placed at that
 * item's popup button. Start registers a click callback on every tablet item already present and
 * on each item added later. A click raises OnAnyItemUsed, which ShowItem handles by rebuilding one
 * city button per affected city. Clicking the same item while the popup is open closes it, and
 * adding or removing items, changing the filter or sort dropdown, or scrolling the tablet list
 * hides it. Hide also clears LastItemUsed, so the next click on that item is not treated as a
 * toggle.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class FollowingCitiesPopup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Starts with an empty handler so raising the event never meets a null delegate.
    /// </summary>
    public event Action<TabletItem> OnAnyItemUsed = a => { };

    public static FollowingCitiesPopup instance { get; private set; }
    public List<TargetCityButton> CityButtons { get; private set; }

    public TabletGUI tabletGUI;
    public TargetCityButton targetCityButtonPrefab;
    public UnityEngine.UI.ScrollRect tabletScrollRect;

    public TabletItem LastItemUsed { get; private set; }
    /// <summary>
    /// Holds the exact delegate added to each item's button, because RemoveListener only detaches
    /// that same delegate instance.
    /// </summary>
    public Dictionary<TabletItem, UnityAction> CallbackDictionaryItems { get; private set; }
    public bool IsPointerOverPopup { get; private set; }

    public List<TabletItem> Items { get { return tabletGUI.items; } }

    void Start()
    {
        instance = this;
        CityButtons = Memory.New<List<TargetCityButton>>();
        LastItemUsed = null;
        CallbackDictionaryItems = new Dictionary<TabletItem, UnityAction>();
        IsPointerOverPopup = false;

        tabletGUI.OnItemAdded += OnItemAdded;
        tabletGUI.OnItemRemoved += OnItemRemoved;
        tabletGUI.filterDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        tabletGUI.sortDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        tabletScrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
        // Items already on the tablet before Start get their callbacks here; later ones arrive
        // through OnItemAdded.
        tabletGUI.items.ForEach(OnItemAdded);
        OnAnyItemUsed += ShowItem;
        Hide();
    }

    void OnDestroy()
    {
        instance = null;
        tabletGUI.OnItemAdded -= OnItemAdded;
        tabletGUI.OnItemRemoved -= OnItemRemoved;
        tabletGUI.filterDropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        tabletGUI.sortDropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        tabletScrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged);
        OnAnyItemUsed -= ShowItem;
    }

    void OnDisable()
    {
        Hide();
    }

    void OnItemAdded(TabletItem item)
    {
        ListenToTabletItem(item);
        Hide();
    }

    void OnItemRemoved(TabletItem item)
    {
        UnlistenToTabletItem(item);
        Hide();
    }

    void OnDropdownValueChanged(int a)
    {
        Hide();
    }

    void OnScrollRectValueChanged(Vector2 a)
    {
        Hide();
    }

    void ListenToTabletItem(TabletItem item)
    {
        UnityAction callback = () => OnAnyItemUsed(item);
        item.followingCitiesPopupButton.onClick.AddListener(callback);
        // Dictionary.Add throws if the item is already present, so an item must be unlistened
        // before it can be listened to again.
        CallbackDictionaryItems.Add(item, callback);
    }

    void UnlistenToTabletItem(TabletItem item)
    {
        UnityAction callback;
        if (CallbackDictionaryItems.TryGetValue(item, out callback))
        {
            item.followingCitiesPopupButton.onClick.RemoveListener(callback);
            CallbackDictionaryItems.Remove(item);
        }
    }

    void ShowItem(TabletItem item)
    {
        int numCitiesAffected = item.currentCommandment.affectedCities.Count;

        // A second click on the item whose cities are already showing acts as a toggle and closes
        // the popup.
        if (gameObject.activeInHierarchy && LastItemUsed != null && item == LastItemUsed)
        {
            Hide();
            return;
        }
        else
        {
            if (numCitiesAffected <= 0)
            {
                Hide();
                return;
            }
        }

        LastItemUsed = item;
        transform.position = item.followingCitiesPopupButton.transform.position;

        // Old city buttons are destroyed and the list emptied before new ones are made, so the
        // list holds only buttons for this item.
        CityButtons.ForEach(cityButton => Destroy(cityButton.gameObject));
        CityButtons.Clear();
        item.currentCommandment.affectedCities.ToList().ForEach(city =>
        {
            var cityButton = Instantiate(targetCityButtonPrefab, transform);
            cityButton.SetTargetCity(city);
            CityButtons.Add(cityButton);
        });
        gameObject.SetActive(true);
        CommandmentHistoryTreeUI.instance.Close();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        LastItemUsed = null;
    }

    public void OnPointerEnter(PointerEventData a)
    {
        IsPointerOverPopup = true;
    }

    public void OnPointerExit(PointerEventData a)
    {
        IsPointerOverPopup = false;
    }
}
