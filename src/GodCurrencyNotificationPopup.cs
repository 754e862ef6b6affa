/*
 * A floating notification that fades in on Start, drifts by floatSpeed per unscaled second, starts
 * fading out after displayTime and destroys its own object once hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class GodCurrencyNotificationPopup : MonoBehaviour
{
    [SerializeField]
    private CanvasGroupController canvasGroupControl;

    [SerializeField]
    private Text text;

    [SerializeField]
    private float displayTime = 2f;

    [SerializeField]
    private float fadeInTime = 0.5f;

    [SerializeField]
    private float fadeOutTime = 0.5f;

    private bool displaying;

    private Timer displayTimer = default(Timer);

    [SerializeField]
    private Vector3 floatSpeed = new Vector3(0f, 1f);

    void Start()
    {
        displaying = true;
        displayTimer.Reset();
        displayTimer.delay = displayTime;
        canvasGroupControl.Show(fadeInTime);
    }

    void Update()
    {
        // Unscaled time keeps the drift and the timer independent of Time.timeScale.
        transform.localPosition += floatSpeed * Time.unscaledDeltaTime;

        if (displaying && displayTimer.AddTime(Time.unscaledDeltaTime))
        {
            displaying = false;
            canvasGroupControl.Hide(fadeOutTime);
        }

        // Also waiting for the fade to stop lets the fade-out finish before the object is
        // destroyed.
        if (!canvasGroupControl.IsShown && !canvasGroupControl.IsFadeActive)
        {
            Destroy(gameObject);
        }
    }

    public void SetText(string text)
    {
        this.text.text = text;
    }
}
