// Stand-in for the Smooth.Foundations plugin (Smooth.Pools): the shared pool of lists.
using System.Collections.Generic;

namespace Smooth.Pools {
	/// <summary>
	/// Lists are cleared as they are released.
	/// </summary>
	public class ListPool<T> : Pool<List<T>> {
		public static readonly ListPool<T> Instance = new ListPool<T>();

		private ListPool() : base(() => new List<T>(), list => list.Clear()) { }
	}
}
