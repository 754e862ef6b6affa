using ProtoBuf;
using Sylatro;
using Sylatro.Actions;
using UnityEngine;

/// <summary>
/// A follower's child, living as a simple follower by its parent's hut until it is old enough to
/// move out into a hut of its own.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class ChildData
{
    [ProtoMember(1)]
    public Follower myParent;
    [ProtoMember(2)]
    public SimpleFollower thisChildFollower;
    [ProtoMember(3)]
    public City myCity;
    [ProtoMember(4)]
    public Tile myHomeTile;
    [ProtoMember(5)]
    public int myAge;
    [ProtoMember(6)]
    public bool migrating;

    public bool CanMoveOut => myAge >= myCity.GetChildMoveOutAge;

    public Follower GetParent()
    {
        return myParent;
    }

    public void InitializeData(Follower parent, SimpleFollower childFollower, Tile homeTile)
    {
        myParent = parent;
        thisChildFollower = childFollower;
        myHomeTile = homeTile;
        myCity = parent.homeCity;
        myAge = 0;
        migrating = false;
        LinkModel();
    }

    /// <summary>
    /// Restores the model's link and tier after a load.
    /// </summary>
    public void OnDeserialized()
    {
        LinkModel();
        ChangeModelTier(myAge >= Values.follower.notBabyAge ? 1 : 0, true);
    }

    private void LinkModel()
    {
        if (thisChildFollower == null) return;
        var child = thisChildFollower.GetComponentInChildren<Child>(true);
        if (child != null) child.childData = this;
    }

    /// <summary>
    /// Tier 0 is the baby, tier 1 the child. Unless instant, the child celebrates the change.
    /// </summary>
    public void ChangeModelTier(int tier, bool instant = false)
    {
        if (thisChildFollower == null) return;
        var child = thisChildFollower.GetComponentInChildren<Child>(true);
        if (child != null) child.SetTier(tier);
        if (!instant && thisChildFollower.followerAnimation) thisChildFollower.followerAnimation.Success();
    }

    public void SetParent(Follower parent)
    {
        myParent = parent;
    }

    public void SetCity(City city)
    {
        myCity = city;
        if (thisChildFollower != null) thisChildFollower.SetCity(city);
    }

    /// <summary>
    /// Walks the child to the tile and keeps it there until it is given new orders.
    /// </summary>
    public void GoToTileAndWait(Tile tile)
    {
        var agent = thisChildFollower.agent;
        agent.CancelAllOrders();
        var order = Order.Create().SetAndClear(Task.Unassigned);
        order.AddAction(Action.Create<WalkToTarget>().Set(0, target: tile));
        order.AddAction(Action.Create<WaitForever>().Set(false));
        agent.AddOrder(order);
    }

    /// <summary>
    /// Leaves the parent's children and removes the child's follower from the world.
    /// </summary>
    public void Die()
    {
        if (myParent != null) myParent.children.Remove(this);
        if (thisChildFollower != null) Object.Destroy(thisChildFollower.gameObject);
        thisChildFollower = null;
    }
}
