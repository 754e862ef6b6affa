/*
 * Each frame, works out which city influence areas contain each animal, follower, farm, mine and
 * ore on the map. It gathers every city's Influence component. For each object and each influence,
 * it adds the object to the matching set when the object's center tile is inside the area and
 * removes it otherwise. An object can therefore sit in several overlapping influences. A mine
 * whose isRaized flag is set is removed wherever it stands. Objects that leave the map lists are
 * not removed here; Influence.LateUpdate drops only entries that become null.
 */
using System.Collections.Generic;
using Smooth.Pools;
using UnityEngine;

namespace Sylatro
{
	[RequireComponent (typeof (Map))]
	public class InfluenceSystem : MonoBehaviour
	{
		Map map;
		/// <summary>
		/// Reused every frame: GetInfluences clears and refills it, so a caller must not keep it
		/// across frames.
		/// </summary>
		List <Influence> influenceList;

		void Awake ()
		{
			map = GetComponent <Map> ();
			influenceList = Memory.New <List <Influence>> ();
		}

		List <Influence> GetInfluences ()
		{
			List <City> cities = map.cities;
			int citiesCount = cities.Count;

			influenceList.Clear ();
			influenceList.Reserve (citiesCount);

			for (int i = 0; i < citiesCount; i++)
			{
				City city = cities [i];

				Influence influence = city.GetComponent <Influence> ();
				// Unity's bool conversion is false for a missing or destroyed component, so such
				// cities are logged and skipped instead of failing later.
				if (!influence)
				{
					Debug.LogWarning ("No Influence on city", city);
					continue;
				}
				influenceList.Add (influence);
			}

			return influenceList;
		}

		void Update ()
		{
			// The list is built once so that every pass below uses the same set of influences.
			List <Influence> influences = GetInfluences ();
			int influencesCount = influences.Count;
			// Antelopes and ostriches go into friendlyAnimals, while lions, hyenas and hippos go
			// into dangerousAnimals.
			UpdateFriendlyAnimals (map.antelopeHabitats, influences);
			UpdateFriendlyAnimals (map.ostrichHabitats, influences);

			UpdateDangerousAnimals (map.lionHabitats, influences);
			UpdateDangerousAnimals (map.hyenaHabitats, influences);
			UpdateDangerousAnimals (map.hippoHabitats, influences);

			List <Follower> followers = map.followers;
			for (int j = 0, followerCount = followers.Count; j < followerCount; j++)
			{
				Follower follower = followers [j];
				// If two cities both cover the follower's tile, the follower ends up in both sets;
				// stepping out of one city's area removes it only from that city's set.
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					// HashSet Add and Remove do nothing when the element is already present or
					// already absent. Repeating them every frame therefore keeps each set current
					// without clearing it.
					if (influence.HasTile (follower.centerTile))
					{
						influence.followers.Add (follower);
					}
					else
					{
						influence.followers.Remove (follower);
					}
				}
			}

			List <Farm> farms = map.farms;
			for (int j = 0, farmCount = farms.Count; j < farmCount; j++)
			{
				Farm farm = farms [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];

					if (influence.HasTile (farm.centerTile))
					{
						influence.farms.Add (farm);
					}
					else
					{
						influence.farms.Remove (farm);
					}
				}
			}

			List <Mine> metalMines = map.metalMines;
			for (int j = 0, metalMineCount = metalMines.Count; j < metalMineCount; j++)
			{
				Mine mine = metalMines [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					// A razed mine falls to the else branch and is removed even from an influence
					// that covers its tile.
					if (influence.HasTile (mine.centerTile) && !mine.isRaized)
					{
						influence.metalMines.Add (mine);
					}
					else
					{
						influence.metalMines.Remove (mine);
					}
				}
			}
			List <Ore> metalOres = map.metalOres;
			for (int j = 0; j < metalOres.Count; j++)
			{
				Ore ore = metalOres [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					// Ores have no razed check, so an ore stays listed as long as its tile is
					// inside the area.
					if (influence.HasTile (ore.centerTile))
					{
						influence.metalOres.Add (ore);
					}
					else
					{
						influence.metalOres.Remove (ore);
					}
				}
			}

