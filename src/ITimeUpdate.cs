/// <summary>
/// Contract for any object that exposes a TimeUpdate callback with no arguments.
/// </summary>
public interface ITimeUpdate {
	void TimeUpdate();
}
