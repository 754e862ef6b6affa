using UnityEngine;

/// <summary>
/// Facts about this player kept across games and sessions in PlayerPrefs.
/// </summary>
public static class GlobalPersistantData
{
    private const string hasPlayedKey = "global_hasplayed";

    /// <summary>
    /// False until the player has once reached the ancestor screen; written to disk at once.
    /// </summary>
    public static bool HasPlayed
    {
        get { return PlayerPrefs.GetInt(hasPlayedKey, 0) != 0; }
        set
        {
            PlayerPrefs.SetInt(hasPlayedKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