			List <Mine> gemMines = map.gemMines;
			for (int j = 0, gemMineCount = gemMines.Count; j < gemMineCount; j++)
			{
				Mine mine = gemMines [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					if (influence.HasTile (mine.centerTile) && !mine.isRaized)
					{
						influence.gemMines.Add (mine);
					}
					else
					{
						influence.gemMines.Remove (mine);
					}
				}
			}
			List <Ore> gemOres = map.gemOres;
			for (int j = 0, gemOreCount = gemOres.Count; j < gemOreCount; j++)
			{
				Ore ore = gemOres [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					if (influence.HasTile (ore.centerTile))
					{
						influence.gemOres.Add (ore);
					}
					else
					{
						influence.gemOres.Remove (ore);
					}
				}
			}

			List <Mine> goldMines = map.goldMines;
			for (int j = 0, goldMineCount = goldMines.Count; j < goldMineCount; j++)
			{
				Mine mine = goldMines [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					if (influence.HasTile (mine.centerTile) && !mine.isRaized)
					{
						influence.goldMines.Add (mine);
					}
					else
					{
						influence.goldMines.Remove (mine);
					}
				}
			}
			List <Ore> goldOres = map.goldOres;
			for (int j = 0, goldOreCount = goldOres.Count; j < goldOreCount; j++)
			{
				Ore ore = goldOres [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					if (influence.HasTile (ore.centerTile))
					{
						influence.goldOres.Add (ore);
					}
					else
					{
						influence.goldOres.Remove (ore);
					}
				}
			}

			List <Mine> obsidianMines = map.obsidianMines;
			for (int j = 0, obsidianMineCount = obsidianMines.Count; j < obsidianMineCount; j++)
			{
				Mine mine = obsidianMines [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					if (influence.HasTile (mine.centerTile) && !mine.isRaized)
					{
						influence.obsidianMines.Add (mine);
					}
					else
					{
						influence.obsidianMines.Remove (mine);
					}
				}
			}
			List <Ore> obsidianOres = map.obsidianOres;
			for (int j = 0, obsidianOreCount = obsidianOres.Count; j < obsidianOreCount; j++)
			{
				Ore ore = obsidianOres [j];
				for (int k = 0; k < influencesCount; k++)
				{
					Influence influence = influences [k];
					if (influence.HasTile (ore.centerTile))
					{
						influence.obsidianOres.Add (ore);
					}
					else
					{
						influence.obsidianOres.Remove (ore);
					}
				}
			}
		}

		/// <summary>
		/// For each inhabitant of each habitat, adds it to friendlyAnimals of every influence
		/// containing its center tile and removes it from all the others.
		/// </summary>
		void UpdateFriendlyAnimals (List <Habitat> habitats, List <Influence> influences)
		{
			int habitatCount = habitats.Count;
			int influenceCount = influences.Count;
			for (int i = 0; i < habitatCount; i++)
			{
				Habitat habitat = habitats [i];
				// The list is borrowed per habitat and released after the inner loops, so no list
				// is allocated each frame.
				var animals = ListPool <Animal>.Instance.Borrow ();
				habitat.FillListWithInhabitants (animals, null);
				for (int j = 0, animalsCount = animals.Count; j < animalsCount; j++)
				{
					Animal animal = animals [j];
					for (int k = 0; k < influenceCount; k++)
					{
						Influence influence = influences [k];
						if (influence.HasTile (animal.centerTile))
						{
							influence.friendlyAnimals.Add (animal);
						}
						else
						{
							influence.friendlyAnimals.Remove (animal);
						}
					}
				}
				ListPool <Animal>.Instance.Release (animals);
			}
		}

		/// <summary>
		/// Same pass as UpdateFriendlyAnimals, but it writes dangerousAnimals.
		/// </summary>
		void UpdateDangerousAnimals (List <Habitat> habitats, List <Influence> influences)
		{
			int habitatCount = habitats.Count;
			int influencesCount = influences.Count;
			for (int i = 0; i < habitatCount; i++)
			{
				Habitat habitat = habitats [i];
				var animals = ListPool <Animal>.Instance.Borrow ();
				habitat.FillListWithInhabitants (animals, null);
				for (int j = 0, animalsCount = animals.Count; j < animalsCount; j++)
				{
					Animal animal = animals [j];

					for (int k = 0; k < influencesCount; k++)
					{
						Influence influence = influences [k];
						if (influence.HasTile (animal.centerTile))
						{
							influence.dangerousAnimals.Add (animal);
						}
						else
						{
							influence.dangerousAnimals.Remove (animal);
						}
					}
				}
				ListPool <Animal>.Instance.Release (animals);
			}
		}
	}
}
