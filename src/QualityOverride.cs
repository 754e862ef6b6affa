using UnityEngine;

/// <summary>
/// Overrides quality settings.
/// </summary>
public class QualityOverride : MonoBehaviour
{
    /// <summary>
    /// Quality level to override.
    /// </summary>
    [SerializeField]
    private int qualityLevelOverride;
    /// <summary>
    /// Shadow distance to override.
    /// </summary>
    [SerializeField]
    private float shadowDistance;
    /// <summary>
    /// Whether or not the application is quitting.
    /// </summary>
    private bool applicationQuitting;

    /// <summary>
    /// Applies the level first, because setting the quality level can replace shadowDistance with
    /// that level's value.
    /// </summary>
    private void OnEnable()
    {
        QualitySettings.SetQualityLevel(qualityLevelOverride);
        QualitySettings.shadowDistance = shadowDistance;
    }

    private void OnDisable()
    {
        // Saved options are reloaded on disable to undo the override, except during quit, when
        // nothing would use them.
        if(!applicationQuitting)
        {
            Options.Load();
        }
    }

    private void OnApplicationQuit()
    {
        applicationQuitting = true;
    }
}
