/*
 * Provides the common base for animal actions. It keeps a typed reference to the acting Animal,
 * taken from the agent's Walkable both when an action starts and when it is restored from a save.
 * The reference is cleared along with the rest of the action. Each ProtoInclude tag lets
 * protobuf-net read and write one subclass through this base type, so saved data depends on every
 * number staying bound to its subclass.
 */
using System;
using Smooth.Algebraics;
using Smooth.Pools;
using Smooth.Collections;
using ProtoBuf;

namespace Sylatro
{
    /// <summary>
    /// Base class for all actions performed by animals
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(Actions.AnimalHuntAnimal))]
    [ProtoInclude(11, typeof(Actions.AnimalHuntFollower))]
    [ProtoInclude(12, typeof(Actions.AnimalKillAnimal))]
    [ProtoInclude(13, typeof(Actions.AnimalKillFollower))]
    [ProtoInclude(14, typeof(Actions.AnimalRest))]
    [ProtoInclude(15, typeof(Actions.EatVegetation))]
    [ProtoInclude(16, typeof(Actions.GeneralAnimalDecide))]
    [ProtoInclude(17, typeof(Actions.InterruptMatePartner))]
    [ProtoInclude(18, typeof(Actions.Mate))]
    [ProtoInclude(19, typeof(Actions.AnimalAnimate))]
    public abstract class AnimalAction : Action
    {
        /// <summary>
        /// Set in Init and OnDeserialized and nulled in Clear. Subclasses read it in Begin and
        /// Update.
        /// </summary>
        protected Animal animal;
        
        protected AnimalAction() { }

        public override void OnDeserialized (Order order, Agent agent)
        {
            base.OnDeserialized (order, agent);
            animal = (Animal)agent.Walkable;
        }

        public override Status Init(Status lastStatus, Order order, Agent agent)
        {
            try
            {
                // If the Walkable is not an Animal, the error is logged against the agent's game
                // object and animal is not assigned, yet the base Init still runs.
                animal = (Animal)agent.Walkable;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("Error in action {0}: {1} (Agent of {2}: Tried converting IWalkable to type Animal", GetType(), e.Message, agent.gameObject), agent.gameObject);
            }
            return base.Init(lastStatus, order, agent);
        }

        public override void Clear()
        {
            // Nulled before the base clear, so the action holds no link to the animal once
            // cleared.
            animal = null;
            base.Clear();
        }
    }
}
