/*
 * Keeps an animal in its rest animation for a set number of time units. Begin starts the
 * animation. Update spends one unit per call and reports Success once none remain. The action has
 * no target.
 */
namespace Sylatro.Actions
{
    using ProtoBuf;
    using UnityEngine;
    using Smooth.Pools;
    using Smooth.Algebraics;

    [ProtoContract(AsReferenceDefault = true)]
    public class AnimalRest : AnimalAction
    {
        public AnimalRest() : base() { }

        public AnimalRest Set(bool skipIfFailure = false, int timeUnitsOfRest = 0)
        {
            this.skipIfFailure = skipIfFailure;
            this.SetTimeUnits(timeUnitsOfRest);
            return this;
        }

        public override void OnClear()
        {
        }

        protected override Action.Status Begin()
        {
            animal.animation.Rest();
            return Action.Status.Running;
        }
            
        /// <summary>
        /// With 2 units of rest, Updates return Running, Running, then Success; with 0, the first
        /// Update succeeds. The rest animation is not stopped here.
        /// </summary>
        public override Action.Status Update()
        {
            if (this.TimeUnits > 0)
            {
                ModifyTimeUnits(-1);
                return Action.Status.Running;
            }
            else
            {
                return Action.Status.Success;
            }
        }


        public override ITarget GetTarget()
        {
            return null;
        }
    }
}
