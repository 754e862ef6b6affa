/*
 * Calls delegates only when they are not null, for Actions taking zero to three arguments, and
 * wraps an Action so that it runs at most once per given number of seconds. Each throttled wrapper
 * keeps its own last-run time in a captured local. That time is set when the wrapper is built, so
 * the first call that runs the Action comes only after a full period has passed.
 */
using System;
using UnityEngine;

public static class ActionExtensions
{

    public static void SafeInvoke(this Action source)
    {
        if (source != null) source();
    }
    public static void SafeInvoke<T>(this Action<T> source, T obj)
    {
        if (source != null) source(obj);
    }
    public static void SafeInvoke<T1, T2>(this Action<T1, T2> source, T1 obj1, T2 obj2)
    {
        if (source != null) source(obj1, obj2);
    }
    public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> source, T1 obj1, T2 obj2, T3 obj3)
    {
        if (source != null) source(obj1, obj2, obj3);
    }

    public static Action Interval(this Action source, float seconds)
    {
        float lastTime = Time.time;
        return () =>
        {
            // Time.time is scaled game time and does not advance while Time.timeScale is 0, so
            // this wrapper pauses with the game; UnscaledInterval below keeps counting.
            if (Time.time-lastTime >= seconds)
            {
                lastTime = Time.time;
                source();
            }
        };
    }

    public static Action UnscaledInterval(this Action source, float seconds)
    {
        float lastTime = Time.unscaledTime;
        return () =>
        {
            if (Time.unscaledTime - lastTime >= seconds)
            {
                lastTime = Time.unscaledTime;
                source();
            }
        };
    }
}
