/*
 * Records a trade between two cities and is saved with protobuf as a shared reference. It holds
 * which resource and amount each side buys and sells, whether the route crosses water, and the
 * walkers and route line tied to the trade. SendAllSimpleFollowersHome cancels the walkers'
 * current orders and gives each a new order to travel to its home city and then destroy itself.
 * isByWater decides whether that trip is made on land or at sea.
 */
using UnityEngine;

[System.Serializable]
[ProtoBuf.ProtoContract(AsReferenceDefault = true)]
public class TradeDeal
{

    // Both internal and external tradedeals need these variables.
    [ProtoBuf.ProtoMember(1)]
    public City tradeCityA;
    [ProtoBuf.ProtoMember(2)]
    public City tradeCityB;
    [ProtoBuf.ProtoMember(3)]
    public bool isByWater = false; // Store for checking overwater routes in respect to Shipwright.

    /// <summary>
    /// Named from city A's side: DrawTradeRelationsLine treats resourceSold as what city A sells
    /// and resourceBought as what city B sells.
    /// </summary>
    [ProtoBuf.ProtoMember(6)]
    public Resource resourceBought;
    [ProtoBuf.ProtoMember(8)]
    public int boughtAmount;
    [ProtoBuf.ProtoMember(9)]
    public Resource resourceSold;
    [ProtoBuf.ProtoMember(11)]
    public int soldAmount;
    [ProtoBuf.ProtoMember(12)]
    public bool traderCurrentlyActive = false;

    /// <summary>
    /// Has no ProtoMember, so protobuf does not save it; DrawTradeRelationsLine.DrawRelation
    /// assigns it.
    /// </summary>
    public RelationsLine tradeRelationsLine;

    [System.NonSerialized]
    [ProtoBuf.ProtoMember(14)]
    public SimpleFollower trader1; // Trader that travels from cityA.
    [System.NonSerialized]
    [ProtoBuf.ProtoMember(15)]
    public SimpleFollower trader2; // Trader that travels from cityB.
    [System.NonSerialized]
    [ProtoBuf.ProtoMember(16)]
    public SimpleFollower tradeCow; // Visual cow if available.

    public void SendAllSimpleFollowersHome(bool run = false)
    {
        if (!this.isByWater)
        {
            this.HomeByLand(run);
        }
        else
        {
            this.HomeBySea();
        }
    }

    private void HomeByLand(bool run)
    {
        if(this.trader1 != null)
        {
            this.trader1.followerAnimation.DisableAllTools();
            this.trader1.agent.CancelAllOrders();
            // Each walker gets a two-step order: walk to its home city, then destroy itself.
            Sylatro.Order order = Sylatro.Order.Create().SetAndClear(Sylatro.Task.Unassigned, null);
            order.AddAction(Memory.New<Sylatro.Actions.WalkToTarget>().Set(0, false, tradeCityA, run, false, true));
            order.AddAction(Memory.New<Sylatro.Actions.DestroySelf>());
            this.trader1.agent.AddOrder(order);
        }

        // The cow always walks, since run is passed as false, and heads to city A like trader1.
        if(this.tradeCow != null) {
            this.tradeCow.agent.CancelAllOrders();
            Sylatro.Order order = Sylatro.Order.Create().SetAndClear(Sylatro.Task.Unassigned, null);
            order.AddAction(Memory.New<Sylatro.Actions.WalkToTarget>().Set(0, false, this.tradeCityA, false, false, true));
            order.AddAction(Memory.New<Sylatro.Actions.DestroySelf>());
            this.tradeCow.agent.AddOrder(order);
        }

        // trader2 returns to city B, the city it set out from.
        if(this.trader2 != null)
        {
            this.trader2.followerAnimation.DisableAllTools();
            this.trader2.agent.CancelAllOrders();
            Sylatro.Order order = Sylatro.Order.Create().SetAndClear(Sylatro.Task.Unassigned, null);
            order.AddAction(Memory.New<Sylatro.Actions.WalkToTarget>().Set(0, false, this.tradeCityB, run, false, true));
            order.AddAction(Memory.New<Sylatro.Actions.DestroySelf>());
            this.trader2.agent.AddOrder(order);
        }
    }

    /// <summary>
    /// Only trader1 is sent home by sea, docking at city A's harbour; trader2 and the cow are left
    /// as they are.
    /// </summary>
    private void HomeBySea()
    {
        if (this.trader1 != null)
        {
            this.trader1.agent.CancelAllOrders();
            Sylatro.Order order = Sylatro.Order.Create().SetAndClear(Sylatro.Task.Unassigned, null);
            order.AddAction(Memory.New<Sylatro.Actions.TravelAtSea>().Set(false, 10000, Vector2.zero, null, this.tradeCityA.island, this.tradeCityA.harbour.preferredDockTile, true, true));
            order.AddAction(Memory.New<Sylatro.Actions.DestroySelf>());
            this.trader1.agent.AddOrder(order);
        }
    }
}
