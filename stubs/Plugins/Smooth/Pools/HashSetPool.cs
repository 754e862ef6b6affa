// Stand-in for the Smooth.Foundations plugin (Smooth.Pools): the shared pool of hash sets.
using System.Collections.Generic;

namespace Smooth.Pools {
	/// <summary>
	/// Sets are cleared as they are released.
	/// </summary>
	public class HashSetPool<T> : Pool<HashSet<T>> {
		public static readonly HashSetPool<T> Instance = new HashSetPool<T>();

		private HashSetPool() : base(() => new HashSet<T>(), set => set.Clear()) { }
	}
}
