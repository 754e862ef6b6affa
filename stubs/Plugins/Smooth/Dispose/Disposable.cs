// Stand-in for the Smooth.Foundations plugin (Smooth.Dispose): a value that is handed back when disposed.
using System;

namespace Smooth.Dispose {
	/// <summary>
	/// Wraps a borrowed value; Dispose (the end of a using block) gives it back.
	/// </summary>
	public class Disposable<T> : IDisposable {
		public readonly T value;
		private readonly Action<T> release;

		internal Disposable(T value, Action<T> release) {
			this.value = value;
			this.release = release;
		}

		public void Dispose() {
			release(value);
		}
	}
}
