/*
 * Declares a parameterless delegate returning T, shaped like the one in Behaviors.Scaled.
 */
namespace Behaviors.Unscaled {
	public delegate T Behavior<T>();
}
