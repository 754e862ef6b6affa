using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Beats at the tempo of the playing music, on unscaled time so that it keeps going while the game
/// is paused. Tick fires on every beat, SixSteps on every sixth beat and EightMeasure on every
/// eighth measure.
/// </summary>
public class Metronome : MonoBehaviour
{
    public UnityEvent Tick = new UnityEvent();
    public UnityEvent SixSteps = new UnityEvent();
    public UnityEvent EightMeasure = new UnityEvent();

    [SerializeField]
    private int beatsPerMeasure = 4;

    private float bpm;
    private float timer;
    private int beats;

    public void ChangeTempo(float bpm)
    {
        this.bpm = bpm;
    }

    private void Update()
    {
        if (bpm <= 0f)
            return;

        timer += Time.unscaledDeltaTime;
        float secondsPerBeat = 60.0f / bpm;
        while (timer >= secondsPerBeat)
        {
            timer -= secondsPerBeat;
            beats++;
            Tick.Invoke();
            if (beats % 6 == 0)
                SixSteps.Invoke();
            if (beats % (8 * beatsPerMeasure) == 0)
                EightMeasure.Invoke();
        }
    }
}
