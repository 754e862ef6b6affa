/*
 * Timing and motion settings for remnants, kept as a Unity asset and exposed read-only through
 * properties. Remnant adds Time.deltaTime to its timers, so these durations are in seconds. By
 * default, models change every 60 seconds, sinking takes 2 seconds and the whole lifetime is 200
 * seconds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RemnantValues", menuName = "Values/Remnant Values", order = 13)]
public class RemnantValues : ScriptableObject
{
    #region InspectorSetUpFields
    [SerializeField]
    private float totalLifetime = 200f;
    [SerializeField]
    private float modelChangeInterval = 60f;
    [SerializeField]
    private float sinkTime = 2f;
    [SerializeField]
    private AnimationCurve sinkCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [SerializeField]
    private float sinkMagnitude = 1f;
    #endregion

    public float TotalLifetime { get { return totalLifetime; } }
    public float ModelChangeInterval { get { return modelChangeInterval; } }
    public float SinkTime { get { return sinkTime; } }
    public AnimationCurve SinkCurve { get { return sinkCurve; } }
    public float SinkMagnitude { get { return sinkMagnitude; } }
}
