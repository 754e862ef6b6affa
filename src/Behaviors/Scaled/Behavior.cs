/*
 * Declares a parameterless delegate that produces a value of type T.
 */
namespace Behaviors.Scaled {
	public delegate T Behavior<T>();
}
