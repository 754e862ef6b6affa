using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel with the selected history event's icon, title and date, faded in and out.
/// </summary>
public class HistoryEventOverview : MonoBehaviour
{
    [SerializeField] private CanvasGroupController canvasGroup;
    [SerializeField] private HistoryEventIcons historyEventIcons;
    [SerializeField] private Image icon;
    [SerializeField] private Text title;
    [Tooltip("Format: {0} = cycle, {1} = period")]
    [SerializeField] private Text date;

    private string dateFormat;

    public void SetHistoryEvent(HistoryEvents.HistoryEvent historyEvent)
    {
        // The date text as laid out is the format, read before it is first replaced.
        if (dateFormat == null)
            dateFormat = date.text;
        icon.sprite = historyEventIcons.GetSprite(historyEvent.type);
        title.text = historyEvent.title;
        date.text = string.Format(dateFormat, historyEvent.cycle, historyEvent.period);
    }

    public void Show(bool isVisible, float time)
    {
        if (isVisible)
            canvasGroup.Show(time);
        else
            canvasGroup.Hide(time);
    }

    public void ShowInstant(bool isVisible)
    {
        Show(isVisible, 0f);
    }
}
