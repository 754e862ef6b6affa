/*
 * Has an animal kill a follower at once. Begin plays the attack, turns the animal toward the
 * follower and kills it, with a cause of death chosen by the animal's species. Update then
 * finishes with Success on its first call, spending at most one time unit and stopping the
 * animation.
 */
namespace Sylatro.Actions
{
    using System;
    using Action = Sylatro.Action;
    using ProtoBuf;
    using UnityEngine;
    using Smooth.Pools;
    using Smooth.Algebraics;

    [ProtoContract(AsReferenceDefault = true)]
    public class AnimalKillFollower : AnimalAction
    {
        [ProtoMember(1)]
        Follower target;

        public AnimalKillFollower() : base() { }

        public AnimalKillFollower Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, Follower followerTarget = null)
        {
            this.skipIfFailure = skipIfFailure;

            this.target = followerTarget;

            this.SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            this.target = null;
        }

        protected override Action.Status Begin()
        {
            if (this.target == null)
            {
                return Action.Status.Failure;
            }
            this.animal.animation.Attack();
            animal.animation.LookToPoint(target.centerTile.point);

            // Lions, hyenas and hippos each map to their own cause; every other species passes
            // Unassigned.
            CauseOfDeath cause = CauseOfDeath.Unassigned;
            switch (animal.animalType)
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

            // The follower is killed here in Begin, so the kill does not wait for any Update or
            // for the time budget.
            target.Kill(cause, null); 

            return Action.Status.Running;
        }

        public override Action.Status Update()
        {
            if (this.target == null)
            {
                return Action.Status.Failure;
            }
            // Only one unit is spent, whatever the budget; the action does not wait for TimeUnits
            // to reach zero.
            if (this.TimeUnits > 0)
            {
                ModifyTimeUnits(-1);
            }
            animal.animation.Stop();
            return Action.Status.Success;
        }


        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
