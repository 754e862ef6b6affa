/*
 * Shows the end-of-game chronicle from a save: a generated title and story, and a button pair that
 * swaps to a spiral view of history events and back. Initialize wires the buttons and sets
 * CameraUpdate and SaveNameAlpha, which Update evaluates each frame once IsInitialized is true.
 * The buttons replace these delegates to start camera moves and save-name fades, and exit fades
 * the screen before calling SwitchScene.
 */
using System;
using Behaviors.Unscaled;
using UnityEngine;
using UnityEngine.UI;

public class EndScreen : MonoBehaviour
{
    public StoryBuilderSentences storyBuilderData;
    public StoryBuilderSettings storyBuilderSettings;

    [Space]
    public ChroniclerAnimator chronicler;
    public Text titleText;
    public Text bodyText;
    public Button exitButton;
    public Button showSpiralButton;
    public Button hideSpiralButton;
    public ScreenFade screenFade;
    public EndScreenChroniclerScreen chroniclerScreen;
    public Text saveName;
    public float cameraTransitionTime = 1.0f;
    public AnimationCurve cameraTransitionCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Space] 
    public new Camera camera;
    public Transform cameraHistoryTransform;
    public Transform cameraSpiralTransform;

    /// <summary>
    /// Set to a new delegate by each button handler; Update invokes whichever is current every
    /// frame.
    /// </summary>
    public Action CameraUpdate { get; private set; }
    public bool IsInitialized { get; private set; }
    public Action SwitchScene { get; private set; }

    public Behaviors.Unscaled.Behavior<float> SaveNameAlpha { get; private set; }


    /// <summary>
    /// If loading fails this returns early, so IsInitialized stays false, Update does nothing, and
    /// SwitchScene stays null.
    /// </summary>
    public void Initialize(string path, Action switchScene)
    {
        ChroniclerSaveData.Data data;
        if (!ChroniclerSaveData.Load(path, out data))
        {
            return;
        }
        Initialize(data);
        SwitchScene = switchScene;
    }

    /// <summary>
    /// Each call adds another listener to every button, so calling it twice makes clicks run twice.
    /// </summary>
    public void Initialize(ChroniclerSaveData.Data data)
    {
        exitButton.onClick.AddListener(() =>
            {
                chronicler.Exit();
                showSpiralButton.interactable = false;
                hideSpiralButton.interactable = false;
                // SwitchScene is read when the click happens, so setting it after Initialize(data)
                // still works.
                screenFade.StartFadeOut(SwitchScene);
            });


        showSpiralButton.onClick.AddListener(() =>
            {
                chroniclerScreen.gameObject.SetActive(true);
                showSpiralButton.gameObject.SetActive(false);
                hideSpiralButton.gameObject.SetActive(true);
                titleText.enabled = false;
                bodyText.enabled = false;
                CameraUpdate = Behavior.TransformLerpUpdate(camera.transform, 
                    cameraSpiralTransform.position, 
                    cameraSpiralTransform.rotation, 
                    cameraTransitionCurve, 
                    cameraTransitionTime);
                // Squares the linear value, so halfway through the transition the alpha is 0.25.
                SaveNameAlpha = Behavior.Lerp(0f, 1f, cameraTransitionTime).Select(t => t*t);
            });

        hideSpiralButton.onClick.AddListener(() =>
            {
                chronicler.Talk();
                chroniclerScreen.gameObject.SetActive(false);
                showSpiralButton.gameObject.SetActive(true);
                hideSpiralButton.gameObject.SetActive(false);
                titleText.enabled = true;
                bodyText.enabled = true;
                CameraUpdate = Behavior.TransformLerpUpdate(camera.transform,
                    cameraHistoryTransform.position,
                    cameraHistoryTransform.rotation,
                    cameraTransitionCurve,
                    cameraTransitionTime);
                // Starts from the current alpha, so hiding mid-transition fades out without a
                // jump.
                SaveNameAlpha = Behavior.Lerp(SaveNameAlpha.Invoke(), 0f, cameraTransitionTime);
            });

        // Until a button is pressed, the camera is pinned to the history view every frame.
        CameraUpdate = () =>
            {
                camera.transform.position = cameraHistoryTransform.position;
                camera.transform.rotation = cameraHistoryTransform.rotation;
            };
        saveName.text = data.header.name;
        SaveNameAlpha = Behavior.Constant(0f);
        IsInitialized = true;

        try
        {
            // Seeding from play time makes the same save always produce the same story, e.g. 12.5
            // minutes gives seed 750. The previous state is restored afterward, but an exception
            // skips the restore.
            var oldState = UnityEngine.Random.state;
            UnityEngine.Random.InitState((int)(data.body.statistics.minutesPlayed*60f));
            var story = StoryBuilder.GenerateStory(
                storyBuilderSettings,
                storyBuilderData,
                data.body.statistics);
            var title = StoryBuilder.GenerateHeader(storyBuilderData,
                data.body.statistics);
            UnityEngine.Random.state = oldState;
            titleText.text = title;
            bodyText.text = story;
            chroniclerScreen.HistoryEvents = data.body.historyEvents;
        }
        catch (Exception error)
        {
            titleText.text = string.Empty;
            bodyText.text = "Failed to generate story.";
            Debug.LogException(error);
        }
    }

    void OnEnable()
    {
        chronicler.Salute();
        chronicler.SetSaluteCompelte(true);
        chronicler.Talk();
        chroniclerScreen.gameObject.SetActive(false);
    }

    void Update()
    {
        if (IsInitialized)
        {
            CameraUpdate();
            saveName.canvasRenderer.SetAlpha(SaveNameAlpha());
        }
    }
}
