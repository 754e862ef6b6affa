/*
 * Holds global gameplay switches and a paused flag mirrored from PauseEvent, reached through a
 * static instance, along with a percentage dice roll.
 */
using UnityEngine;

public class GlobalGameStatsManager : MonoBehaviour
{
    public static GlobalGameStatsManager instance { get; private set; }

    public bool oldWaterSystem;
    public bool allChildFollowersMove;
    public bool instantCommandmentReaction;
    public bool drawCityBorders;

    public bool tileTypeTooltipEnabled;
    public GameObject terrainTooltip;

    public bool isPaused;

    private void Awake()
    {
        // The last instance to wake becomes the static one; OnDestroy unsubscribes the handlers
        // and clears it.
        instance = this;

        PauseEvent.OnPause += OnPause;
        PauseEvent.OnUnpause += UnPause;
    }

    private void OnDestroy()
    {
        PauseEvent.OnPause -= OnPause;
        PauseEvent.OnUnpause -= UnPause;

        instance = null;
    }

    private void OnPause()
    {
        isPaused = true;
    }

    private void UnPause()
    {
        isPaused = false;
    }

    public bool RollD100(int likelyHood)
    {
        if (likelyHood <= 0)
        {
            return false;
        }

        // The integer Random.Range excludes its upper bound, so rolls run from 1 to 100. A
        // likelyHood of 30 succeeds on 1 to 30, a 30 percent chance, and 100 or more always
        // succeeds.
        int total = Random.Range(1, 101);
        if (total <= likelyHood)
        {
            return true;
        }

        return false;
    }
}
