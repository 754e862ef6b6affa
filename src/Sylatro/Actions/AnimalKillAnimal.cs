/*
 * Has an animal kill another animal outright. The kill happens at once in Begin, and the remaining
 * time units only keep the action running afterwards. A destroyed target is cleared before
 * serialization. The target is exposed both as an ITarget and as a plain object.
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
    public class AnimalKillAnimal : AnimalAction
    {
        [ProtoMember(1)]
        public Animal target;

        public AnimalKillAnimal() : base() { }

        public AnimalKillAnimal Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, Animal target = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            this.target = null;
        }

        [ProtoBeforeSerialization]
        void OnSerialize()
        {
            // drop the reference if target has been destroyed
            if (!this.target)
            {
                this.target = null;
            }
        }

        protected override Action.Status Begin()
        {
            // A destroyed or already dead target fails the action, so this action never kills a
            // victim that is already dead.
            if (!target || !target.alive)
            {
                return Action.Status.Failure;
            }
            animal.animation.Attack();
            target.Kill(animal, "killed_by_animal");
            return Action.Status.Running;
        }

        public override Action.Status Update()
        {
            if (this.target == null)
            {
                return Action.Status.Failure;
            }

            // UpdateTimeUnits comes from the base Action, and its result picks the status: true
            // keeps the action Running, false ends it with Success.
            if (UpdateTimeUnits())
            {
                return Action.Status.Running;
            }
            else 
            {
                return Action.Status.Success;
            }
        }

        /// <summary>
        /// Overridden alongside GetTarget, so callers using either one see the same animal.
        /// </summary>
        public override object GetTargetObject()
        {
            return target;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
