/*
 * Represents one animal type's territory: tiles around a center tile, its inhabitants, and its
 * recent births and deaths, stamped with the game's age count. For herbivores, SetTiles computes
 * an average tile energy at once. It then starts a coroutine on the map that recalculates the
 * average through a callback to the same start method. OnAgeUpdate runs the migration check, which
 * may move the habitat and reset every inhabitant's orders. After protobuf loading, the
 * inhabitants' back-references are restored and SetTiles runs again to rebuild the derived state.
 */
using JetBrains.Annotations;
using ProtoBuf;
using Smooth.Collections;
using Smooth.Pools;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ProtoContract]
public class Habitat
{
    public enum MigrationReason
    {
        None,
        LackOfFood,
        PredatorHunting,
        FollowerHunting,
        ScaredAwayByFollowers,
        ProximityOfHippos
    }

    [ProtoMember(1)]
    public Tile centerTile;

    [ProtoMember(2, AsReference = true)]
    private List<Tile> tiles;

    /// <summary>
    /// Age stamps of births, trimmed to the recent window when stats are read.
    /// </summary>
    [ProtoMember(7, IsPacked = true)]
    private List<int> recentBirths = Memory.New<List<int>>();

    [ProtoMember(4, AsReference = true)]
    private List<Animal> inhabitants;

    [ProtoMember(8, IsPacked = true)]
    private List<int> recentDeaths = Memory.New<List<int>>();

    [ProtoMember(6)]
    public AnimalType animalType;

    [ProtoMember(9)]
    private bool scaredByFollowers;

    [ProtoMember(11)]
    public bool harrassedByHippos;

    /// <summary>
    /// Not read or written elsewhere in this class.
    /// </summary>
    [ProtoMember(12)]
    public int insatiableKillsLeft;

    /// <summary>
    /// Not used in this class.
    /// </summary>
    private List<Animal> shuffledAnimals;

    public Habitat()
    {

    }

    public Habitat(IEnumerable<Tile> tiles)
    {
        this.tiles = tiles.ToList();
        inhabitants = new List<Animal>();
    }

    [ProtoMember(10)]
    public bool AllowedToHuntFollowers { get; private set; }

    public Island island
    {
        get
        {
            return centerTile.island;
        }
    }

    public bool IsScaredByFollowers { get { return scaredByFollowers; } }

    public float HerbivoreFood { get; private set; }

    #region Tiles

    public IEnumerable<Tile> Tiles
    {
        get
        {
            return tiles;
        }
    }

    public int TileCount { get { return tiles.Count; } }

    public Tile GetTile(int index)
    {
        return tiles[index];
    }

    public AnimalValues AnimalValues { get { return Values.AnimalTypeValues(animalType); } }

    public bool AnyInhabitants { get { return inhabitants.Count > 0; } }

    #endregion

    public void Init(AnimalType animalType)
    {
        this.animalType = animalType;
        inhabitants = Memory.New<List<Animal>>();
    }

    private Coroutine herbivoreFoodCalculation;

    public void SetTiles(Tile setCenterTile, IEnumerable<Tile> setTiles)
    {
        var isHerbivore = animalType.IsHerbivore();
        // Stops any running food calculation first, so two coroutines never write HerbivoreFood at
        // once.
        if(herbivoreFoodCalculation != null)
        {
            Map.current.StopCoroutine(herbivoreFoodCalculation);
        }
        centerTile = setCenterTile;
        if (tiles == null)
        {
            tiles = Memory.New<List<Tile>>();
        }
        else
        {
            // The existing list is reused. This is why callers must not pass this habitat's own
            // tiles as setTiles.
            tiles.Clear();
        }
        tiles.AddRange(setTiles);
        tiles.Shuffle();
        if (AnimalValues.followersAvoidHabitat)
        {
            tiles.SetTilesToAvoidable();
        }
        if(isHerbivore)
        {
            var theseTiles = tiles;
            var foodAcc = theseTiles.Select(t => t.Energy).Sum();
            var count = theseTiles.Count();
            // Gives an immediate average before the coroutine finishes. For example, energies 2, 4
            // and 6 give 4.
            HerbivoreFood = count == 0 ? 0 : foodAcc / count;

            StartCalculateHerbivoreFood();
        }
    }

    private void StartCalculateHerbivoreFood()
    {
        // Stores the handle that SetTiles uses to stop the calculation. The callback handed over
        // is this same method.
        herbivoreFoodCalculation = Map.current.StartCoroutine(CalculateHerbivoreFood(), StartCalculateHerbivoreFood);
    }

    IEnumerator CalculateHerbivoreFood()
    {
        const int interval = 2;
        float foodAcc = 0;
        int countAcc = 0;
        // Sums energy group by group, and each group adds interval to the count. HerbivoreFood
        // changes only in the final callback, so readers keep the old value until a pass
        // completes.
        return tiles.Select(t => t.Energy).Group(interval).Do((xs) =>
        {
            foodAcc += xs.Sum();
            countAcc += interval;
        }, () => {
            HerbivoreFood = countAcc == 0 ? 0 : foodAcc / countAcc;
        }).GetEnumerator();
    }

