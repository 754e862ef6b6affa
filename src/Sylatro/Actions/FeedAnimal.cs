/*
 * Runs a follower feeding a wild animal as a timed action. GetFoodCost works out a cost from the
 * follower's food level, which callers can pass to Set. Begin equips a feeding tool, records
 * association words and counters for the animal's type and raises the fed event. Update plays the
 * feeding animation until the time runs out, then waits for both feed tools to become inactive.
 * Only then does it feed the animal, spending the food only if the follower holds more than the
 * cost. Type reads the target, so it is only usable while a target is set.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class FeedAnimal : FollowerAction
    {
        [ProtoMember(1)] public Animal target;
        /// <summary>
        /// Serialized with the action, so a loaded action still spends the amount it was set up
        /// with.
        /// </summary>
        [ProtoMember(2)] public float foodCost;

        public FeedAnimal() : base() {}

        public override FollowerActionType Type {
            // Reads target.animalType, so Type must not be queried after OnClear has nulled the
            // target.
            get { return target.animalType.IsHarmless() ? FollowerActionType.FeedHarmlessAnimal : FollowerActionType.FeedHarmfulAnimal; }
        }

        public override void OnClear()
        {
            this.target = null;
        }

        public static float GetFoodCost(Follower follower, float foodAvailable)
        {
            float cost = 0f;

            // Food at or above the abundance level uses the abundance cost, and food at or above
            // the satisfied level uses the satisfied cost. Anything lower costs 0, which stays 0
            // after the reduction below.
            if (foodAvailable >= follower.foodAbundanceLevel) {
                cost = Values.follower.feedAnimalCostAbundance;
            } else if (foodAvailable >= follower.foodSatisfiedLevel) {
                cost = Values.follower.feedAnimalCostSatisfied;
            }

            // The tech modifier acts as a fraction of the cost: a cost of 10 with a modifier of
            // 0.2 becomes 10 - 2 = 8.
            var feedMaintainCostBonus = cost * TechTree.Bonuses.FeedAnimalModifier();
            return cost - feedMaintainCostBonus;
        }

        public FeedAnimal Set
            (bool skipIfFailure = false
            ,Animal target = null
            ,float foodCost = 0f
            ,Task task = Task.FeedFriendly
            ) {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.foodCost = foodCost;
            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            // The boolean test catches a target that is null or, for a Unity object, already
            // destroyed, so such a target is written to the save as null.
            if (!this.target)
            {
                this.target = null;
            }
        }

        override protected Status Begin() {
            if (!this.target) {
                return Status.Failure;
            }
            var animation = this.follower.followerAnimation;
            if (animation) {
                //disable all tools (probably carrying food stuff)
                animation.DisableAllTools();

                // Carnivores get tool 3 and others get tool 2; these are the same two tools that
                // Update waits on before completing.
                int FEED_TOOL = target.aValues.isCarnivore ? 3 : 2;
                follower.followerAnimation.EnableTool(FEED_TOOL, true);
            }

            // A zero-amount spend labelled FEEDING ANIMALS; the actual food is spent only when
            // feeding succeeds in Update.
            follower.SpendResource(Resource.Food, 0f, true, "FEEDING ANIMALS", 1f, false);

            var assoc = AssociationList.Instance;
            assoc.AddBaseWord(Word.Hungry);
            // Only these five types add words and counters; any other animal type records just the
            // Hungry word.
            if (this.target.animalType == AnimalType.Antelope) {
                assoc.AddBaseWord(Word.Antelope);
                assoc.AddBaseWord(Word.Savannah);
                assoc.AddActionCount(AssociationList.ActionCounter.actionAntelope);
            } else if (this.target.animalType == AnimalType.Ostrich) {
                assoc.AddBaseWord(Word.Ostrich);
                assoc.AddBaseWord(Word.Desert);
                assoc.AddActionCount(AssociationList.ActionCounter.actionOstrich);
            } else if (this.target.animalType == AnimalType.Hyena) {
                assoc.AddBaseWord(Word.Hyena);
                assoc.AddBaseWord(Word.Desert);
                assoc.AddActionCount(AssociationList.ActionCounter.actionHyena);
            } else if (this.target.animalType == AnimalType.Lion) {
                assoc.AddBaseWord(Word.Lion);
                assoc.AddBaseWord(Word.Savannah);
                assoc.AddActionCount(AssociationList.ActionCounter.actionLion);
            } else if (this.target.animalType == AnimalType.Hippo) {
                assoc.AddBaseWord(Word.Hippo);
                assoc.AddBaseWord(Word.Jungle);
                assoc.AddActionCount(AssociationList.ActionCounter.actionHippo);
            }

            EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.Fed));
            TaskData.Instance.IsFirstApriciatedAnimalOfType(target.animalType);
            return Status.Running;
        }

        override public Status Update() {
            // Check for target
            if (this.target == null) {
                return Status.Failure;
            }

            var animation = this.follower.followerAnimation;
            if (animation) {
                animation.LookToPoint(target.centerTile.point);
                animation.Special1();
            }

            // Check for time
            if (UpdateTimeUnits()) {
                return Status.Running;
            } else {
                // Feeding completes only after both feed tools are no longer active, and it stays
                // running until then. With no animation component there are no tools to wait on.
                if (!animation || (!animation.tools[2].activeInHierarchy && !animation.tools[3].activeInHierarchy)) {
                    // The food check runs before the feeding call, so the animal is only fed
                    // when the follower has enough food.
                    if (foodCost < follower.food && this.target.FeedAnimal(this.follower, foodCost)) {
                        if (animation) {
                            animation.Success();
                        }
                        // Food is spent only after FeedAnimal has returned true, so a refused
                        // feeding leaves the follower's food untouched.
                        follower.SpendResource(Resource.Food, foodCost, true, string.Empty, 1f, true);
                        return Status.Success;
                    } else {
                        // Reached both when food is too low and when the animal refuses; no food
                        // is spent in either case.
                        return Status.Failure; 
                    }
                } else {
                    return Status.Running;
                }
            }
        }

        override public object GetTargetObject() { return this.target; }
        override public ITarget GetTarget() { return this.target; }
    }
}
