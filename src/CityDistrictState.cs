/*
 * Lists the three states a city district can be in: Empty, Created or Razed.
 */
using UnityEngine;

public enum CityDistrictState {
	Empty, Created, Razed
}