    [ProtoAfterDeserialization]
    void OnDeserialized()
    {
        if (inhabitants == null)
        {
            inhabitants = Memory.New<List<Animal>>();
        }
        foreach(var i in inhabitants)
        {
            if(i)
            {
                i.habitat = this;
            }
        }

        // Copies the tiles into a pooled list because SetTiles clears the tiles list before adding
        // the new ones.
        var newTiles = ListPool<Tile>.Instance.Borrow();
        newTiles.AddRange(tiles);
        SetTiles(centerTile, newTiles);
        ListPool<Tile>.Instance.Release(newTiles);
    }

    public void RegisterBirth()
    {
        recentBirths.Add(GameTime.GetInstance().totalAges);
    }

    public void RegisterDeath()
    {
        recentDeaths.Add(GameTime.GetInstance().totalAges);
    }

    public IEnumerable<Animal> IntrudingAnimals()
    {
        var map = Map.current;
        // Evaluated lazily, so each enumeration reads the maps' current habitats again. Only other
        // animal types on the same island count, within this type's habitatRadius of the center
        // tile.
        return map.antelopeHabitats.Concat(map.ostrichHabitats).Concat(map.lionHabitats).Concat(map.hyenaHabitats).Concat(map.hippoHabitats)
            .Where(h => h.island == island && h.animalType != animalType)
            .SelectMany(h => h.inhabitants)
            .Where(a => a.centerTile.RealDistance(centerTile) <= Values.AnimalTypeValues(animalType).habitatRadius)
            ;
    }

    public IEnumerable<Follower> IntrudingFollowers()
    {
        return Map.current.cities
            .Where(c => c.island == island)
            .SelectMany(c => c.followers)
            .Where(f => f.centerTile.RealDistance(centerTile) <= Values.AnimalTypeValues(animalType).habitatRadius)
            ;
    }

    void RemoveOldEntries(List<int> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Drops stamps older than animalsRecentAgeSpan ages. For example, with totalAges 50
            // and a span of 10, stamps below 40 are removed. The i-- keeps the element that shifts
            // into the freed slot from being skipped.
            if (list[i] < GameTime.GetInstance().totalAges - Values.calendar.animalsRecentAgeSpan)
            {
                list.RemoveAt(i--);
            }
        }
    }

    public void CalculateAndGetRecentBirthDeathStats(out float ratio, out int diff)
    {
        RemoveOldEntries(recentBirths);
        RemoveOldEntries(recentDeaths);
        // The ratio is 0 when there are no recent deaths. Three births and two deaths give a ratio
        // of 1.5 and a diff of 1.
        ratio = recentDeaths.Count > 0 ? (float)recentBirths.Count / recentDeaths.Count : 0;
        diff = recentBirths.Count - recentDeaths.Count;
    }

    public void SnapTo()
    {
        centerTile.SnapTo();
    }

    public void OnAgeUpdate()
    {
        MigrationCheck();
    }

    void MigrationCheck()
    {
        MigrationReason migrationReason = MigrationReason.None;

        // An empty habitat never migrates.
        if (AnyInhabitants && AnimalMigration.CheckMigration(this, out migrationReason))
        {
            bool theyLeftTheHabitat = AnimalMigration.MoveHabitat(this, migrationReason);

            if(theyLeftTheHabitat)
            {
                // There are cases where through some bug, animals left the habitat but continued. I am guessing this happens when the animals went to pee externally and the result came at the same time (very rare). Hopefully this resolves things.
                for (int i = 0; i < inhabitants.Count; i++)
                {
                    inhabitants[i].agent.CancelAllOrders();
                    inhabitants[i].agent.Init();
                }

                scaredByFollowers = false;
            }

            // A carnivore with no prey left may hunt followers. Nothing in this class sets this
            // flag back to false.
            if(global::AnimalValues.IsCarnivore(animalType) && !Map.current.AnyPreyAnimalsAlive(animalType))
            {
                AllowedToHuntFollowers = true;
            }
            
        }
    }

    public void ScareAway()
    {
        scaredByFollowers = true;
    }

    public Animal GetRandomInhabitant()
    {
        if (inhabitants.Count > 0)
        {
            // Returns null when the habitat is empty.
            return inhabitants.RandomElement().Value;
        }
        return null;
    }

    public int InhabitantCount { get { return inhabitants.Count; } }

    public void FillListWithInhabitants(List<Animal> list, System.Predicate<Animal> predicate = null)
    {
        if(predicate == null)
        {
            list.AddRange(inhabitants);
        }
        else
        {
            foreach (var a in inhabitants)
            {
                if (predicate(a))
                {
                    list.Add(a);
                }
            }
        }
    }

    public void PerformActionForAllAnimals(System.Action<Animal> action)
    {
        foreach (var a in inhabitants)
        {
            action.Invoke(a);
        }
    }

    /// <summary>
    /// AddAnimal and RemoveAnimal keep the animal's habitat back-reference in step with the list.
    /// </summary>
    public void AddAnimal(Animal animal)
    {
        inhabitants.Add(animal);
        animal.habitat = this;
    }

    public void RemoveAnimal(Animal animal)
    {
        inhabitants.Remove(animal);
        animal.habitat = null;
    }
}
