// Stand-in for the Smooth.Foundations plugin (Smooth.Collections): random picks from lists.
using System.Collections.Generic;
using Smooth.Algebraics;

namespace Smooth.Collections {
	/// <summary>
	/// Draws from the engine's Random, so a seeded game picks the same way again.
	/// </summary>
	public static class IListExtensions {
		/// <summary>
		/// A random element, or none for an empty list.
		/// </summary>
		public static Option<T> Random<T>(this IList<T> list) {
			return list.Count > 0 ? new Option<T>(list[UnityEngine.Random.Range(0, list.Count)]) : Option<T>.None;
		}

		/// <summary>
		/// Puts the elements in a random order, in place.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list) {
			for (int i = list.Count - 1; i > 0; i--) {
				int j = UnityEngine.Random.Range(0, i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
		}
	}
}
