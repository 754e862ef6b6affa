/*
 * Tells single clicks from double clicks of one chosen pointer button. The first click starts a
 * coroutine that waits up to 0.3 seconds of unscaled time, or until a second click arrives. It
 * then fires onClick for one click, or onDoubleClick for two or more, and resets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ClickTrigger : MonoBehaviour, IPointerClickHandler
{
    public PointerEventData.InputButton button;
    public UnityEvent onClick, onDoubleClick;

    private int clicks = 0;

    private const float MAX_DELAY_BETWEEN_CLICKS = 0.3f;
    private Timer timer = new Timer(MAX_DELAY_BETWEEN_CLICKS);

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == button)
        {
            if (clicks == 0)
            {
                StartCoroutine(HandleClicks());
            }

            clicks++;
        }
    }

    private void OnDisable()
    {
        // Disabling stops the coroutine, so drop any unfinished sequence.
        timer.Reset();
        clicks = 0;
    }

    private IEnumerator HandleClicks()
    {
        // A second click ends the wait early, so a double click fires without waiting out the full
        // delay.
        while (!(timer.AddTime(Time.unscaledDeltaTime) || clicks >= 2))
        {
            yield return null;
        }

        if (clicks == 1)
        {
            onClick.Invoke();
        }
        else if (clicks >= 2)
        {
            onDoubleClick.Invoke();
        }

        timer.Reset();
        clicks = 0;
    }
}
