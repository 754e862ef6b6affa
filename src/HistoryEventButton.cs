using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One history event on the time spiral: the event, its type's icon, and a selection mark that
/// flickers for a moment when the button is selected.
/// </summary>
[RequireComponent(typeof(Button))]
public class HistoryEventButton : MonoBehaviour
{
    public HistoryEvents.HistoryEvent historyEvent;

    [SerializeField] private HistoryEventIcons historyEventIcons;
    [SerializeField] private Image icon;
    [SerializeField] private Graphic selection;
    [SerializeField] private float flickerTime = 0.4f;
    [SerializeField] private float flickerInterval = 0.08f;

    public Button Button { get; private set; }

    private Coroutine flickerRoutine;

    private void Awake()
    {
        Button = GetComponent<Button>();
        selection.enabled = false;
    }

    public void SetHistoryEventType(HistoryEvents.EventType type)
    {
        icon.sprite = historyEventIcons.GetSprite(type);
    }

    /// <summary>
    /// Shows the selection mark and flickers it, or with flicker false hides it. With unity the
    /// selected button also becomes the event system's selected object.
    /// </summary>
    public void EnableSelection(bool flicker = true, bool unity = true)
    {
        if (flickerRoutine != null)
        {
            StopCoroutine(flickerRoutine);
            flickerRoutine = null;
        }
        selection.enabled = flicker;
        if (flicker)
        {
            if (gameObject.activeInHierarchy)
                flickerRoutine = StartCoroutine(Flicker());
            if (unity)
                Button.Select();
        }
    }

    /// <summary>
    /// Unscaled, so it also runs while the game is paused; the mark stays shown at the end.
    /// </summary>
    private IEnumerator Flicker()
    {
        for (var time = 0f; time < flickerTime; time += flickerInterval)
        {
            selection.enabled = !selection.enabled;
            yield return new WaitForSecondsRealtime(flickerInterval);
        }
        selection.enabled = true;
        flickerRoutine = null;
    }
}
