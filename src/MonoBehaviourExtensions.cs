/*
 * Coroutine helpers for MonoBehaviour. They start a list iteration spread over game time, a
 * delayed action, a routine with a completion callback, or a stoppable CoroutineEx, and each runs
 * on the given behaviour. Every method returns the Unity Coroutine handle, or a CoroutineEx
 * holding it, so callers can stop it later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MonoBehaviourExtensions {
    /// <summary>
    /// Passes the list and span to IterateOverGameTime, which spreads the action calls across
    /// timeSpan of game time.
    /// </summary>
    public static Coroutine StartGameTimeIterationCoroutine<T>(this MonoBehaviour monoBehaviour, List<T> list,
                                                               TimeSpan timeSpan, Action<T> action) {
        return monoBehaviour.StartCoroutine(list.IterateOverGameTime(timeSpan, action));
    }


    public static Coroutine StartGameTimeIterationCoroutine<T>(this MonoBehaviour monoBehaviour, List<T> list,
                                                               TimeSpan timeSpan, Func<TimeSpan, T, IEnumerator> action) {
        return monoBehaviour.StartCoroutine(list.IterateOverGameTime(timeSpan, action));
    }


    /// <summary>
    /// Waits with WaitForSeconds, which follows Unity's scaled time, then runs action once.
    /// </summary>
    public static Coroutine DelayAction(this MonoBehaviour source, float seconds, Action action) {
        return source.StartCoroutine(DelayActionRoutine(seconds, action));
    }

    /// <summary>
    /// Runs routine inside a wrapper, so onCompleted fires only after routine finishes. If the
    /// coroutine is stopped first, onCompleted never runs.
    /// </summary>
    public static Coroutine StartCoroutine(this MonoBehaviour source, IEnumerator routine, Action onCompleted) {
        return source.StartCoroutine(OnCompletedRoutine(routine, onCompleted));
    }

    public static Coroutine StartCoroutine(this MonoBehaviour source, IEnumerable enumerable, Action onCompleted) {
        return source.StartCoroutine(OnCompletedRoutine(enumerable.GetEnumerator(), onCompleted));
    }

    static IEnumerator DelayActionRoutine(float seconds, Action action) {
        yield return new WaitForSeconds(seconds);
        action();
    }


    static IEnumerator OnCompletedRoutine(IEnumerator routine, Action onCompleted) {
        // Yielding an IEnumerator makes Unity run it as a nested coroutine to the end before
        // resuming here.
        yield return routine;
        onCompleted();
    }


    // A StartCoroutine that allows the inner coroutine to be stopped early
    // without having to use a large amount of bools
    public static CoroutineEx StartCoroutineEx(this MonoBehaviour obj, IEnumerator coroutine) {
        // The CoroutineEx must exist before its InternalRoutine can be started. The returned Unity
        // handle is then stored back on it.
        var ex = new CoroutineEx();
        ex.coroutine = obj.StartCoroutine(ex.InternalRoutine(coroutine, obj));
        return ex;
    }
}
