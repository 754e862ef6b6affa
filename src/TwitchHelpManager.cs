/*
 * Polls twitchAPI.IsInitialized every frame and activates or deactivates the help menu only when
 * that state changes. isEnabled starts false, so while the API is uninitialized the menu keeps its
 * scene state.
 */
using TwitchUnity;
using UnityEngine;

public class TwitchHelpManager : MonoBehaviour
{
    [SerializeField]
    private TwitchAPI twitchAPI;
    [SerializeField]
    private TwitchHelpMenu twitchHelpMenu;

    private bool isEnabled;

    private void Start()
    {
        CheckEnabled();
    }

    private void Update()
    {
        CheckEnabled();
    }

    private void CheckEnabled()
    {
        var shouldBeEnabled = twitchAPI.IsInitialized;

        if (isEnabled != shouldBeEnabled)
        {
            SetEnabled(shouldBeEnabled);
        }
    }

    private void SetEnabled(bool enabled)
    {
        isEnabled = enabled;
        twitchHelpMenu.gameObject.SetActive(enabled);
    }
}
