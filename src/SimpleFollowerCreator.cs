using System.Collections.Generic;
using Smooth.Algebraics;
using Smooth.Pools;
using Sylatro;
using Sylatro.Actions;
using UnityEngine;

/// <summary>
/// Spawns the simple followers a city sends out to another city or to a follower, with the orders
/// they carry out: a pair of diplomats meeting between two cities, a heckler, and the partner of a
/// socialising follower.
/// </summary>
public class SimpleFollowerCreator : MonoBehaviour
{
    public static SimpleFollowerCreator instance { get; private set; }

    [Header("Time units")]
    [SerializeField]
    private int diplomatTimeUnits = 20;
    [SerializeField]
    private int hecklerTimeUnits = 20;
    [SerializeField]
    private int waitAfterMeetingTimeUnits = 3;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private static Order MakeOrder(params Action[] actions)
    {
        var order = Order.Create().SetAndClear(Task.Unassigned);
        foreach (var action in actions)
        {
            order.AddAction(action);
        }
        return order;
    }

    private SimpleFollower Spawn(Map map, SimpleFollower.Model model, City city, Tile tile, Island island, ITarget lookAt = null)
    {
        var simpleFollower = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, tile.point, Quaternion.identity, city.transform);
        simpleFollower.Init(model, city, tile, island, Resource.Undefined, lookAt, string.Empty);
        return simpleFollower;
    }

    /// <summary>
    /// A starter diplomat walks from thisCity to firstTile and a listener from theirCity to
    /// secondTile; once both have arrived they talk, the starter carrying the effect (alliance, or
    /// the opinion increase), then both go home. With registerDiplomat the starter is thisCity's
    /// diplomat until it is back.
    /// </summary>
    public void CreateDiplomatFollowers(Map map, Island island, City thisCity, City theirCity, Tile firstTile, Tile secondTile, bool registerDiplomat, bool alliance, float percentIncrease)
    {
        var starter = Spawn(map, SimpleFollower.Model.Diplomat, thisCity, thisCity.centerTile, island);
        var listener = Spawn(map, SimpleFollower.Model.Diplomat, theirCity, theirCity.centerTile, island);
        starter.SetDiplomatValues(theirCity, true, alliance);
        listener.SetDiplomatValues(thisCity, false, alliance);
        starter.SetBillboard(SFBillboard.Task.Alliance);
        listener.SetBillboard(SFBillboard.Task.Alliance);

        var starterArrived = Memory.New<Sylatro.Actions.Semaphore>();
        var listenerArrived = Memory.New<Sylatro.Actions.Semaphore>();

        var talk = Action.Create<Sylatro.Actions.Diplomat>().Set(thisCity, theirCity, listener, diplomatTimeUnits, false, listener, alliance);
        talk.SetNewOpinionIncreasePercent(percentIncrease);
        var starterOrder = MakeOrder(
            Action.Create<WalkToTarget>().Set(0, false, firstTile),
            Action.Create<SignalSemaphore>().Set(starterArrived, false),
            Action.Create<WaitForSemaphore>().Set(listenerArrived, false, true, listener),
            talk,
            Action.Create<Wait>().Set(false, waitAfterMeetingTimeUnits),
            Action.Create<WalkToTarget>().Set(0, false, thisCity));
        if (registerDiplomat)
        {
            starterOrder.AddAction(Action.Create<DiplomatCleanup>().Set(thisCity));
        }
        starterOrder.AddAction(Action.Create<DestroySelf>().Set(false));
        starter.agent.AddOrder(starterOrder);

        // The listener only talks back: without cities its Diplomat action changes nothing.
        listener.agent.AddOrder(MakeOrder(
            Action.Create<WalkToTarget>().Set(0, false, secondTile),
            Action.Create<SignalSemaphore>().Set(listenerArrived, false),
            Action.Create<WaitForSemaphore>().Set(starterArrived, false, true, starter),
            Action.Create<Sylatro.Actions.Diplomat>().Set(null, null, starter, diplomatTimeUnits, false, starter, alliance),
            Action.Create<Wait>().Set(false, waitAfterMeetingTimeUnits),
            Action.Create<WalkToTarget>().Set(0, false, theirCity),
            Action.Create<DestroySelf>().Set(false)));

        if (registerDiplomat)
        {
            thisCity.cProps.diplomacy.Diplomat = Option.Create(starter);
        }
    }

    /// <summary>
    /// Sends a heckler from thisCity to taunt otherCity from near its border. Returns null when no
    /// path leads there.
    /// </summary>
    public SimpleFollower CreateHecklerFollower(Map map, Island island, City thisCity, City otherCity)
    {
        List<Point> path = ListPool<Point>.Instance.Borrow();
        island.FindPath(thisCity.centerTile, otherCity.centerTile, path, false);
        if (path.Count == 0)
        {
            ListPool<Point>.Instance.Release(path);
            return null;
        }
        // Stops 8 steps before the other city, but never before the midpoint.
        Tile hecklingTile = island.GetTile(path[Mathf.Max(path.Count - 8, path.Count / 2)]);
        ListPool<Point>.Instance.Release(path);

        var heckler = Spawn(map, SimpleFollower.Model.Heckler, thisCity, thisCity.centerTile, island);
        heckler.SetWarriorValues(otherCity);
        heckler.agent.AddOrder(MakeOrder(
            Action.Create<WalkToTarget>().Set(0, false, hecklingTile),
            Action.Create<Heckle>().Set(thisCity, otherCity, hecklerTimeUnits, false),
            Action.Create<WalkToTarget>().Set(0, false, thisCity),
            Action.Create<DestroySelf>().Set(false)));
        return heckler;
    }

    /// <summary>
    /// The partner walks from sourceTile to targetTile, signals waitingSemaphore on arrival,
    /// socialises with the follower for timeUnits (talking or not), waits for triggerSemaphore and
    /// goes back to the city.
    /// </summary>
    public SimpleFollower CreateSocialiserFollower(Follower follower, Map map, Island island, Tile sourceTile, Tile targetTile, Sylatro.Actions.Semaphore triggerSemaphore, Sylatro.Actions.Semaphore waitingSemaphore, bool isTalking, int timeUnits)
    {
        City city = follower.homeCity;
        var partner = Spawn(map, SimpleFollower.Model.Socialiser, city, sourceTile, island, follower);
        // Talking uses the build animation and otherwise the work animation, as the follower's own
        // rite does.
        var animation = isTalking ? FollowerAnimate.Animation.WarriorDefend : FollowerAnimate.Animation.Attack;
        partner.agent.AddOrder(MakeOrder(
            Action.Create<WalkToTarget>().Set(0, false, targetTile),
            Action.Create<SignalSemaphore>().Set(waitingSemaphore, false),
            Action.Create<FollowerAnimate>().Set(animation, follower, timeUnits, false, true),
            Action.Create<WaitForSemaphore>().Set(triggerSemaphore, false, true, follower),
            Action.Create<WalkToTarget>().Set(0, false, city),
            Action.Create<DestroySelf>().Set(false)));
        return partner;
    }
}
