/// <summary>
/// Contract for any object that exposes a CycleUpdate callback with no arguments.
/// </summary>
public interface ICycleUpdate {
	void CycleUpdate();
}
