using System;
using System.Collections;
using System.Collections.Generic;
using Smooth.Algebraics;
using Smooth.Pools;
using UnityEngine;

public static class ListExtension {
    /// <summary>
    /// Swaps from both ends toward the middle in place; with an odd count the middle item stays
    /// put.
    /// </summary>
    public static void Reverse_NoAlloc<T>(this IList<T> list) {
        int cnt = list.Count;
        int hlf = cnt/2;
        for (int i = 0; i < hlf; ++i) {
            int ri   = cnt - i - 1;
            var temp = list[i];
            list[i]  = list[ri];
            list[ri] = temp;
        }
    }

    /// <summary>
    /// Returns a new list; the source is left unchanged.
    /// </summary>
    public static List<T> CopyReverse<T>(this List<T> list) {
        var reverse = Memory.NewList<T>(list.Count);
        for (int i = list.Count - 1; i >= 0; --i) {
            reverse.Add(list[i]);
        }

        return reverse;
    }


    /// <summary>
    /// Appends to the end of to and does not clear it first.
    /// </summary>
    public static void CopyReverse<T>(this List<T> list , List<T> to) {
        to.Reserve(list.Count);
        for (int i = list.Count - 1; i >= 0; --i) {
            to.Add(list[i]);
        }
    }


    /// <summary>
    /// count is extra room beyond the current Count, not a total capacity; capacity only ever
    /// grows.
    /// </summary>
    public static void Reserve<T>(this List<T> list, int count) {
        var newCount = list.Count + count;
        if (list.Capacity < newCount) {
            list.Capacity = newCount;
        }
    }


    // Like pop
    public static void RemoveLast<T>(this IList<T> list) {
        // The list must not be empty, or RemoveAt gets index -1 and throws.
        var count = list.Count - 1;
        list.RemoveAt(count);
    }


    // Removes the item at the given index and returns it
    public static T TakeAt<T>(this IList<T> list, int index) {
        var r = list[index];
        list.RemoveAt(index);
        return r;
    }

    // Like a pop + return op that
    // removes the last item,
    // and returns it
    public static T TakeLast<T>(this IList<T> list) {
        // The list must not be empty.
        var count = list.Count - 1;
        var r     = list[count];
        list.RemoveAt(count);
        return r;
    }

    // Taking a random element
    public static T TakeRandom<T>(this IList<T> list) {
        // Random.Range(inclusive, exclusive)
        int i = UnityEngine.Random.Range(0, list.Count);
        var r = list[i];
        // RemoveAt shifts every later element down; the list must not be empty.
        list.RemoveAt(i);
        return r;
    }

    // Random
    public static T RandomEntry<T>(this IList<T> list) {
        // An empty list throws here; RandomElement returns Nothing instead.
        var i = UnityEngine.Random.Range(0, list.Count);
        return list[i];
    }

    public static Maybe<T> RandomElement<T>(this IList<T> list) {
        return list.Count == 0 ? Maybe.Nothing : Maybe.Just(list[UnityEngine.Random.Range(0, list.Count)]);
    }


    // Query functions

    public static T First<T>(this IList<T> list) {
        // An empty list throws.
        return list[0];
    }


    public static T Last<T>(this IList<T> list) {
        return list[list.Count - 1];
    }

    /// <summary>
    /// Spreads the actions evenly over timeSpan of game time: 10 items over 5 s give a 0.5 s
    /// interval. Each frame runs as many as the accumulated time covers, then resets the timer, so
    /// time past the last whole interval is not carried over. An empty list ends at once.
    /// </summary>
    public static IEnumerator IterateOverGameTime<T>(this IList<T> list, TimeSpan timeSpan, Action<T> action) {
        if (list.Count > 0) {
            float timer              = 0f;
            var   interval           = (float)(timeSpan.TotalSeconds / list.Count);
            int   nextIterationStart = 0;
            while (nextIterationStart < list.Count) {
                timer += GameTime.deltaTime;
                // do as many iterations as we can assume up to this point
                var iterationAssumed = Mathf.FloorToInt(timer / interval);
                // do as many iterations as there is simply elements remaining
                var iterationsRemaining = list.Count - nextIterationStart;
                var count               = Mathf.Min(iterationAssumed, iterationsRemaining);
                for (int i = 0; i < count; i++) {
                    action(list[nextIterationStart + i]);
                }
                if (count > 0) {
                    timer = 0f;
                    nextIterationStart += count;
                }
                yield return null;
            }
        }
    }

    public static IEnumerator IterateOverGameTime<T>(this IList<T> list, TimeSpan timeSpan,
                                                     Func<TimeSpan, T, IEnumerator> action) {
        // Each action coroutine is yielded, so it runs to completion before the next one starts.
        // The timer adds only the frames this routine sees, so time spent inside an action is not
        // counted toward the schedule.
        var intervalAsTimeSpan = list.Count > 0 ? TimeSpan.FromSeconds(timeSpan.TotalSeconds / list.Count) : TimeSpan.Zero;
        if (list.Count > 0) {
            // Do the first iteration now immediately, otherwise we will wait for no reason
            yield return action(intervalAsTimeSpan, list[0]);
            // For the next iterations, use the previous timer for game time computations
            float timer              = 0f;
            var   interval           = (float)intervalAsTimeSpan.TotalSeconds;
            var   indexStart         = 1;
            while (indexStart < list.Count) {
                timer += GameTime.deltaTime;


                var numElementsLeft = list.Count - indexStart;
                // do as many iterations as we can assume up to this point
                var numIterationsAssumed = Mathf.FloorToInt(timer / interval);
                // do as many iterations as we can assume, OR the num elements left
                var numIterationsClamped = Mathf.Min(numIterationsAssumed, numElementsLeft);

                var indexCount = 0;
                while (indexCount < numIterationsClamped) {
                    yield return action(intervalAsTimeSpan, list[indexStart + indexCount]);
                    ++indexCount;
                }

                // if we are here, we actually popped out from the iterator above.
                if (indexCount > 0) {
                    timer = 0f;
                    indexStart += indexCount;
                }
                yield return null;
            }

            // One more frame passes before the coroutine ends.
            yield return null;
        }
    }
}
