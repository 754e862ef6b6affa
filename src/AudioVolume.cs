using UnityEngine;

/// <summary>
/// Turns a volume slider's 0..1 into the decibels an AudioMixer takes.
/// </summary>
public static class AudioVolume
{
    private const float silentDecibels = -80f;

    /// <summary>
    /// 1 gives 0 dB, 0.5 about -6 dB, and 0 (or anything that rounds to it) -80 dB, the mixer's
    /// silence.
    /// </summary>
    public static float NormalizedToReal(float normalized)
    {
        if (normalized <= 0.0001f)
        {
            return silentDecibels;
        }
        return Mathf.Max(silentDecibels, 20f * Mathf.Log10(Mathf.Min(normalized, 1f)));
    }
}
