// Stand-in for the Smooth.Foundations plugin (Smooth.Algebraics): a pair of values.
namespace Smooth.Algebraics {
	public struct Tuple<T1, T2> {
		public readonly T1 _1;
		public readonly T2 _2;

		public Tuple(T1 _1, T2 _2) {
			this._1 = _1;
			this._2 = _2;
		}
	}
}
