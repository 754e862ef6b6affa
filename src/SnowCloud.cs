/*
 * Drives one cloud: its scale is held back by a per-cloud random threshold, and its position is an
 * outside behaviour plus a vertical sine wiggle, applied on every time tick.
 */
using UnityEngine;
using Behaviors.Scaled;

public class SnowCloud : GameTimeSystem, ITimeUpdate {

    public ParticleSystem snow;

    public Vector3 BaseScale { get; set; }

    public Vector3 BasePosition { get; set; }

    public float ScaleScalar { get; set; }

    private Behaviors.Scaled.Behavior<Vector3> position;

    private Behaviors.Scaled.Behavior<Vector3> wiggle;

    private Vector3 startPosition;

    private Vector3 goalPosition;

    private float scaleThreshold;

    private void Awake () {
        snow.Stop();

        var time = Behavior.Time;
        var timeOffset = Random.Range(0, Mathf.PI * 2);

        ScaleScalar = 1;
        position = () => transform.position;
        // A random phase for each cloud keeps neighbouring clouds from bobbing in step.
        wiggle = time.Select(t => Vector3.up * Mathf.Sin(t * SeasonManager.values.snowCloudWiggleSpeed + timeOffset) * SeasonManager.values.snowCloudWiggleAmount);
        scaleThreshold = Random.Range(0f, 0.5f);
    }

    private void Start () {
        if (SeasonManager.instance.CurrentSeasonType == SeasonType.Rain) {
            snow.Play();
        }
    }

    public void SetScale (float scale) {
        // Remaps scale above the threshold into 0–1, e.g. threshold 0.2 and scale 0.6 give 0.4/0.8
        // = 0.5; below the threshold the cloud stays at zero, so clouds appear one after another.
        var scaleOffset = scale < scaleThreshold ? 0 : (scale - scaleThreshold) / (1f - scaleThreshold);
        transform.localScale = scaleOffset * ScaleScalar * BaseScale;
    }

    public void SetPosition (Behavior<Vector3> behavior) {
        // The wiggle is added on top of whatever path the caller supplies.
        position = Behavior.Combine(behavior, wiggle, (x,y) => x+y);
    }

    void ITimeUpdate.TimeUpdate () {
        transform.position = position();
    }
}
