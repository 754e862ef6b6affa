// Stand-in for the Smooth.Foundations plugin (Smooth.Pools): a pool that hands out and takes back instances.
using System;
using System.Collections.Generic;
using Smooth.Dispose;

namespace Smooth.Pools {
	/// <summary>
	/// Keeps released instances and hands them out again on Borrow; creates a new one only when none is kept.
	/// </summary>
	public class Pool<T> : Pool {
		private readonly Stack<T> values = new Stack<T>();
		private readonly Func<T> create;
		private readonly Action<T> reset;

		/// <param name="create">Makes a new instance when the pool is empty.</param>
		/// <param name="reset">Clears an instance as it is released into the pool.</param>
		public Pool(Func<T> create, Action<T> reset) {
			this.create = create;
			this.reset = reset;
		}

		public T Borrow() {
			return values.Count > 0 ? values.Pop() : create();
		}

		public void Release(T value) {
			reset(value);
			values.Push(value);
		}

		/// <summary>
		/// Borrows an instance wrapped so that disposing the wrapper releases it into this pool.
		/// </summary>
		public Disposable<T> BorrowDisposable() {
			return new Disposable<T>(Borrow(), Release);
		}

		protected override void Clear() {
			values.Clear();
		}
	}
}
