/*
 * Returns plain Func closures that measure unscaled time from the moment each method, or the Time
 * property, is called. They map that elapsed time onto lerped values, optionally through a sine
 * ease or an AnimationCurve.
 */
using System;
using UnityEngine;

public static class Closures
{
    public static Func<float> Time
    {
        get
        {
            var timeStarted = UnityEngine.Time.unscaledTime;
            return () => UnityEngine.Time.unscaledTime - timeStarted;
        }
    }

    public static Func<float> Timer(float duration)
    {
        var timeStarted = UnityEngine.Time.unscaledTime;
        // Elapsed time is passed through ClampMax with duration.
        return () => (UnityEngine.Time.unscaledTime - timeStarted).ClampMax(duration);
    }

    public static Func<float> Timer01(float duration)
    {
        var timer = Timer(duration);
        return () => timer()/duration;
    }

    public static Func<float> TimedLerp(float from, float to, float duration)
    {
        var t = Timer01(duration);
        return () => Mathf.Lerp(from, to, t());
    }

    public static Func<int> TimeLerpInt(int from, int to, float duration)
    {
        var t = Timer01(duration);
        return () => Mathf.RoundToInt(Mathf.Lerp(from, to, t()));
    }

    public static Func<float> TimedSineLerp(float from, float to, float duration)
    {
        var t = Timer01(duration);
        // This is a sine ease-out: at half the duration sin(pi/4) is about 0.707, so the value is
        // already about 71% of the way.
        return () => Mathf.Lerp(from, to, Mathf.Sin(t()*Mathf.PI/2.0f));
    }

    public static Func<float> TimeLerpWithCurve(float from, float to, AnimationCurve curve)
    {
        var duration = curve.keys.First().time;
        var endTime = curve.keys.Last().time;
        // duration holds the first key's time, and the timer runs for the span between the first
        // and last keys. Keys at 1 and 3 give a 2-second run that evaluates the curve from 1 to 3.
        var animationDuration = endTime - duration;
        var timer = Timer(animationDuration);

        // Evaluation starts at the first key's time.
        return () => Mathf.Lerp(from, to, curve.Evaluate(duration + timer()));
    }
}
