// Stand-in for the Smooth.Foundations plugin (Smooth.Collections): shuffling lists.
using System.Collections.Generic;

namespace Smooth.Collections {
	/// <summary>
	/// Draws from the engine's Random, so a seeded game shuffles the same way again.
	/// </summary>
	public static class IListExtensions {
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
