/*
 * Runs a raid in which a simple follower steals from a target city into its home city over a set
 * number of time units. Begin fails when either city is missing or razed, or the steal amount is
 * not positive; otherwise it loops the animation and starts raid ambience in the target city. Each
 * Update, while time remains, picks a random resource the target still holds and moves some of it
 * home. The raid succeeds when time runs out or the target has nothing left, and fails if either
 * city is lost.
 */
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class RaidCity : SimpleFollowerAction
    {
        public override SimpleFollowerActionType Type => SimpleFollowerActionType.RaidCity;

        [ProtoMember(1)] public City target;
        [ProtoMember(2)] public City home;
        /// <summary>
        /// The amount asked for on each update. The home city receives whatever TakeResource
        /// returns, not this value itself.
        /// </summary>
        [ProtoMember(3)] public int amountPerSteal;

        public override void OnClear()
        {
            target = null;
            home = null;
        }

        // Called by unity timeline
        public RaidCity Set(bool skipIfFailure = false, int raidTime = 0, City target = null, City home = null, int amountPerSteal = 0)
        {
            this.skipIfFailure = skipIfFailure;
            // The raid length comes from raidTime through SetTimeUnits.
            this.SetTimeUnits(raidTime);
            this.target = target;
            this.home = home;
            this.amountPerSteal = amountPerSteal;

            return this;
        }

        protected override Status Begin()
        {
            if (target == null || target.isRazed || home == null || home.isRazed || amountPerSteal <= 0)
                return Status.Failure;

            var animation = simpleFollower.followerAnimation;
            if (animation)
            {
                animation.Looping();
            }

            target.cProps.citySound.PlayRaidAmbience();

            return Status.Running;
        }

        public override Status Update()
        {
            if (target == null || target.isRazed || home == null || home.isRazed)
                return Status.Failure;

            var animation = simpleFollower.followerAnimation;
            if (UpdateTimeUnits() == false)
            {
                if (animation)
                    animation.Stop();

                return Status.Success;
            }

            if (animation)
                animation.Looping();

            var targetStorage = target.cProps.storage;
            var homeStorage = home.cProps.storage;

            // Pooled list of resource types the target has in stock; it is released on both return
            // paths.
            var resourceList = Smooth.Pools.ListPool<Resource>.Instance.Borrow();

            if (targetStorage.GetResourceAmount(Resource.Food) > 0)
                resourceList.Add(Resource.Food);
            if (targetStorage.GetResourceAmount(Resource.Metal) > 0)
                resourceList.Add(Resource.Metal);
            if (targetStorage.GetResourceAmount(Resource.Gems) > 0)
                resourceList.Add(Resource.Gems);
            if (targetStorage.GetResourceAmount(Resource.Gold) > 0)
                resourceList.Add(Resource.Gold);
            if (targetStorage.GetResourceAmount(Resource.Obsidian) > 0)
                resourceList.Add(Resource.Obsidian);
            if (targetStorage.GetResourceAmount(Resource.Wealth) > 0)
                resourceList.Add(Resource.Wealth);

            if (resourceList.Count == 0)
            {
                Smooth.Pools.ListPool<Resource>.Instance.Release(resourceList);
                return Status.Success;
            }

            // Every type with any stock is equally likely, whatever the amount. With 500 food and
            // 1 gold, each has a one-in-two chance.
            var resource = resourceList.RandomElement().Value;
            int amount = targetStorage.TakeResource(amountPerSteal, resource);
            homeStorage.AddResource(amount, resource);

            // The notification shows the resource type taken, not the amount.
            simpleFollower.SpawnResourceNotification(resource, Prefix.Add);
            Smooth.Pools.ListPool<Resource>.Instance.Release(resourceList);

            return Status.Running;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
