using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The time spiral's buttons, one per history event, and the selected one. A click has the
/// chronicler tell of the button's event, which selects the button through ShowHistoryEvent.
/// </summary>
public class TimeMapGUI : MonoBehaviour
{
    public event Action<Maybe<HistoryEventButton>> OnSelectedButtonChanged;

    [SerializeField] private HistoryEventButton historyEventButtonPrefab;
    [SerializeField] private Transform historyEventButtonsParent;
    [SerializeField] private Text historyEventTitle;

    public List<HistoryEventButton> Buttons { get; private set; }

    private Maybe<HistoryEventButton> selectedButton = Maybe.Nothing;

    /// <summary>
    /// Setting it unmarks the old button, marks the new one and raises OnSelectedButtonChanged.
    /// </summary>
    public Maybe<HistoryEventButton> SelectedButton
    {
        get { return selectedButton; }
        set
        {
            selectedButton.Do(() => { }, b => b.EnableSelection(flicker: false, unity: false));
            selectedButton = value;
            selectedButton.Do(() => historyEventTitle.text = string.Empty, b => b.EnableSelection());
            if (OnSelectedButtonChanged != null)
                OnSelectedButtonChanged(selectedButton);
        }
    }

    public void Initialize()
    {
        Buttons = new List<HistoryEventButton>();
        historyEventTitle.text = string.Empty;
    }

    /// <summary>
    /// Rebuilds the buttons, one per event in order, and drops the selection.
    /// </summary>
    public void SetHistoryEvents(List<HistoryEvents.HistoryEvent> historyEvents)
    {
        SelectedButton = Maybe.Nothing;
        Buttons.ForEach(b => Destroy(b.gameObject));
        Buttons.Clear();
        foreach (var historyEvent in historyEvents)
        {
            var button = Instantiate(historyEventButtonPrefab, historyEventButtonsParent);
            button.historyEvent = historyEvent;
            button.SetHistoryEventType(historyEvent.type);
            button.name = "HistoryEvent";
            button.Button.onClick.AddListener(() => ChroniclerScreen.instance.DisplayHistoryEvent(button.historyEvent));
            Buttons.Add(button);
        }
    }

    /// <summary>
    /// Shows the event's title and selects its button, if it has one.
    /// </summary>
    public void ShowHistoryEvent(HistoryEvents.HistoryEvent historyEvent)
    {
        var button = Buttons.Find(b => b.historyEvent == historyEvent);
        SelectedButton = button ? Maybe.Just(button) : Maybe.Nothing;
        historyEventTitle.text = historyEvent.title;
    }
}
