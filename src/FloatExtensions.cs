/*
 * Fluent float helpers that wrap Mathf calls, plus one-sided clamps and conversion to Float01.
 */
using UnityEngine;

public static class FloatExtensions {
    public static float Pow(this float source, int n) {
        return Mathf.Pow(source, n);
    }

    public static float Abs(this float source) {
        return Mathf.Abs(source);
    }

    public static float Clamp(this float source, float min, float max) {
        return Mathf.Clamp(source, min, max);
    }

    public static float Clamp01(this float source) {
        return Mathf.Clamp01(source);
    }

    public static Float01 ToFloat01(this float source) {
        return new Float01(source);
    }

    /// <summary>
    /// Only raises values below min; with the default min of 0, -2.5f.ClampMin() gives 0 and 3f
    /// stays 3.
    /// </summary>
    public static float ClampMin(this float source, float min = 0f) {
        return source < min ? min : source;
    }

    /// <summary>
    /// Only lowers values above max; 7f.ClampMax(5f) gives 5.
    /// </summary>
    public static float ClampMax(this float source, float max) {
        return source > max ? max : source;
    }


    /// <summary>
    /// Mathf.RoundToInt sends halves to the even integer, so 2.5f gives 2 and 3.5f gives 4.
    /// </summary>
    public static int RoundToInt(this float f) {
        return Mathf.RoundToInt(f);
    }
}
