/*
 * Wraps a Unity InputField so typed text is filtered, optionally uppercased, and reported through
 * events. While the field is focused it disables any CameraController and Hotkeys found in the
 * scene, and it re-enables them on disable. Gaining focus records the current text; on end of
 * edit, Submit compares against that record to reject, reset or accept the new value. Errors
 * appear as a message that stays visible for a while and then fades out.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class FilteredInputField : MonoBehaviour {
    
    /// <summary>
    /// Every event starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event System.Action OnTypingStarted = () => {};
    public event System.Action OnTypingEnded = () => {};

    public event System.Action<string> OnTypingError = (string a) => {};
    public event System.Action<string> OnSubmittingError = (string a) => {};
    public event System.Action<string> OnTextChanged = (string a) => {};
    public event System.Action<string, bool> OnTextSubmitted = (string a, bool b) => {};

    public float messageDuration = 3f;
    public float messageFadeTime = 1f;

    [Space]
    public bool toUppercase = true;
    public bool trimWhiteSpaces = true;
    public bool allowEmptyText = true;
    public Text messageText;
    public Image messageGraphics;
    [Space]
    public GameObject selectionGraphics;

    InputField inputField;
    Maybe<Hotkeys> hotkeys = Maybe.Nothing;
    Maybe<CameraController> cameraController = Maybe.Nothing;

    string text = string.Empty;
    Maybe<string> defaultText = Maybe.Nothing;
    string _originalText;
    bool _wasFocused;

    public InputField InputField {
        get
        {
            if (inputField == null)
            {
                inputField = GetComponent<InputField>();
            }
            return inputField;
        }
    }

    public Maybe<Hotkeys> Hotkeys
    {
        get { 
            // While no value is held, each access searches the scene again.
            if (!hotkeys.HasValue) {
                hotkeys = Maybe.Try(() => FindObjectOfType<Hotkeys>());
            }
            return hotkeys;
        }
    }

    public Maybe<CameraController> CameraController
    {
        get { 
            if (!cameraController.HasValue) {
                cameraController = Maybe.Try(() => FindObjectOfType<CameraController>());
            }
            return cameraController;
        }
    }

    public string Text {
        get { return text; }
        // Keeps the cached text and the visible field in step, then notifies listeners.
        set {
            text = value;
            InputField.text = value;
            OnTextChanged(value);
        }
    }

    public Maybe<string> DefaultText {
        get { return defaultText; }
        set {
            defaultText = value;
        }
    }

    void Awake() {
        InputField.onEndEdit.AddListener(Submit);
        InputField.onValueChanged.AddListener(Type);

        OnTypingError += ShowMessage;
        OnSubmittingError += ShowMessage;
        // Snapshot used by Submit to detect an unchanged edit and to restore the text on error.
        OnTypingStarted += () => {
            _originalText = Text;
        };
    }

    void OnDestroy() {
        InputField.onEndEdit.RemoveListener(Submit);
        InputField.onValueChanged.RemoveListener(Type);

        OnTypingError -= ShowMessage;
        OnSubmittingError -= ShowMessage;
    }

    void OnEnable() {
        SetMessageAlpha(0);
    }

    void OnDisable() {
        Hotkeys.Do(h => {
            if (h != null) h.enabled = true;
        });
        CameraController.Do(c => {
            if (c != null) c.enabled = true;
        });
    }

    void Update() {
        CameraController.Do(c => c.enabled = !InputField.isFocused);
        Hotkeys.Do(h => h.enabled = !InputField.isFocused);

        if(selectionGraphics!=null) selectionGraphics.SetActive(InputField.isFocused);

        // Fires on the frame focus is gained, not on every frame while it is held.
        if(!_wasFocused && inputField.isFocused) OnTypingStarted();

        _wasFocused = inputField.isFocused;
    }

    void ResetText() {
        Text = DefaultText.HasValue ? DefaultText.Value : string.Empty;
    }

    void Submit(string text) {
        // Order matters: empty text fails here when it is not allowed; otherwise empty and
        // whitespace-only text both satisfy All, reset to DefaultText or empty, and are reported
        // with true. Example: submitting only spaces yields DefaultText, or empty when none is
        // set.
        if (!allowEmptyText && text.IsEmpty()) {
            OnSubmittingError("Empty text is not allowed");
            Text = _originalText;
        } else if (text.All(char.IsWhiteSpace)) {
            ResetText();
            OnTextSubmitted(Text, true);
        } else if (text != _originalText) {
            Text = trimWhiteSpaces ? text.TrimSpaces() : text;

            OnTextSubmitted(Text, false);
        }

        OnTypingEnded();
    }

    void Type(string text) {
        TwitchAPI twitch = TwitchAPI.GetInstance();
        // The no-error branch stores the text, uppercased if enabled. With an error, the edit is
        // rejected and the field restored only when a TwitchAPI instance exists but is not
        // initialized; otherwise the text is kept as typed.
        FindTypingError(text)
            .Do(

                () => Text = toUppercase ? text.ToUpper() : text
                , msg =>
                {
                    if (twitch != null && !twitch.IsInitialized)
                    {
                        OnTypingError(msg);
                        InputField.text = Text;
                    }
                    else
                    {
                        Text = toUppercase ? text.ToUpper() : text;
                    }
                }

                );
    }

    void ShowMessage(string text) {
        // A new message replaces any message still showing or fading.
        StopAllCoroutines();
        StartCoroutine(MessageRoutine(text));
    }

    IEnumerator MessageRoutine(string text) {
        SetMessageText(text);
        SetMessageAlpha(1);
        // Holds in scaled time, then fades linearly in unscaled time: with a 1 second fade, 0.25
        // seconds in gives alpha 0.75.
        yield return new WaitForSeconds(messageDuration);

        float timeStart = Time.unscaledTime;
        float timeElapsed = 0;
        while (timeElapsed < messageFadeTime) {
            timeElapsed = Time.unscaledTime - timeStart;
            SetMessageAlpha(1 - timeElapsed / messageFadeTime);
            yield return null;
        }
        // The loop can end with alpha at or below zero, so it is set to exactly zero.
        SetMessageAlpha(0);
    }

    void SetMessageText(string text) {
        if(messageText != null) messageText.text = text;
    }

    void SetMessageAlpha(float alpha) {
        if (messageText != null) messageText.color = new Color(messageText.color.r, messageText.color.g, messageText.color.b, alpha);
        if (messageGraphics != null) messageGraphics.color = new Color(messageGraphics.color.r, messageGraphics.color.g, messageGraphics.color.b, alpha);
    }

    float GetMessageAlpha() {
        return messageText.color.a;
    }


    public static Maybe<string> FindTypingError(string name) {
        // Letters, digits and spaces pass; any other character, such as '-' or a tab, yields the
        // error.
        return name.Any(c => !char.IsLetterOrDigit(c) && !(c == ' ')) ? Maybe.Just("Only letters and digits are allowed") : Maybe.Nothing;
    }
}
