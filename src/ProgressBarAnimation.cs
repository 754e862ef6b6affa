using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fill bar for a task that reports no progress of its own, such as saving. While enabled the fill
/// creeps towards full, halving the part left every halfTime seconds; End fills it up over
/// endDuration seconds. It runs on unscaled time, since the game is held at speed 0 meanwhile.
/// </summary>
public class ProgressBarAnimation : MonoBehaviour
{
    [SerializeField]
    private Image fill;
    [SerializeField]
    private float halfTime = 1f;
    [SerializeField]
    private float endDuration = 0.5f;

    private float startTime;
    private bool ending;

    private void OnEnable()
    {
        startTime = Time.unscaledTime;
        ending = false;
        fill.fillAmount = 0f;
    }

    private void Update()
    {
        if (ending)
            return;

        fill.fillAmount = 1f - Mathf.Pow(0.5f, (Time.unscaledTime - startTime) / halfTime);
    }

    public IEnumerator End()
    {
        ending = true;
        float from = fill.fillAmount;
        float endTime = Time.unscaledTime + endDuration;
        while (Time.unscaledTime < endTime)
        {
            fill.fillAmount = Mathf.Lerp(from, 1f, 1f - (endTime - Time.unscaledTime) / endDuration);
            yield return null;
        }
        fill.fillAmount = 1f;
    }
}
