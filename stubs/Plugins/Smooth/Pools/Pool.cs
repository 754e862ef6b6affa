// Stand-in for the Smooth.Foundations plugin (Smooth.Pools): what every pool shares.
using System;
using System.Collections.Generic;

namespace Smooth.Pools {
	/// <summary>
	/// Every pool made is known here, so that ClearAll can empty them all.
	/// </summary>
	public abstract class Pool {
		private static readonly List<WeakReference<Pool>> pools = new List<WeakReference<Pool>>();

		protected Pool() {
			pools.RemoveAll(reference => !reference.TryGetTarget(out _));
			pools.Add(new WeakReference<Pool>(this));
		}

		/// <summary>
		/// Drops the instances that every pool keeps; pools make new ones as they are borrowed.
		/// </summary>
		public static void ClearAll() {
			foreach (WeakReference<Pool> reference in pools) {
				Pool pool;
				if (reference.TryGetTarget(out pool)) {
					pool.Clear();
				}
			}
		}

		protected abstract void Clear();
	}
}
