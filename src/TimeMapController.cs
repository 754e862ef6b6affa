using System;
using UnityEngine;

/// <summary>
/// Turns the chronicler's time spiral: on show it lays out the game's history events and faces the
/// latest one, and it turns to the hotspot of the event that the chronicler tells of.
/// </summary>
public class TimeMapController : MonoBehaviour
{
    [SerializeField] private SpiralChunks spiral;
    [SerializeField] private TimeMapGUI timeMapGUI;
    [SerializeField] private float moveTime = 1f;
    [SerializeField] private AnimationCurve moveCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    /// <summary>
    /// The spiral's offset, read every frame; swapped for a new function by each move.
    /// </summary>
    private Func<float> offset;

    public void Initialize()
    {
        var start = spiral.offset;
        offset = () => start;
    }

    public void OnShow()
    {
        timeMapGUI.SetHistoryEvents(HistoryManager.GetInstance().historyEvents);
        spiral.SetOverlayButtons(timeMapGUI.Buttons);
        var latest = spiral.OffsetInterval.max;
        offset = () => latest;
    }

    /// <summary>
    /// An event without a button on the spiral leaves it where it is. Unscaled, so it also turns
    /// while the game is paused.
    /// </summary>
    public void MoveToHotspotByEvent(HistoryEvents.HistoryEvent historyEvent, bool instant)
    {
        var index = timeMapGUI.Buttons.FindIndex(b => b.historyEvent == historyEvent);
        if (index < 0)
            return;
        if (instant)
        {
            offset = () => index;
            return;
        }
        var from = offset();
        var timeStarted = Time.unscaledTime;
        offset = () => Mathf.LerpUnclamped(from, index, moveCurve.Evaluate(Mathf.Clamp01((Time.unscaledTime - timeStarted) / moveTime)));
    }

    private void Update()
    {
        if (offset != null)
            spiral.offset = offset();
    }
}
