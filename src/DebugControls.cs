/*
 * Each frame, checks function and punctuation keys and runs debug actions on the map, world and
 * camera. The actions change camera speed, add random commandments, spawn a populated city, add
 * births, fill needs and storage, force a war, remove a city and log followers. Because every key
 * is read with GetKeyDown, each action runs once per press, not once per frame while the key is
 * held.
 */
using System.Linq;
using UnityEngine;

public class DebugControls : MonoBehaviour
{
    [SerializeField] Map map;
    [SerializeField] World world;
    [SerializeField] CameraController camera;
    [SerializeField] GameObject[] canvases;

    bool isCanvasesActive = false;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Period)) {
            // Speed changes in steps of 2, and the comma key only applies while speed is above 1:
            // from 5, presses give 3 and then 1 and then stop, but from 2 a single press reaches
            // 0.
            camera.wasdSpeed += 2f;
        }
        if (Input.GetKeyDown(KeyCode.Comma) && camera.wasdSpeed > 1f) {
            camera.wasdSpeed -= 2f;
        }

        if (Input.GetKeyDown(KeyCode.F1)) {
            map.cmdManager.GenerateRandomCommandments(3);
        }

        if (Input.GetKeyDown(KeyCode.F2)) {
            // Picks a random island. The lambda receives a pair: its first item is the tile used
            // for both the domain and the city, and its second item is the city's tile list.
            Island island = world.islands.Random().value;
            IslandGetters.FindAnyCityLocation(island).Do(t => {
                var tile = t._1;
                var cTiles = t._2.ToList();
                var domain = map.CreateFollowerDomain(tile);
                // The domain is created before the city because CreateCity takes it, and then four
                // followers are born with null arguments.
                var city = map.CreateCity(island, tile, cTiles, domain, true);
                city.BirthFollower(null, null);
                city.BirthFollower(null, null);
                city.BirthFollower(null, null);
                city.BirthFollower(null, null);
            });
        }

        if (Input.GetKeyDown(KeyCode.F3)) {
            foreach (var city in map.cities) {
                // F3 adds at most one birth per city per press, and only to cities that are below
                // the follower cap and still have a free hut tile.
                if (city.followers.Count < Values.map.followerCap && city.followerDomain.AreThereAnyFreeHutTiles)
                    city.BirthFollower(null, null);
            }
        }

        if (Input.GetKeyDown(KeyCode.F4)) {
            var vals = Values.follower;
            // F4 sets every follower's food to the storage maximum and its fertility to the
            // configured value. It then fills each city's food, and the resource totals scale with
            // head count: a city of 4 followers gets 4 × gemsMax gems.
            foreach (Follower f in map.followers) {
                f.food = Values.storage.foodMax;
                f.fertility = vals.fertilityPop;
            }
            foreach (City city in map.cities) {
                city.cProps.storage.AddFood(Values.storage.maxStoredFoodInCity);
                city.cProps.storage.totalGems = Values.storage.gemsMax * city.followers.Count;
                city.cProps.storage.totalGold = Values.storage.goldMax * city.followers.Count;
                city.cProps.storage.totalObsidian = Values.storage.obsidianMax * city.followers.Count;
                city.cProps.storage.wealth = Values.storage.wealthMax * city.followers.Count;
                city.cProps.storage.totalMetal = Values.storage.metalMax * city.followers.Count;
            }
        }

        if (Input.GetKeyDown(KeyCode.F5)) {
        }

        if (Input.GetKeyDown(KeyCode.F6)) {
            var cities = map.cities;
            if (cities.Count >= 2) {
                var city1 = cities[0];
                var city2 = cities[1];

                CityOpinion opinion = city1.cityRelations.GetOpinionByCity(city2);
                // F6 raises the first city's concern for the second past the threshold (a war needs
                // more than it), then tries to start a war.
                opinion.Concern = Values.diplomacy.minimumConcernToAllianceOrWar + 1f;
                city1.cProps.diplomacy.TryCreateWar(opinion);
            }
        }

        if (Input.GetKeyDown(KeyCode.F7)) {
            // F7 needs at least one city, because with an empty list cities[0] throws. The first
            // city is removed from its island's list before the map removes it.
            var firstCity = map.cities[0];
            firstCity.island.cities.Remove(firstCity);
            map.RemoveCity(firstCity);
        }

        if (Input.GetKeyDown(KeyCode.F8)) {
        }

        if (Input.GetKeyDown(KeyCode.F10)) {
        }

        if (Input.GetKeyDown(KeyCode.F11))
        {
            foreach (var follower in map.followers)
            {
                // F11 logs the details of every follower currently on the map.
                follower.LogFollowerInfo();
            }
        }
    }
}
