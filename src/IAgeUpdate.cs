/// <summary>
/// Contract for any object that exposes an AgeUpdate callback with no arguments.
/// </summary>
public interface IAgeUpdate {
	void AgeUpdate();
}
