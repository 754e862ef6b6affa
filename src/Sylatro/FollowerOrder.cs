/*
 * Extends Order with follower data: the commandments affecting the order, a model, a reason and a
 * frustrated need. Instances come from a pool that resets them through this SetAndClear, which
 * fills these fields and then lets the base reset the claim and the action list. StaminaCost
 * totals the stamina effect of the queued actions plus the walking they include.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Sylatro.Actions;
using Smooth.Pools;

namespace Sylatro
{
[ProtoContract]
public class FollowerOrder : Order
{
    public enum Reason
    {
        Default,
        SafetyCrave,
        OffspringCrave,
        FoodCrave,
        FoodStarve,
        SurplusCrave,
        EsteemCrave,
        SocialCrave,
        Tired,
        Commandment,
        Antigod,
        Survival,
        LackPriorities,
        Doctrine,
        FoodLowStorage,
        EsteemFrustrated,
        SafetyFrustrated,
        AbundanceFrustrated,
        WorkStrike,
        Count
    }

    public float StaminaCost
    {
        get
        {
            // Only actions whose direct base type is FollowerAction are counted; a subclass deeper
            // in the hierarchy is skipped.
            float staminaLoss = actions.Where (a => a.GetType ().BaseType == typeof (FollowerAction)).Cast <FollowerAction> ().Sum (a => a.TotalStaminaModification);
            // Only exact WalkToTarget instances count, at path length times the per-tile value.
            // The sum is negated, so -3 from actions plus -2 from walking gives a cost of 5.
            float staminaLossBecauseOfWalking = actions.Where (a => a.GetType () == typeof (WalkToTarget)).Cast <WalkToTarget> ().Sum (a => a.PathLength * Values.follower.staminaModificationPerWalkedTile);
            return -(staminaLoss + staminaLossBecauseOfWalking);
        }
    }

    [ProtoMember (1, AsReference = true)]
    public List <CommandmentFoundation> affectedBy;

    [ProtoMember (2)]
    public FollowerModel model;

    [ProtoMember (3)]
    public Reason reason = Reason.Default;

    [ProtoMember (4)]
  public Need frustrationNeed = Need.Unassigned;

  public bool HasFrustrationNeed
  {
    get
    {
      // Count is the enum's end marker, so both it and Unassigned mean that no need is set.
      return frustrationNeed != Need.Unassigned && frustrationNeed != Need.Count;
    }
  }

    /// <summary>
    /// Hides Order.Create so that callers get a pooled FollowerOrder rather than a plain Order.
    /// </summary>
    public static new FollowerOrder Create ()
    {
        return pool.Borrow ();
    }

    public bool IsAffectedByCommandment
    {
        get { return affectedBy != null && affectedBy.Count > 0; }
    }

    public FollowerOrder SetAndClear (
        Task actionType = Task.Unassigned,
        IClaimable claim = null,
        List <CommandmentFoundation> affectedBy = null,
        FollowerModel model = FollowerModel.None,
        Reason reason = Reason.Default,
        Need frustrationNeed = Need.Unassigned)
    {
        this.model = model;
        this.affectedBy = affectedBy;
        this.reason = reason;
        this.frustrationNeed = frustrationNeed;
        // Any non-empty commandment list overrides the reason argument.
        if (affectedBy != null && affectedBy.Count > 0)
        {
            this.reason = Reason.Commandment;
        }

        base.SetAndClear (actionType, claim);

        return this;
    }

    /// <summary>
    /// The reset delegate passes default arguments, which clears the commandments, model, reason,
    /// need, claim and actions.
    /// </summary>
    static Pool <FollowerOrder> pool = new Pool <FollowerOrder> (Memory.New <FollowerOrder>, order => order.SetAndClear (claim: null));
}
}
