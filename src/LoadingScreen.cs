using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen of the loading scene. While it exists, the loading code reports its steps through the
/// static methods: SetProgress for a main step, SetSubProgress for the progress within that step.
/// When the loading scene is unloaded the screen is destroyed and onLoadScreenFinished is raised.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private ProgressBar progressBar;
    [SerializeField]
    private Text progressText;
    [SerializeField]
    private ProgressBar subProgressBar;
    [SerializeField]
    private Text subProgressText;

    private static LoadingScreen instance;

    public static event Action onLoadScreenFinished;

    public static bool isActive { get { return instance != null; } }

    public static void SetProgress(float progress, string text)
    {
        if (!instance)
            return;

        instance.progressBar.Set(progress);
        instance.progressText.text = text;
        // A new step starts its own sub-progress from nothing.
        instance.subProgressBar.Set(0f);
        instance.subProgressText.text = string.Empty;
    }

    public static void SetSubProgress(float progress)
    {
        if (!instance)
            return;

        instance.subProgressBar.Set(progress);
    }

    public static void SetSubProgress(float progress, string format, params object[] args)
    {
        if (!instance)
            return;

        instance.subProgressBar.Set(progress);
        instance.subProgressText.text = string.Format(format, args);
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance != this)
            return;

        instance = null;
        if (onLoadScreenFinished != null)
            onLoadScreenFinished();
    }
}
