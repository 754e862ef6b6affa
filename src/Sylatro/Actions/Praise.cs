/*
 * Has a follower praise a target tied to a word. Begin fails without a target; otherwise it
 * applies the word's need boost and raises Esteem by a modifier built from city traits and global
 * multipliers. It also reports animal praise and first-time word praise, and starts the praise
 * animation. Update keeps the follower facing the target until its time units are spent, then
 * stops the animation and succeeds.
 */
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract(AsReferenceDefault = true)]
    public class Praise : FollowerAction
    {
        [ProtoMember(1)] private ITarget target = default;
        [ProtoMember(2)] private Word praisedWord = default;

        public override FollowerActionType Type => FollowerActionType.Praise;
        public Word PraiseWord => praisedWord;

        public Praise Set(bool skipIfFailure = false, ITarget target = null, Word praisedWord = Word.Unassigned)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.praisedWord = praisedWord;

            return this;
        }

        public override void OnClear()
        {
            // Only the target is cleared; praisedWord keeps its last value until the next Set.
            target = null;
        }

        protected override Status Begin()
        {
            if (target == null)
                return Status.Failure;

            // Commandment state comes from the owning order only when it is a FollowerOrder; any
            // other order counts as not affected.
            bool affectedByCommandment = false;
            FollowerOrder followerOrder = order as FollowerOrder;
            if (followerOrder != null)
                affectedByCommandment = followerOrder.IsAffectedByCommandment;

            Values.PraiseValues.AddNeedBoostByWord(follower, praisedWord, affectedByCommandment);


            // Esteem modifier example: with a trait adjust of 0.2, an actions multiplier of 1.5
            // and a no-commandment multiplier of 0.5, the result is 1.2 × 1.5 × 0.5 = 0.9. Under a
            // commandment it stays 1.8.
            float modifier = 1f + follower.homeCity.TraitBonuses.EsteemAdjust;
            modifier *= Values.follower.actionsNeedsMultiplier;
            if (!affectedByCommandment)
                modifier *= Values.follower.noCmdsNeedsMultiplier;
            follower.ModifyNeed(Need.Esteem, modifier);

            // For the five listed animal words, the target is treated as an Animal so the first
            // appreciation of its animal type can be registered.
            if (praisedWord == Word.Antelope || praisedWord == Word.Hippo || praisedWord == Word.Ostrich || praisedWord == Word.Hyena || praisedWord == Word.Lion)
            {
                EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.Praised));
                Animal target = this.target as Animal;
                TaskData.Instance.IsFirstApriciatedAnimalOfType(target.animalType);
            }

            TaskData.Instance.WordPraisedForFirstTime(praisedWord);

            var animation = follower.followerAnimation;
            if (animation)
            {
                follower.followerAnimation.DisableAllTools();
                follower.followerAnimation.Praise();
            }

            return Status.Running;
        }

        public override Status Update()
        {
            if (target == null)
                return Status.Failure;

            var animation = follower.followerAnimation;
            if (animation)
                animation.LookToPoint(target.centerTile.point);

            if (this.UpdateTimeUnits())
                return Status.Running;

            if (animation)
                animation.Stop();
            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
