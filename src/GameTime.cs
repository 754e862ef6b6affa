/*
 * Drives all game-time systems from Unity's frame loop. Each Update takes the frame's delta plus
 * any queued seconds and feeds it to TimeUpdate listeners in slices no larger than
 * Time.maximumDeltaTime. It then converts the accumulated seconds into time units, ages, periods,
 * cycles and millennia, calling the matching listener lists. Systems register and unregister
 * through a buffer that is applied after each of these two phases, so the lists change only at
 * those points. Listener exceptions are logged and do not stop the remaining listeners, and
 * nothing runs until Init or OnDeserialized marks the instance initialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

/// <summary>
/// This is a component to control, check, &| change the time scale for the game as a whole
/// Time depends on: deltaTime, time since last time unit, age unit tallies to convert to other time formats
/// </summary>
[AddComponentMenu("Game Time/Game Time")]
[ProtoContract]
public class GameTime : MonoBehaviour
{
    private static GameTime instance;

    /// <summary>
    /// This shared delegate is passed to the time-unit iteration. It wraps each call so that a
    /// throwing listener is logged instead of aborting the rest.
    /// </summary>
    public static readonly System.Action<ITimeUnitUpdate> updateTimeUnit = item =>
    {
        try
        {
            item.TimeUnitUpdate();
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    };

    /// <summary>
    /// Looks up the GameTime by its tag and caches it. Unity's bool check treats a destroyed
    /// instance as missing, so the lookup runs again after one is destroyed.
    /// </summary>
    public static GameTime GetInstance()
    {
        if (!instance)
        {
            instance = Tag.GetComponent<GameTime>(TAG);
        }

        return instance;
    }

    public const string TAG = "GameTime";

    /// <summary>
    /// Seconds passed in the current time update step
    /// </summary>
    public static float deltaTime { get; private set; }

    /// <summary>
    /// Time scale applied while playing
    /// </summary>
    public float timeScale = 1f;

    /// <summary>
    /// Seconds that pass per time unit
    /// </summary>
    public float secondsPerTimeUnit = 2f;

    /// <summary>
    /// Number of time units passed within the current age
    /// </summary>
    [ProtoMember(1)]
    public int timeUnits { get; private set; }

    /// <summary>
    /// Number of time units per age
    /// </summary>
    public int timeUnitsPerAge = 5;

    /// <summary>
    /// Total number of scaled seconds that have passed
    /// </summary>
    [ProtoMember(2)]
    public float totalTime { get; private set; }

    /// <summary>
    /// Adds Time.unscaledDeltaTime, so this keeps growing while the game is paused at time scale 0,
    /// once the instance is initialized.
    /// </summary>
    [ProtoMember(3)]
    public float unscaledTotalTime { get; private set; }

    /// <summary>
    /// Number of ages passed
    /// </summary>
    [ProtoMember(4)]
    public int totalAges { get; private set; }

    /// <summary>
    /// Number of ages per period
    /// </summary>
    public int agesPerPeriod = 10;

    /// <summary>
    /// Number of ages per cycle
    /// </summary>
    public int agesPerCycle = 100;

    /// <summary>
    /// Number of ages per millennium
    /// </summary>
    public int agesPerMillennium = 1000;

    /// <summary>
    /// There is one listener list per interval, and ApplyModBuffer is what fills and empties these
    /// lists.
    /// </summary>
    private List<ITimeUpdate> timeUpdate = Memory.New<List<ITimeUpdate>>();
    private List<ITimeUnitUpdate> timeUnitUpdate = Memory.New<List<ITimeUnitUpdate>>();
    private List<IAgeUpdate> ageUpdate = Memory.New<List<IAgeUpdate>>();
    private List<IPeriodUpdate> periodUpdate = Memory.New<List<IPeriodUpdate>>();
    private List<ICycleUpdate> cycleUpdate = Memory.New<List<ICycleUpdate>>();
    private List<IMilleniumUpdate> milleniumUpdate = Memory.New<List<IMilleniumUpdate>>();

    /// <summary>
    /// Pending removals sit at indexes below removeBuffer, and pending additions sit after them.
    /// </summary>
    private List<GameTimeSystem> modBuffer = Memory.New<List<GameTimeSystem>>();
    private int removeBuffer;

    public int totalCycles
    {
        // For example, 250 ages with 100 ages per cycle gives 2.
        get { return Mathf.FloorToInt(totalAges / (float) agesPerCycle); }
    }

    public int totalPeriods
    {
        get { return Mathf.FloorToInt(totalAges / (float) agesPerPeriod); }
    }

    public int totalMillenniums
    {
        get { return Mathf.FloorToInt(totalAges / (float) agesPerMillennium); }
    }

    /// <summary>
    /// Elapsed seconds since last time unit passing
    /// </summary>
    [ProtoMember(5)]
    public float timeSinceLastTimeUnit { get; private set; }

    /// <summary>
    /// Whether game time is running
    /// </summary>
    public bool isPlaying;

    private bool isInitialized;

    /// <summary>
    /// Seconds waiting to be added to the next Update's delta, even while paused.
    /// </summary>
    private float queueTime;

    public void QueueTime(float seconds)
    {
        queueTime += seconds;
    }

    public void TogglePlaying()
    {
        isPlaying = !isPlaying;
    }

    public void AddSystem(GameTimeSystem system)
    {
        modBuffer.Add(system);
    }

    public void RemoveSystem(GameTimeSystem system)
    {
        // Inserting at removeBuffer and then incrementing keeps removals ahead of additions. A
        // buffer [A added] followed by RemoveSystem(B) becomes [B, A] with removeBuffer 1.
        modBuffer.Insert(removeBuffer++, system);
    }

    private void Awake()
    {
    }

    public void Init()
    {
        totalTime = 0f;
        unscaledTotalTime = 0f;
        totalAges = 0;
        timeSinceLastTimeUnit = 0f;

        // Queuing one full time unit makes the first Update cross a time-unit boundary at once.
        // Init does not reset timeUnits.
        queueTime = secondsPerTimeUnit;

        isInitialized = true;
    }

    public void OnDeserialized()
    {
        // After a load, the saved counters come from the protobuf data, so only the flag needs
        // setting.
        isInitialized = true;
    }

    private void OnDestroy()
    {
        // Time speed defaults after game closes
        Time.timeScale = 1f;

        instance = null;
    }

    private void Update()
    {
        if (!isInitialized)
        {
            return;
        }

        unscaledTotalTime += Time.unscaledDeltaTime;
        // A time scale of 0 while paused makes Time.deltaTime 0, but queued seconds still advance
        // game time.
        Time.timeScale = isPlaying ? timeScale : 0f;

        float deltaTime = Time.deltaTime + queueTime;
        queueTime = 0f;

        #region UPDATE TIME

        UpdateTime(deltaTime);
        // The buffer is applied here, between the two phases, so a system added during TimeUpdate
        // already joins the time-unit phase of the same frame.
        ApplyModBuffer();

        #endregion UPDATE TIME

        #region UPDATE TIME UNIT

        UpdateTimeUnits(deltaTime);
        ApplyModBuffer();

        #endregion UPDATE TIME UNIT
    }

    private void UpdateTime(float deltaTime)
    {
        // With a maximumDeltaTime of 0.25 and a delta of 0.6, the slices are 0.25, 0.25 and 0.1. A
        // delta of exactly 0.5 gives two full slices and then a call with 0.
        while (deltaTime >= Time.maximumDeltaTime)
        {
            deltaTime -= Time.maximumDeltaTime;

            UpdateSystems(Time.maximumDeltaTime);
        }

        UpdateSystems(deltaTime);
    }

    private void UpdateTimeUnits(float deltaTime)
    {
        timeSinceLastTimeUnit += deltaTime;

        // Several time units can pass in one frame. At 2 seconds per unit, 5 accumulated seconds
        // yield two units and leave 1 second.
        while (timeSinceLastTimeUnit >= secondsPerTimeUnit)
        {
            timeSinceLastTimeUnit -= secondsPerTimeUnit;
            timeUnits++;

            UnityEngine.MonoBehaviour captured = this;
            // Time-unit listeners are passed to a coroutine helper with the unit's duration,
            // instead of being called in a direct loop like the other intervals.
            captured.StartGameTimeIterationCoroutine(timeUnitUpdate, TimeSpan.FromSeconds(secondsPerTimeUnit), updateTimeUnit);

            // At the defaults of 5 units per age and 2 seconds per unit, one age passes every 10
            // seconds.
            if (timeUnits == timeUnitsPerAge)
            {
                //reset time unit count 
                timeUnits = 0;

                //level up the age unit
                totalAges++;

                // The call order is millennium, then period, then cycle, then age. At age 1000
                // with the defaults, all four run.
                if (totalAges % agesPerMillennium == 0)
                {
                    for (int count = milleniumUpdate.Count, index = 0; index < count; index++)
                    {
                        IMilleniumUpdate item = milleniumUpdate[index];
                        try
                        {
                            item.MilleniumUpdate();
                        }
                        catch (System.Exception e)
                        {
                            UnityEngine.Debug.LogException(e);
                        }
                    }
                }

                if (totalAges % agesPerPeriod == 0)
                {
                    for (int count = periodUpdate.Count, index = 0; index < count; index++)
                    {
                        IPeriodUpdate item = periodUpdate[index];
                        try
                        {
                            item.PeriodUpdate();
                        }
                        catch (System.Exception e)
                        {
                            UnityEngine.Debug.LogException(e);
                        }
                    }
                }

                if (totalAges % agesPerCycle == 0)
                {
                    for (int count = cycleUpdate.Count, index = 0; index < count; index++)
                    {
                        ICycleUpdate item = cycleUpdate[index];
                        try
                        {
                            item.CycleUpdate();
                        }
                        catch (System.Exception e)
                        {
                            UnityEngine.Debug.LogException(e);
                        }
                    }
                }

                for (int count = ageUpdate.Count, index = 0; index < count; index++)
                {
                    IAgeUpdate item = ageUpdate[index];
                    try
                    {
                        item.AgeUpdate();
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
        }
    }

    private void UpdateSystems(float deltaTime)
    {
        // Publishes the slice length through the static deltaTime so TimeUpdate listeners can read
        // it.
        GameTime.deltaTime = deltaTime;

        for (int count = timeUpdate.Count, index = 0; index < count; index++)
        {
            ITimeUpdate item = timeUpdate[index];
            try
            {
                item.TimeUpdate();
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        // totalTime sums the slices, so it counts scaled time plus queued seconds.
        totalTime += deltaTime;
    }

    private void ApplyModBuffer()
    {
        // Removals run before additions. A system that is both removed and added in the same frame
        // therefore ends up registered, whichever call came first.
        for (int i = 0; i < removeBuffer; i++)
        {
            var system = modBuffer[i];
            timeUpdate.Remove(system as ITimeUpdate);
            timeUnitUpdate.Remove(system as ITimeUnitUpdate);
            ageUpdate.Remove(system as IAgeUpdate);
            periodUpdate.Remove(system as IPeriodUpdate);
            cycleUpdate.Remove(system as ICycleUpdate);
            milleniumUpdate.Remove(system as IMilleniumUpdate);
        }

        // A system that implements several interfaces joins each matching list, and one that
        // implements none only triggers a warning.
        for (int count = modBuffer.Count, index = removeBuffer; index < count; index++)
        {
            var system = modBuffer[index];

            bool has = false;

            if (system is ITimeUpdate)
            {
                timeUpdate.Add((ITimeUpdate) system);
                has = true;
            }

            if (system is ITimeUnitUpdate)
            {
                timeUnitUpdate.Add((ITimeUnitUpdate) system);
                has = true;
            }

            if (system is IAgeUpdate)
            {
                ageUpdate.Add((IAgeUpdate) system);
                has = true;
            }

            if (system is IPeriodUpdate)
            {
                periodUpdate.Add((IPeriodUpdate) system);
                has = true;
            }

            if (system is ICycleUpdate)
            {
                cycleUpdate.Add((ICycleUpdate) system);
                has = true;
            }

            if (system is IMilleniumUpdate)
            {
                milleniumUpdate.Add((IMilleniumUpdate) system);
                has = true;
            }

            if (!has)
            {
                Debug.LogWarningFormat(system, "{0} on {1} is a GameTimeSystem, but does not implement any time interfaces", system.GetType().Name, system.name);
            }
        }

        modBuffer.Clear();
        // Resetting the count along with the clear leaves the buffer with no pending removals.
        removeBuffer = 0;
    }

    #region global getters

    public static float GetTotalTime
    {
        get
        {
            const float defaultReturn = 0f;

            GameTime instance = GetInstance();
            // Returns 0 when no GameTime can be found.
            if (instance != null)
            {
                return instance.totalTime;
            }

            return defaultReturn;
        }
    }

    #endregion global getters
}
