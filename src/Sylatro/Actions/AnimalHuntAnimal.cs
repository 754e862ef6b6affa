namespace Sylatro.Actions
{
    using System;
    using Action = Sylatro.Action;
    using Pathfinding;
    using ProtoBuf;
    using UnityEngine;
    using Smooth.Pools;
    using Smooth.Algebraics;

    [ProtoContract(AsReferenceDefault = true)]
    public class AnimalHuntAnimal : AnimalAction
    {
        [ProtoMember(1)]
        Animal attackTarget;

        [ProtoMember(2)]
        int timeUnitsToEat;

        [ProtoMember(3)]
        bool success;

        public AnimalHuntAnimal() : base() { }

        /// <summary>
        /// Attack time counts down first; eating time is only spent after the attack units reach
        /// zero.
        /// </summary>
        public AnimalHuntAnimal Set(bool skipIfFailure = false, bool success = true, int timeUnitsSpentAttacking = 0, int timeUnitsSpentEating = 0, Animal attackTarget = null)
        {
            this.skipIfFailure = skipIfFailure;

            this.attackTarget = attackTarget;
            this.success = success;
            this.timeUnitsToEat = timeUnitsSpentEating;

            this.SetTimeUnits(timeUnitsSpentAttacking);
            return this;
        }

        public override void OnClear()
        {
            this.attackTarget = null;
        }

        protected override Action.Status Begin()
        {
            if (this.attackTarget == null)
            {
                return Action.Status.Failure;
            }
            animal.animation.Attack();
            return Action.Status.Running;
        }

        public override Action.Status Update()
        {
            if (attackTarget == null)
            {
                return Action.Status.Failure;
            }
            if (TimeUnits > 0)
            {
                ModifyTimeUnits(-1);
                if (TimeUnits > 0)
                {
                    return Action.Status.Running;
                }
                else
                {
                    // This branch runs once, on the tick the attack counter reaches zero. It then
                    // returns Running so the eating phase can follow.
                    if (success)
                    {
                        // A hippo killing a non-hippo marks the prey's habitat as harassed;
                        // hippo-on-hippo kills do not.
                        if (animal.animalType == AnimalType.Hippo && attackTarget.animalType != AnimalType.Hippo)
                        {
                            this.attackTarget.habitat.harrassedByHippos = true;
                        }
                        attackTarget.Kill(animal, "eaten_by_animal");
                        animal.animation.Eat();
                        // A kill refills the hunter's food to its type maximum, whatever its food
                        // level was.
                        animal.food = Values.AnimalTypeValues(animal.animalType).foodMax;
                        if (animal.isInsatiablyHungry)
                        {
                            FortuneSystem.instance.InsatiableHungerKill(animal); 
                        }
                        return Action.Status.Running;
                    }
                    else 
                    {
                        // On a failed hunt the prey either fights back or flees, depending on its
                        // type values. The action then succeeds without an eating phase.
                        bool fightWhenAttackedByFollower = attackTarget.aValues.fightWhenAttackedByFollower;
                        if (fightWhenAttackedByFollower)
                        {
                            attackTarget.PlayFightSequenceVsAnimal(animal, true, true);
                        }
                        else
                        {
                            attackTarget.FleeFromAttacker(animal);
                        }
                        animal.animation.Stop();
                        return Action.Status.Success;
                    }
                }
            }
            else
            {
                // The counter is decremented before the comparison, so N eating units give N+1
                // Running ticks. A value of 0 still gives one extra tick.
                if ((timeUnitsToEat -= 1) >= 0)
                {
                    return Action.Status.Running;
                }
                else
                {
                    animal.animation.Stop();
                    return Action.Status.Success;
                }
            }
        }
        public override ITarget GetTarget()
        {
            return attackTarget;
        }

    }
}
