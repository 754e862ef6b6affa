/*
 * Event payload carrying a city, a Need and a TraitAlignment for a revealed trait.
 */
namespace GameEvents {
	public struct CityTraitRevealedEvent {
		public City city;
		public Need need;
		public TraitAlignment alignment;
	}
}
