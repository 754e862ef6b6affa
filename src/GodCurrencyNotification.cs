/*
 * Shows a timed text notification through a static instance, fading in and hiding again after
 * displayTime seconds of unscaled time. Each new message replaces the text and restarts the timer.
 * When checkRepeat is set, consecutive calls from the same source hash are counted in static
 * fields, and from the second such call on a floating popup is also spawned at the mouse under the
 * chosen parent. A source is forgotten repeatCooldown seconds after it first became the tracked
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using Smooth.Algebraics;

public class GodCurrencyNotification : MonoBehaviour
{
    private static GodCurrencyNotification instance = null;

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
    private RectTransform popupParent;
    [SerializeField]
    private RectTransform wordTabletSpawnParent;
    [SerializeField]
    private RectTransform cmdTabletSpawnParent;

    public enum Parent
    {
        Default,
        WordTablet,
        CommandmentTablet
    }

    [SerializeField]
    private GodCurrencyNotificationPopup mouseNotifyPrefab;
    [SerializeField]
    private Vector2 mouseOffset;
    [Header("Mouse Notification")]
    [SerializeField]
    private float repeatCooldown = 20f;
    private const int repeatsUntilPopup = 2;

    /// <summary>
    /// Static, so the repeat state outlives the instance; 0 marks that no source is being tracked.
    /// </summary>
    private static int lastSourceObjectHash = 0;
    private static int repeatCount = 0;
    private static float currentRepeatCooldown = 0f;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Update()
    {
        if (displaying && displayTimer.AddTime(Time.unscaledDeltaTime))
        {
            displaying = false;
            canvasGroupControl.Hide(fadeOutTime);
        }

        RepeatCooldown();
    }

    void RepeatCooldown()
    {
        // The cooldown only runs while a source is tracked, so a source hash of 0 never expires.
        if (lastSourceObjectHash != 0)
        {
            currentRepeatCooldown += Time.unscaledDeltaTime;
            if (currentRepeatCooldown > repeatCooldown)
            {
                lastSourceObjectHash = 0;
            }
        }
    }

    void NotifyPrivate(string text)
    {
        displaying = true;
        displayTimer.Reset();
        displayTimer.delay = displayTime;

        // A group that is already shown is not faded in again, so back-to-back messages only swap
        // the text.
        if (!canvasGroupControl.IsShown)
        {
            canvasGroupControl.Show(fadeInTime);
        }

        
        this.text.text = text;
    }

    public static void Notify(string text, bool checkRepeat=false, int sourceObjectHash=0, Parent spawnParent=Parent.Default)
    {
        if (instance != null)
        {
            instance.NotifyPrivate(text);

            if (checkRepeat)
            {
                // Trace for source H: the first call sets repeatCount to 1 with no popup, the
                // second raises it to 2 and spawns one, and later calls keep it at 2 and each
                // spawn one.
                if (sourceObjectHash != lastSourceObjectHash)
                {
                    lastSourceObjectHash = sourceObjectHash;
                    repeatCount = 0;
                    currentRepeatCooldown = 0f;
                }
                if (repeatCount < repeatsUntilPopup)
                {
                    repeatCount++;
                }

                if (repeatCount >= repeatsUntilPopup)
                {
                    GodCurrencyNotificationPopup popup = PrefabHelper.Spawn<GodCurrencyNotificationPopup>(instance.mouseNotifyPrefab.gameObject, instance.GetRect(spawnParent));

                    popup.transform.localScale = Vector3.one;
                    popup.transform.position = Input.mousePosition + new Vector3(instance.mouseOffset.x, instance.mouseOffset.y);

                    popup.SetText(text);
                }
            }
        }
        else
        {
            Debug.LogWarning("Cannot use god currency notification, static instance not set.");
        }
    }

    private RectTransform GetRect(Parent parent)
    {
        switch(parent)
        {
            case Parent.Default:
                return popupParent;
            case Parent.WordTablet:
                return wordTabletSpawnParent;
            case Parent.CommandmentTablet:
                return cmdTabletSpawnParent;
        }

        // Enum values outside the three named cases yield no parent.
        return null;
    }
}
