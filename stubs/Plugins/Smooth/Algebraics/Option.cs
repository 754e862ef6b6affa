// Stand-in for the Smooth.Foundations plugin (Smooth.Algebraics): ways to make an Option.
namespace Smooth.Algebraics {
	public static class Option {
		public static Option<T> Some<T>(T value) {
			return new Option<T>(value);
		}

		/// <summary>
		/// None for a null value, else some.
		/// </summary>
		public static Option<T> Create<T>(T value) {
			return value == null ? Option<T>.None : new Option<T>(value);
		}

		/// <summary>
		/// None for a null value, else some.
		/// </summary>
		public static Option<T> ToOption<T>(this T value) {
			return Create(value);
		}
	}
}
