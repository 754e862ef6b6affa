/*
 * Event payload reporting that a terraform project started or completed.
 */
namespace GameEvents {
	public struct TerraformEvent {
		public CityTerraformProject project;
		public Type type;

		public enum Type { Started, Completed };
	}
}
