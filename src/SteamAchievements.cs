/*
 * Declares references, static and private actions, events and counters for achievements, but has
 * no methods, so nothing here raises or reads them.
 */
using System;
using UnityEngine;
using Tutorial;

public class SteamAchievements : MonoBehaviour
{
    [SerializeField] private TutorialManager tutorialManager;
    [SerializeField] private TechTreeManager techTreeManager;

    public static Action OnTechUnlocked;
    /// <summary>
    /// Starts as an empty lambda so invoking it needs no null check.
    /// </summary>
    private Action checkHoursPlayed = () => { };

    private Disposer[] disposers;
    public static Action OnTaskCompleted;
    private event Action<int> OnFaithRemoved;
    private event Action On5FaithfulCities;
    private event Action On8FaithfulCities;
    private event Action OnAllWordsUsed;

    private static int followerNamesGiven;
    private static int cityNamesGiven;
    private static Action OnAnyNameGiven = null;
    private static Action avo;

    private delegate void Disposer();
}
