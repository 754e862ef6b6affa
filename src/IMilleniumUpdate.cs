/// <summary>
/// Contract for any object that exposes a MilleniumUpdate callback with no arguments.
/// </summary>
public interface IMilleniumUpdate {
	void MilleniumUpdate();
}
