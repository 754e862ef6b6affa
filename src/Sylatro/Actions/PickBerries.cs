/*
 * Runs a follower's berry gathering at a bush over several time units. Begin fails without a bush;
 * otherwise it starts the gathering animation, records the berries word and action count, and
 * shows the gathering label. Each Update faces the bush and takes berries through GatherFood while
 * UpdateTimeUnits reports time left and the bush still has food. When time runs out or the bush is
 * empty, the animation stops and the action succeeds.
 */
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class PickBerries : FollowerAction
    {
        [ProtoMember(1)] public BerryBush target = default;

        public override FollowerActionType Type => FollowerActionType.PickBerries;

        public PickBerries Set(bool skipIfFailure = false, BerryBush target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;

            return this;
        }

        public override void OnClear()
        {
            target = null;
        }

        protected override Status Begin()
        {
            if (target == null)
                return Status.Failure;

            follower.followerAnimation.DisableAllTools();
            follower.followerAnimation.Special1();
            AssociationList.Instance.AddBaseWord(Word.Berries);
            AssociationList.Instance.AddActionCount(AssociationList.ActionCounter.PickBerries);
            // A zero amount only shows the "GATHERING" label; no food is added here.
            follower.AddResource(Resource.Food, 0f, true, "GATHERING", 1f, false);

            return Status.Running;
        }

        protected override void End()
        {

        }

        public override Status Update()
        {
            if (target == null)
                return Status.Failure;

            var animation = follower.followerAnimation;
            if (animation)
            {
                animation.LookToPoint(target.centerTile.point);
                animation.Special1();
            }

            //Check if TimeUnits Required Reached
            if (UpdateTimeUnits() && target.Food > 0)
            {
                GatherFood();
                return Status.Running;
            }
            //Stop at Finish
            animation.Stop();
            return Status.Success;
        }

        private void GatherFood()
        {
            var values = Values.follower;
            // The tech bonus is added to what the bush gives, so foodGained can be positive even
            // when TakeFood returns 0.
            int foodGained = target.TakeFood(values.berriesGatheredPerTimeunitUpdate) + TechTree.Bonuses.BerryPicking();

            if (foodGained > 0)
            {
                // The Surge festival multiplier comes from the first tier check that matches: tier
                // 1 gives 1.25, tier 2 gives 1.5, tier 3 gives 2. Once an earlier tier matches,
                // later tiers are not checked.
                float adjust = 1f;
                if (follower.homeCity.CheckFestival(MonumentType.TheSurge, 1.ToMonumentTier()))
                    adjust = 1.25f;
                else if (follower.homeCity.CheckFestival(MonumentType.TheSurge, 2.ToMonumentTier()))
                    adjust = 1.5f;
                else if (follower.homeCity.CheckFestival(MonumentType.TheSurge, 3.ToMonumentTier()))
                    adjust = 2f;

                // The trait bonus is added before the multiplier and the result is truncated. For
                // example, 3 berries plus a bonus of 1 at 1.25 gives (int)5.0 = 5, and 2 plus 0 at
                // 1.25 gives (int)2.5 = 2.
                foodGained = (int)((foodGained + follower.homeCity.TraitBonuses.GatheredFoodAdjust) * adjust);
                follower.AddResource(Resource.Food, foodGained, true, string.Empty, 1f, true);

                // The same amount is reported as both a berry and a food resource event, then
                // recorded as food collected by gatherers.
                EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Berry, foodGained));
                EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Food, foodGained));

                Statistics.GetInstance().OnFoodCollected(FoodCollectorType.Gatherers, foodGained);
            }
        }
        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
