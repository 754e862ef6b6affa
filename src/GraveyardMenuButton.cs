/*
 * Shows one save slot in a graveyard list. Set fills the heading, the editable title, the
 * statistics and the screenshot from a save header, and hovering or typing in the title fades in
 * the detail elements while growing the row's height. Fading is a time-based Behavior that
 * FadeTowards replaces. Update samples it each frame, uses it as the alpha of every fader, derives
 * the height from it through Expansion, and turns on the delete button's tint only at full alpha.
 * Submitting a non-empty title rewrites the name inside the save file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Behaviors.Unscaled;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GraveyardMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Set assigns this, and SaveName reads it, so SaveName needs Set to have run first.
    /// </summary>
    public FileInfo FileInfo { get; private set; }
    public ChroniclerSaveData.Header HeaderData { get; private set; }
    public string HeadingFormat { get; private set; }
    public string StatisticsFormat { get; private set; }

    public Behavior<float> Fading { get; private set; }
    public Behavior<float> Expansion { get; private set; }

    [Space]
    public float fadingTime = 0.8f;
    [Space]
    public float expansionMinHeight = 85.0f;
    public float expansionMaxHeight = 120.0f;

    /// <summary>
    /// When false, hovering no longer fades the row in or out.
    /// </summary>
    public bool ExpandOnPointer { get; set; }
    public bool IsPointerOver { get; private set; }

    public Button loadButton;
    public Button deleteButton;

    [Space]
    [Tooltip("Format: {0} = button number, {1} = cause of death")]
    public Text heading;
    [Tooltip("Save name")]
    public FilteredInputField title;
    [Tooltip("Format: {0} = follower count, {1} = city count, {2} = playtime, {3} = cycle count")]
    public Text statistics;

    public List<CanvasRenderer> faders;
    public RectTransform       expander;

    [Space]
    public RawImage screenshot;

    private void Awake()
    {
        ExpandOnPointer = true;
        IsPointerOver = false;
        // The authored label texts are captured once as format strings, so Set and
        // SetHeadingNumber can format them again any number of times.
        HeadingFormat = heading.text;
        StatisticsFormat = statistics.text;
        faders.ForEach(r => r.SetAlpha(0.0f));
        title.OnTypingStarted += () => FadeTowards(1.0f);
        // When typing ends, the row returns to the state the pointer position calls for.
        title.OnTypingEnded += () => FadeTowards(IsPointerOver ? 1.0f : 0.0f);
        title.OnTextSubmitted += (str, __) => {
            // An empty submission only leaves the field and never saves, so a blank name is never
            // written to the file.
            if (str.IsEmpty())
            {
                title.InputField.DeactivateInputField();
            }else
            {
                SaveName(str);
            }
        };
    }

    private void OnEnable()
    {
        // Resets to a constant 0, so a re-enabled row starts transparent and collapsed.
        Fading = new Behavior<float>(() => 0.0f);
        // Reads Fading on every call, so it follows later FadeTowards calls. The sine eases the
        // height: fade 0 gives 85, 1 gives 120, and 0.5 gives about 85 + 35 × 0.707 ≈ 109.7.
        Expansion = new Behavior<float>(() => Mathf.Lerp(expansionMinHeight, expansionMaxHeight, Mathf.Sin(Mathf.PI / 2.0f * Fading())));
        faders.ForEach(r => r.SetAlpha(0.0f));
        expander.sizeDelta = new Vector2(expander.sizeDelta.x, expansionMinHeight);
    }

    private void Update()
    {
        var alpha = Fading();

        faders.ForEach(r => r.SetAlpha(alpha));

        expander.sizeDelta = new Vector2(expander.sizeDelta.x, Expansion());

        // The delete button shows no tint feedback until the row is fully faded in.
        deleteButton.transition = alpha < 1.0f ? Selectable.Transition.None : Selectable.Transition.ColorTint;
    }

    private void OnDestroy()
    {
        // The screenshot texture is created in Set and belongs to this row, so it is released
        // together with the row.
        if (screenshot.texture != null) Destroy(screenshot.texture);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IsPointerOver = true;
        // While the title has focus, hovering is ignored, and the typing-ended handler sets the
        // fade instead.
        if (!title.InputField.isFocused && ExpandOnPointer)
        {
            FadeTowards(1.0f);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IsPointerOver = false;
        if (!title.InputField.isFocused && ExpandOnPointer)
        {
            FadeTowards(0.0f);
        }
    }

    public void Set(FileInfo info, ChroniclerSaveData.Header data, int number)
    {
        FileInfo         = info;
        HeaderData = data;
        heading.text = string.Format(HeadingFormat, number);
        title.Text = data.name;
        statistics.text = string.Format(
            StatisticsFormat,
            data.followerCount,
            data.cityCount,
            TimeSpan.FromSeconds(data.secondsPlayed),
            data.cycleCount
        );
        faders.ForEach(r => r.SetAlpha(0.0f));
        if (data.screenshot != null)
        {
            // The stored pixel array must hold exactly ScreenshotWidth×ScreenshotHeight (150×150)
            // entries for SetPixels32.
            var screenshot = new Texture2D(ChroniclerSaveData.Header.ScreenshotWidth, ChroniclerSaveData.Header.ScreenshotHeight, TextureFormat.RGB24, false);
            screenshot.SetPixels32(data.screenshot);
            // Apply uploads the pixels to the GPU, and without it the image stays blank.
            screenshot.Apply();
            this.screenshot.texture = screenshot;
        }
    }

    public void SetHeadingNumber(int number)
    {
        heading.text = string.Format(HeadingFormat, number);
    }

    public void FadeTowards(float value)
    {
        // Starts from the current sampled value and scales the duration by the remaining distance,
        // so the speed stays constant. Going from 0.25 to 1 with a fadingTime of 0.8 takes 0.6 s.
        var from = Fading();
        var to = value;
        var time = fadingTime * (to - from).Abs();

        Fading = Behavior.Lerp(from, to, time);
    }

    public void SaveName(string name)
    {
        // Loads the whole save, changes only the header name, and writes the full data back to the
        // same path.
        ChroniclerSaveData.Data data;
        ChroniclerSaveData.Load(FileInfo.FullName, out data);
        data.header.name = name;
        ChroniclerSaveData.Save(FileInfo.FullName, data);
    }

    /// <summary>
    /// Any cause not listed throws through Error.ThrowNotImplementedException.
    /// </summary>
    private static string CauseOfDeathText(CauseOfDeath cause) =>
        cause == CauseOfDeath.OldAge ? $"Killed by old age"
                                     : cause == CauseOfDeath.NoFood ? $"Killed by starvation"
                                                                    : cause == CauseOfDeath.KilledByFollower ? $"Killed by followers"
                                                                                                             : cause == CauseOfDeath.KilledByHippo ? $"Killed by hippos"
                                                                                                                                                   : cause == CauseOfDeath.KilledByHyena
                                                                                                                                                       ? $"Killed by hyenas"
                                                                                                                                                       : cause == CauseOfDeath.KilledByLion
                                                                                                                                                           ? $"Killed by lions"
                                                                                                                                                           : cause == CauseOfDeath.NotAllowedToEat
                                                                                                                                                               ? $"Killed by commandment"
                                                                                                                                                               : Error.ThrowNotImplementedException<string>($"Cause of death text not defined");
}
