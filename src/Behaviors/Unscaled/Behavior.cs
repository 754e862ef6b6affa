/*
 * Builds time-driven values as Behavior delegates that are sampled by invoking them with no
 * arguments, and each sample is recomputed from the current unscaled clock. Time records its start
 * when the property is read. Timer and Timer01 cap that elapsed time and scale it to a 0 to 1
 * progress value. Lerp and TransformLerpUpdate map that progress onto values or onto a transform.
 * Select and Combine only wrap other behaviors, so nothing is evaluated until the outer delegate
 * is called.
 */
using System;
using System.Linq;
using Smooth.Algebraics;
using UnityEngine;

namespace Behaviors.Unscaled
{
    public static class BehaviorExtensions
    {
        public static Behavior<TResult> Select<TSource, TResult>(this Behavior<TSource> source, Func<TSource, TResult> selector)
        {
            // The selector runs on every sample of the result, never when the behavior is built.
            return new Behavior<TResult>(() => selector(source()));
        }

        public static System.Collections.Generic.IEnumerable<TSource> ToEnumerable<TSource>(
            this Behavior<TSource> source)
        {
            // LINQ Select is deferred, so source is sampled only as each element is enumerated,
            // not when ToEnumerable returns.
            return IEnumerableExtension.Repeat(default(Unit))
                .Select(_ => source());
        }
    }

    public static class Behavior
    {
        public static Behavior<float> Time
        {
            get
            {
                // This is read once per access of the property, so every read of Time yields a new
                // clock that starts at zero.
                var initialTime = UnityEngine.Time.unscaledTime;
                return new Behavior<float>(() => UnityEngine.Time.unscaledTime - initialTime);
            }
        }

        public static Behavior<T> Constant<T>(T value)
        {
            return new Behavior<T>(() => value);
        }

        public static Behavior<TResult> Combine<T1, T2, TResult>(Behavior<T1> b1, Behavior<T2> b2,
            Func<T1, T2, TResult> combiner)
        {
            return new Behavior<TResult>(() => combiner(b1(), b2()));
        }

        public static Behavior<float> Timer(float seconds)
        {
            return Time.Select(t => Mathf.Min(t, seconds));
        }

        public static Behavior<float> Timer01(float seconds)
        {
            // A zero duration yields 1 at once instead of dividing by zero. Otherwise, with
            // seconds 2, one second in gives 0.5 and three seconds in gives 1, because Timer caps
            // at 2.
            return seconds == 0 ? Constant(1.0f) : Timer(seconds).Select(t => t/seconds);
        }

        public static Behavior<float> Lerp(float from, float to, float time)
        {
            return Timer01(time).Select(t => Mathf.Lerp(from, to, t));
        }

        public static Behavior<Vector2> Lerp(Vector2 from, Vector2 to, float time)
        {
            return Timer01(time).Select(t => Vector2.Lerp(from, to, t));
        }

        public static Behavior<Vector3> Lerp(Vector3 from, Vector3 to, float time)
        {
            return Timer01(time).Select(t => Vector3.Lerp(from, to, t));
        }

        public static Action TransformLerpUpdate(Transform transform, Vector3 toPosition, Quaternion toRotation, AnimationCurve curve, float time)
        {
            // The timer and the start pose are captured when this method is called, so the
            // returned action must then be invoked each frame to advance the motion.
            var timer = Timer01(time);
            var fromPosition = transform.position;
            var fromRotation = transform.rotation;
            return () =>
            {
                var t = timer();
                // Unclamped interpolation lets curve values outside 0 to 1 overshoot or undershoot
                // the endpoints.
                transform.position = Vector3.LerpUnclamped(fromPosition, toPosition, curve.Evaluate(t));
                transform.rotation = Quaternion.SlerpUnclamped(fromRotation, toRotation, curve.Evaluate(t));
            };
        }
    }
}
