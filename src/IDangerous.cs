/// <summary>
/// Lets an object be set as a threat, update that threat and report danger.
/// </summary>
public interface IDangerous {
	void SetAsThreat();
	void UpdateThreat();
	bool IsDangerous { get; }
}
