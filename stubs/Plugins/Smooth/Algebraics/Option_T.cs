// Stand-in for the Smooth.Foundations plugin (Smooth.Algebraics): an optional value.
using System;

namespace Smooth.Algebraics {
	/// <summary>
	/// Either holds a value (some) or holds none.
	/// </summary>
	public struct Option<T> {
		public static readonly Option<T> None = new Option<T>();

		public readonly bool isSome;
		public readonly T value;

		public Option(T value) {
			this.isSome = true;
			this.value = value;
		}

		public bool isNone { get { return !isSome; } }

		public Option<U> Select<U>(Func<T, U> selector) {
			return isSome ? new Option<U>(selector(value)) : Option<U>.None;
		}

		public Option<U> SelectMany<U>(Func<T, Option<U>> selector) {
			return isSome ? selector(value) : Option<U>.None;
		}

		public Option<T> Where(Func<T, bool> predicate) {
			return isSome && predicate(value) ? this : None;
		}

		public void ForEach(Action<T> action) {
			if (isSome) {
				action(value);
			}
		}

		public T ValueOr(T noneValue) {
			return isSome ? value : noneValue;
		}
	}
}
