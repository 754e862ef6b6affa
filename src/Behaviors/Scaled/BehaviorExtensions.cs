/*
 * Builds time-varying values from functions that are re-evaluated on every Invoke, and composes
 * them with Select and Combine. Reading Time starts a fresh clock, so each Timer or Lerp counts
 * from its own creation. For example, Timer01(2) gives 0.5 one second later and stays at 1 after
 * two seconds, and Lerp(0, 10, 2) then yields 5.
 */
using System;

using UnityEngine;

namespace Behaviors.Scaled {
	public static class BehaviorExtensions {
		public static Behavior<TResult> Select<TSource, TResult>(this Behavior<TSource> source, Func<TSource, TResult> selector) {
			return new Behavior<TResult>(() => selector(source.Invoke()));
		}
	}
	public static class Behavior {
		public static Behavior<float> Time {
			get {
				float initialTime = UnityEngine.Time.time;
				return new Behavior<float>(() => UnityEngine.Time.time - initialTime);
			}
		}
		public static Behavior<T> Constant<T>(T value) {
			return new Behavior<T>(() => value);
		}
		public static Behavior<TResult> Combine<T1, T2, TResult>(Behavior<T1> b1, Behavior<T2> b2, Func<T1, T2, TResult> combiner) {
			// Each Invoke evaluates b1 and then b2 before passing both to the combiner.
			return new Behavior<TResult>(() => combiner(b1.Invoke(), b2.Invoke()));
		}
		public static Behavior<float> Timer(float seconds) {
			return Time.Select(t => Mathf.Min(t, seconds));
		}
		public static Behavior<float> Timer01(float seconds) {
			// A zero duration returns a constant 1, so the division by seconds is never reached.
			return seconds == 0f? Constant(1f): Timer(seconds).Select(t => t / seconds);
		}
		public static Behavior<float> Lerp(float from, float to, float time) {
			return Timer01(time).Select(t => Mathf.Lerp(from, to, t));
		}
		public static Behavior<Vector2> Lerp(Vector2 from, Vector2 to, float time) {
			return Timer01(time).Select(t => Vector2.Lerp(from, to, t));
		}
		public static Behavior<Vector3> Lerp(Vector3 from, Vector3 to, float time) {
			return Timer01(time).Select(t => Vector3.Lerp(from, to, t));
		}
	}
}
