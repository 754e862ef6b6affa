/*
 * Event payload pairing a city with one of its districts.
 */
namespace GameEvents {
	public struct CityDistrictEvent {
		public City city;
		public CityDistrict district;
	}
}
