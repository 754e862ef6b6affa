namespace Sylatro.Actions
{
    using System;
    using Action = Sylatro.Action;
    using System.Linq;
    using Pathfinding;
    using ProtoBuf;
    using UnityEngine;
    using Smooth.Pools;
    using Smooth.Algebraics;

    [ProtoContract(AsReferenceDefault = true)]
    public class AnimalHuntFollower : AnimalAction
    {
        [ProtoMember(1)]
        Follower attackTarget;

        [ProtoMember(2)]
        int timeUnitsToEat;

        [ProtoMember(3)]
        bool successfulHunt;

        [ProtoMember(4)]
        bool onlyInHabitat;

        public AnimalHuntFollower() : base() { }

        /// <summary>
        /// attackSemaphore is accepted but never stored.
        /// </summary>
        public AnimalHuntFollower Set(bool skipIfFailure = false, int timeUnitsSpentAttacking = 0, int timeUnitsSpentEating = 0, Follower attackTarget = null, bool successfulHunt = true, bool onlyInHabitat = false, Semaphore attackSemaphore = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.attackTarget = attackTarget;

            this.successfulHunt = successfulHunt;
            this.onlyInHabitat = onlyInHabitat;
            this.timeUnitsToEat = timeUnitsSpentEating;

            this.SetTimeUnits(timeUnitsSpentAttacking);
            return this;
        }

        public override void OnClear()
        {
            this.attackTarget = null;
        }

        /// <summary>
        /// The Unity-style bool check catches targets whose objects are destroyed but whose
        /// references are still set, so no dead reference gets saved.
        /// </summary>
        [ProtoBeforeSerialization]
        void OnSerialize()
        {
            // drop the reference if attackTarget has been destroyed
            if (!this.attackTarget)
            {
                this.attackTarget = null;
            }
        }

        protected override Action.Status Begin()
        {
            // A follower at sea cannot be hunted.
            if (this.attackTarget == null || attackTarget.IsAtSea)
            {
                return Action.Status.Failure;
            }            
            // check if attackTarget has moved to a different habitat or hidden, and fail if so
            if (onlyInHabitat && !animal.habitat.IntrudingFollowers().Contains(attackTarget))
            {
                return Action.Status.Failure;
            }

            animal.animation.Attack();
            // The target is told up front whether it will survive (the second argument is the
            // inverse of the hunt outcome), so its behaviour can match.
            attackTarget.StartHuntedBehavior(animal, !successfulHunt);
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
                // The follower may die from another cause during the attack. In that case the hunt
                // fails and is not counted as a kill.
                if (!attackTarget.IsAlive)
                {
                    return Action.Status.Failure;
                }
                if (TimeUnits > 0)
                {
                    return Action.Status.Running;
                }
                else
                {
                    if (successfulHunt)
                    {
                        // Animal types not listed leave the cause as Unassigned.
                        CauseOfDeath cause = CauseOfDeath.Unassigned;
                        switch(animal.animalType)
                        {
                            case AnimalType.Lion:
                            cause = CauseOfDeath.KilledByLion;
                                break;
                            case AnimalType.Hyena:
                            cause = CauseOfDeath.KilledByHyena;
                                break;
                            case AnimalType.Hippo:
                            cause = CauseOfDeath.KilledByHippo;
                                break;
                        }
                        attackTarget.Kill(cause, null);
                        animal.animation.Eat();
                        animal.food = Values.AnimalTypeValues(animal.animalType).foodMax;
                        // Only kills made during a killing spree are reported to the fortune
                        // system.
                        if (animal.isOnKillingSpree)
                        {
                            FortuneSystem.instance.RabidAnimalKill(animal);
                        }
                        return Action.Status.Running;
                    }
                    else 
                    {
                        return Action.Status.Failure;
                    }
                }
            }
            else
            {
                // The pre-decrement gives N+1 Running ticks for N eating units, as in the animal
                // hunt.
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
