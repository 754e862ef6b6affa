// Stand-in for the Smooth.Foundations plugin (Smooth.Algebraics): a value of one of two types.
using System;

namespace Smooth.Algebraics {
	/// <summary>
	/// Holds either a left value or a right value.
	/// </summary>
	public struct Either<L, R> {
		public readonly bool isLeft;
		public readonly L leftValue;
		public readonly R rightValue;

		private Either(bool isLeft, L leftValue, R rightValue) {
			this.isLeft = isLeft;
			this.leftValue = leftValue;
			this.rightValue = rightValue;
		}

		public static Either<L, R> Left(L value) {
			return new Either<L, R>(true, value, default(R));
		}

		public static Either<L, R> Right(R value) {
			return new Either<L, R>(false, default(L), value);
		}

		public bool isRight { get { return !isLeft; } }

		/// <summary>
		/// Runs leftAction on a left value or rightAction on a right value.
		/// </summary>
		public void ForEach(Action<L> leftAction, Action<R> rightAction) {
			if (isLeft) {
				leftAction(leftValue);
			} else {
				rightAction(rightValue);
			}
		}
	}
}
