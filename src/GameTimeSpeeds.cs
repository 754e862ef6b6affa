/*
 * Maps speed indices to time scales on a GameTime. The player's chosen index is saved and applied
 * unless temporary overrides are stacked on top. The top override wins, and popping the last one
 * restores the chosen speed. Every applied index is clamped into the speeds array.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class GameTimeSpeeds : MonoBehaviour
{
    public static GameTimeSpeeds Instance { get; private set; }

    /// <summary>Speed indices with a fixed meaning: the first speed pauses the game.</summary>
    public static class Index
    {
        public const int FULLPAUSE = 0;
    }

    [SerializeField]
    private GameTime gameTime;
    [SerializeField]
    private int defaultSpeed;
    [SerializeField]
    private float[] speeds;

    private const string speedTutorialPageName = "GameSpeed";

    [ProtoMember(1)]
    private int _chosenSpeedIndex;

    private int _currentSpeedIndex;
    public int CurrentSpeedIndex { get { return _currentSpeedIndex; } }

    // Stack for speed overrides
    private Stack<int> overrideSpeed = new Stack<int>(2);

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Set gameTime to defaultSpeed
    public void SetDefaultSpeed()
    {
        SetSpeed(defaultSpeed);
    }

    public void OnDeserialized()
    {
        // On load, restores the saved speed and syncs any ScriptableSpeed in the scene to the same
        // index.
        ApplySpeed(_chosenSpeedIndex);

        ScriptableSpeed scriptableSpeed = FindObjectOfType<ScriptableSpeed>();

        if (scriptableSpeed != null)
        {
            scriptableSpeed.SetSpeed(_chosenSpeedIndex);
        }
    }

    // Set gameTime to speed
    public void SetSpeed(int index)
    {
        // This runs on every SetSpeed call, including SetDefaultSpeed, so choosing a speed always
        // opens the speed tutorial page.
        InformationPanel.instance.Open(speedTutorialPageName, false);

        _chosenSpeedIndex = index;

        // While overrides are active, the choice is stored but only applied once every override
        // has been popped.
        if (overrideSpeed.Count == 0)
        {
            ApplySpeed(_chosenSpeedIndex);
        }
    }

    // Push a temporary override speed
    public void PushOverrideSpeed(int index)
    {
        overrideSpeed.Push(index);
        ApplySpeed(index);
    }

    // Pop the active override speed
    public void PopOverrideSpeed()
    {
        // A pop on an empty stack is ignored and simply reapplies the chosen speed.
        if (overrideSpeed.Count > 0)
        {
            overrideSpeed.Pop();
        }

        if (overrideSpeed.Count > 0)
        {
            ApplySpeed(overrideSpeed.Peek());
        } else
        {
            ApplySpeed(_chosenSpeedIndex);
        }
    }

    // Called from SetSpeed or PopOverrideSpeed
    private void ApplySpeed(int index)
    {
        // With four speeds, an index of 9 clamps to 3 and an index of -2 clamps to 0.
        _currentSpeedIndex = Mathf.Clamp(index, 0, speeds.Length - 1);
        float speed = speeds[_currentSpeedIndex];
        gameTime.timeScale = speed;
    }
}
