/*
 * Manages the fish schools around one island. Initialize places spawn points on the sea beyond
 * coast-edge tiles, then spawns the starting schools plus extra schools that begin restricted.
 * Spawn points are tracked by index in a free list and a reserved list, and each school remembers
 * its index. Season events queue schools for restriction or unrestriction; AgeUpdate applies at
 * most one from each queue after a random number of ages, and PeriodUpdate spawns a school while a
 * free point remains.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

using Smooth.Pools;
using Smooth.Collections;

using Random = UnityEngine.Random;

[ProtoContract( AsReferenceDefault = true )]
public class IslandFishManager : GameTimeSystem, IAgeUpdate, IPeriodUpdate
{
    /// <summary>
    /// System.NonSerialized keeps Unity's serializer off this list, while protobuf-net still stores
    /// it through ProtoMember, by reference.
    /// </summary>
    [System.NonSerialized]
    [ProtoMember( 1, AsReference = true )]
    public List<FishSchool> fishSchools = Memory.New<List<FishSchool>>();
    [ProtoMember( 2 )]
    private List<KeyValuePair<Tile, Vector3>> spawnPositions = new List<KeyValuePair<Tile, Vector3>>();
    /// <summary>
    /// Both index lists hold indexes into spawnPositions; spawning moves an index from free to
    /// reserved, and removal moves it back.
    /// </summary>
    [ProtoMember( 3, IsPacked = true )]
    private List<int> freeSpawnPositionIndexes = Memory.New<List<int>>();
    [ProtoMember( 4, IsPacked = true )]
    private List<int> reservedSpawnPositionIndexes = Memory.New<List<int>>();
    [System.NonSerialized]
    [ProtoMember( 5 )]
    public List<FishSchool> schoolsOrderedForRestrict = Memory.New<List<FishSchool>>();
    [System.NonSerialized]
    [ProtoMember( 6 )]
    public List<FishSchool> schoolsOrderedForUnrestrict = Memory.New<List<FishSchool>>();
    private List<FishSchool> schoolsForRemoval = Memory.New<List<FishSchool>>();

    [ProtoMember( 7 )]
    private SeasonType currentSeason;
    [SerializeField]
    private FishValues fishValues;
    [SerializeField]
    private LayerMask rayCastLayerMask;

    private Island island;
    private Map map;
    
    /// <summary>
    /// Counts ages modulo ageUntilRestriction; restrictions are applied only when it wraps to 0.
    /// </summary>
    [ProtoMember( 9 )]
    private int restrictAgeIndex;
    [ProtoMember( 8 )]
    private int ageUntilRestriction;
    
    /// <summary>
    /// Static and overwritten by every Awake, so all managers read the fishValues of whichever
    /// instance woke last.
    /// </summary>
    public static FishValues values
    {
        get;
        private set;
    }
    
    private const float SpawnRaycastDistance = 8f;
    
    private EventManager.Disposer disposer;

    private void Awake()
    {
        island = GetComponent<Island>();
        map = Map.current;

        values = fishValues;
        // The returned disposer is kept so OnDestroy can unsubscribe from season events.
        disposer = EventManager.Subscribe<GameEvents.SeasonEvent> ( e => OnNewSeason( e.seasonStarted ) );
    }

    private void OnDestroy ()
    {
        disposer();
    }

    public void OnDeserialized ()
    {
        foreach ( FishSchool school in fishSchools )
            school.OnDeserialized();
    }

    public void Initialize ()
    {
        // Order matters: spawn points must exist before spawning, because SpawnFishSchool draws
        // from the free indexes CreateSpawnPoints fills.
        ageUntilRestriction = values.restrictionAgeCooldown.RandomValue ();
        CreateSpawnPoints();
        SpawnFishScools( values.startingSchoolCount, startOfGame: true );
        // The spawn-point target in CreateSpawnPoints adds rainSeasonExtraSchoolCount, leaving
        // room for these extra schools.
        SpawnFishScools( values.rainSeasonExtraSchoolCount, startOfGame: true, startRestricted: true );
    }

    private void OnNewSeason ( SeasonType newSeason )
    {
        if ( currentSeason == newSeason )
            return;

        // First the season being left is undone, then the new one is applied. From Dry to Rain,
        // this queues drySeasonSchoolRestrictionCount unrestrictions and then
        // rainSeasonExtraSchoolCount more; from Rain to Dry, both counts are queued as
        // restrictions.
        if ( currentSeason == SeasonType.Dry )
            OrderRestrictions( restrict: false, count: values.drySeasonSchoolRestrictionCount );
        
        if ( currentSeason == SeasonType.Rain )
            OrderRestrictions( restrict: true, count: values.rainSeasonExtraSchoolCount );


        if ( newSeason == SeasonType.Dry )
            OrderRestrictions( restrict: true, count: values.drySeasonSchoolRestrictionCount );
        else if ( newSeason == SeasonType.Rain )
            OrderRestrictions( restrict: false, count: values.rainSeasonExtraSchoolCount );

        currentSeason = newSeason;
    }

    private void OrderRestrictions ( bool restrict, int count )
    {
        List<FishSchool> tempSchools = ListPool<FishSchool>.Instance.Borrow();

        // Candidates are schools not yet in the target state and not already in the same queue;
        // the opposite queue is not checked, so a school can be queued both ways.
        foreach ( FishSchool school in fishSchools )
        {
            if ( restrict )
            {
                if ( !school.restricted && !schoolsOrderedForRestrict.Contains( school ) )
                    tempSchools.Add( school );
            }
            else
            {
                if ( school.restricted && !schoolsOrderedForUnrestrict.Contains( school ) )
                    tempSchools.Add( school );
            }
        }

        // Stops after count picks or as soon as no candidates remain.
        for ( int i = 0; tempSchools.Count > 0 && i < count; i++ )
        {
            FishSchool schoolToBeRestricted = tempSchools.TakeRandom ();

            if ( restrict )
                schoolsOrderedForRestrict.Add( schoolToBeRestricted );
            else
                schoolsOrderedForUnrestrict.Add( schoolToBeRestricted );
        }

        ListPool<FishSchool>.Instance.Release( tempSchools );
    }

    private void CreateSpawnPoints ()
    {
        List<Tile> coastEdgeTiles = Memory.New<List<Tile>>();

        List<Tile> tiles = ListPool<Tile>.Instance.Borrow();
        island.FillListWithMainLandTiles( tiles );

        foreach ( Tile t in tiles )
        {
            if ( t.type == Tile.Type.CoastSeaEdge )
                coastEdgeTiles.Add( t );
        }

        bool triedTooManyTimes = false;

        // Runs until spawnPointCount plus the rain-season extra positions are found, until the
        // coast tiles run out, or until one search exceeds its attempt limit.
        while ( spawnPositions.Count < values.spawnPointCount + values.rainSeasonExtraSchoolCount && !triedTooManyTimes && coastEdgeTiles.Count > 0 )
        {
            bool found = false;

            int breakCounter = 0;
            int breakMax = 500;

            while ( !found )
            {
                // Two tiles are needed for the index-neighbour pair, so one remaining tile clears
                // the list, ending both loops.
                if ( coastEdgeTiles.Count <= 1 )
                {
                    coastEdgeTiles.Clear();
                    break;
                }

                int randomIndex = Random.Range( 0, coastEdgeTiles.Count );
                // Index 0 pairs with index 1; any other index pairs with the one before it.
                int otherIndex = randomIndex == 0 ? randomIndex + 1 : randomIndex - 1;

                Tile randomTile = coastEdgeTiles[randomIndex];
                Tile tileNearby = coastEdgeTiles[otherIndex];

                found = AttemptAddSpawnPosFromTile( randomTile, tileNearby, values.distanceFromCoast );

                if ( found )
                {
                    // remove all coastedge tiles nearby so that spawn points don't get two close to each other
                    List<Tile> nearTiles = Memory.New<List<Tile>> ();
                    // Coast tiles within radius 4 of the accepted tile are dropped, spacing later
                    // spawn points apart.
                    IslandGetters.GetFilledCircle( island, nearTiles, randomTile.x, randomTile.y, radius: 4 );

                    foreach ( Tile t in nearTiles )
                    {
                        if ( coastEdgeTiles.Contains( t ) )
                            coastEdgeTiles.Remove( t );
                    }
                }
                else
                {
                    // A rejected tile alone is removed, so it is never retried.
                    coastEdgeTiles.Remove( randomTile );
                }

                breakCounter++;

                // breakCounter restarts on each outer pass; exceeding 500 attempts sets the flag
                // and ends the outer loop as well.
                if ( breakCounter > breakMax )
                {
                    triedTooManyTimes = true;
                    break;
                }
            }
        }

        // Every position found starts out free.
        for ( int i = 0; i < spawnPositions.Count; i++ )
            freeSpawnPositionIndexes.Add( i );

        ListPool<Tile>.Instance.Release( tiles );
    }

    private void SpawnFishScools ( int amount, bool startOfGame, bool startRestricted = false )
    {
        for ( int i = 0; i < amount; i++ )
        {
            bool foundValidSpawnPosition = SpawnFishSchool( startOfGame , startRestricted );

            if ( !foundValidSpawnPosition )
                break;
        }
    }

    private bool AttemptAddSpawnPosFromTile ( Tile coastEdgeTile, Tile neighborTile, float distance )
    {
        int i = 1;
        Tile seaTile = null;

        List<Tile> tiles = Memory.New<List<Tile>> ();

        do
        {
            // Rings of growing radius, starting at 1, are searched until one holds a tile that is
            // neither Coast nor CoastSeaEdge and not BelowSea.
            IslandGetters.GetCircle ( island, tiles, coastEdgeTile.x, coastEdgeTile.y, i++ );

            foreach ( Tile t in tiles )
            {
                if ( t.type != Tile.Type.Coast && t.type != Tile.Type.CoastSeaEdge && t.height != Tile.Height.BelowSea )
                {
                    seaTile = t;
                    break;
                }
            }
        } while ( seaTile == null );

        Vector3 pOuter = coastEdgeTile.point;
        pOuter.y = 0f;
        Vector3 pInner = seaTile.point;
        pInner.y = 0f;

        // The direction runs from that tile toward the coast edge on the XZ plane, so the result
        // lies distance beyond the coast. A coast point at x=10 with the found tile at x=8 gives
        // direction (1,0,0); with distance 3, result is at x=13.
        Vector3 outerToInner = ( pOuter - pInner ).normalized;
        Vector3 result = coastEdgeTile.point + outerToInner * distance;

        var outerPoint = new Vector3 ( 0f, 4f, 0f );
        // The ray starts 4 units above the result and reaches 8 units down; any hit on the masked
        // layers rejects the point.
        Ray ray = new Ray( result + outerPoint, Vector3.down );
        RaycastHit hit;
        
        if ( Physics.Raycast( ray, out hit, SpawnRaycastDistance, rayCastLayerMask ) )
            return false;
        
        spawnPositions.Add( new KeyValuePair<Tile, Vector3>( coastEdgeTile, result ) );
        return true;
    }

    private bool SpawnFishSchool ( bool startOfGame, bool startRestricted = false )
    {
        var freeIndex = freeSpawnPositionIndexes.Random ();

        // With no free index left this returns false, which stops the SpawnFishScools loop early.
        if ( freeIndex.isNone )
            return false;

        int index = freeIndex.value;

        KeyValuePair<Tile, Vector3> spawnPos = spawnPositions[index];
        Vector3 randomSpawnPos = spawnPos.Value;

        // The index is reserved before the school exists, so later spawns cannot pick the same
        // point.
        reservedSpawnPositionIndexes.Add( index );
        freeSpawnPositionIndexes.Remove( index );

        var prefab = map.fishSchoolPrefab;
        FishSchool school = PrefabHelper.Spawn<FishSchool>( prefab, map.fishFolder );
        int packages = startOfGame ? values.startingFoodPackagesGameStart.RandomValue() : values.startingFoodPackagesDuringGame.RandomValue();
        school.Init( packages, spawnPos.Key );
        school.spawnPosIndex = index;
        school.name = "Fish School " + index.ToString ();
        // X and Z come from the spawn point, while height comes from the prefab, not from the
        // sea-level spawn point.
        school.transform.position = new Vector3( randomSpawnPos.x, prefab.transform.position.y, randomSpawnPos.z );

        fishSchools.Add( school );

        if ( startRestricted )
            school.SetRestricted( true );

        return true;
    }

    private void OrderFishSchoolRemoval ( FishSchool school )
    {
        schoolsForRemoval.Add( school );
        fishSchools.Remove( school );
    }

    public void AgeUpdate ()
    {
        foreach ( FishSchool school in fishSchools )
            school.AgeUpdate();

        CheckFishSchoolsForRecovery();

        UpdateFishSchoolRestrictions();
    }

    private void UpdateFishSchoolRestrictions ()
    {
        if ( schoolsOrderedForRestrict.Count == 0 && schoolsOrderedForUnrestrict.Count == 0 )
            return;

        // With ageUntilRestriction 3, the index steps 1, 2, 0, applying one order on the third
        // age. It advances only while some queue is non-empty.
        restrictAgeIndex = ( restrictAgeIndex + 1 ) % ageUntilRestriction;

        if ( restrictAgeIndex == 0 )
        {
            // A new random cooldown is drawn for the next cycle.
            ageUntilRestriction = values.restrictionAgeCooldown.RandomValue ();

            if ( schoolsOrderedForRestrict.Count > 0 )
            {
                int index = Random.Range ( 0, schoolsOrderedForRestrict.Count );
                schoolsOrderedForRestrict[index].SetRestricted( true );
                schoolsOrderedForRestrict.RemoveAt( index );
            }

            if ( schoolsOrderedForUnrestrict.Count > 0 )
            {
                int index = Random.Range ( 0, schoolsOrderedForUnrestrict.Count );
                schoolsOrderedForUnrestrict[index].SetRestricted( false );
                schoolsOrderedForUnrestrict.RemoveAt( index );
            }
        }
    }

    private void CheckFishSchoolsForRecovery ()
    {
        for ( int i = 0; i < fishSchools.Count; i++ )
        {
            FishSchool school = fishSchools[i];

            // Each school with no fish that is not already blocked starts a replenish block,
            // marked as overfishing.
            if ( !school.HasFish && !school.IsReplenishBlocked )
                school.StartReplenishBlock( byOverfishing: true );
        }
    }

    public void PeriodUpdate ()
    {
        // At most one school spawns per period.
        if ( freeSpawnPositionIndexes.Count > 0 )
            SpawnFishSchool ( startOfGame: false );
    }

    private void RemoveFishSchoolsOrderedForRemoval ()
    {
        for ( int i = 0; i < schoolsForRemoval.Count; i++ )
        {
            FishSchool school = schoolsForRemoval[i];

            // The spawn index returns to the free list before the school's object is destroyed, so
            // PeriodUpdate can reuse it.
            freeSpawnPositionIndexes.Add ( school.spawnPosIndex );
            reservedSpawnPositionIndexes.Remove ( school.spawnPosIndex );

            Destroy ( school.gameObject );
        }

        schoolsForRemoval.Clear ();
    }
}
