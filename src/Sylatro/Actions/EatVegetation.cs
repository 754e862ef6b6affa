/*
 * Makes an animal graze. It plays the eat animation for the given time units, then drains energy
 * from every tile of its habitat through the island's water system and refills its food. The drain
 * amount is the species' herbivore consumption, raised while ravenous animals are active according
 * to the current game pace. The temporary tile list is borrowed from a shared pool and returned
 * within the same call.
 */
namespace Sylatro.Actions
{
    using ProtoBuf;
    using UnityEngine;
    using Smooth.Pools;
    using Smooth.Algebraics;
    using System.Collections.Generic;

    [ProtoContract(AsReferenceDefault = true)]
    public class EatVegetation : AnimalAction
    {
        /// <summary>
        /// Reported as the action's target and read by targetTileHasFood. The drain itself covers
        /// the whole habitat, not just this tile.
        /// </summary>
        [ProtoMember(1)]
        Tile foodTile;

        public EatVegetation() : base() { }

        public EatVegetation Set(bool skipIfFailure = false, int timeUnits = 0, Tile foodTile = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.foodTile = foodTile;

            this.SetTimeUnits(timeUnits);
            return this;
        }

        public override void OnClear()
        {
            this.foodTile = null;
        }
            
        protected override Action.Status Begin()
        {

            animal.animation.Eat();
            return Action.Status.Running;
        }

        public override Action.Status Update()
        {
            // The drain happens once, on the Update where the budget runs out. With a budget of 0
            // it happens on the first Update.
            if (this.TimeUnits > 0)
            {
                ModifyTimeUnits(-1);
                if (TimeUnits > 0)
                {
                    return Action.Status.Running;
                }
            }
            DrainEnergyFromHabitatTiles();
            animal.animation.Stop();
            return Action.Status.Success;
        }

        void DrainEnergyFromHabitatTiles()
        {
            bool ateGrassOrCarcasses = false;
            int numInHabitat = animal.habitat.InhabitantCount;
            List<Tile> tilesToDrainOn = ListPool<Tile>.Instance.Borrow();
            // Every habitat tile is collected, so the flag ends up true whenever the habitat has
            // at least one tile.
            for (int i = 0 ; i < animal.habitat.TileCount; i ++)
            {
                Tile tile = animal.habitat.GetTile(i);              
                tilesToDrainOn.Add(tile);
                ateGrassOrCarcasses = true;
            }
            float consumption = animal.aValues.herbivoreFoodConsumption;
            if (FortuneSystem.instance.isRavenousAnimals)
            {
                GamePace pace = FortuneSystem.instance.GamePace;
                // Ravenous animals eat more depending on game pace: +10% when Early, +20% at
                // Mid, and +40% at any other pace. For example, a base of 5 becomes 5.5, 6 or 7.
                consumption = (pace.CurrentGamePace == GamePacing.Early) ? (consumption + consumption * 0.1f) : (pace.CurrentGamePace == GamePacing.Mid) ? (consumption + consumption *  0.2f) : (consumption + consumption * 0.4f);
            }
            // The drain is centred on the habitat's center tile and tagged with the Animal
            // modifier id.
            animal.habitat.centerTile.island.water.DrainEnergy(tilesToDrainOn, consumption, animal.habitat.centerTile,NewWater.EnergyModifierID.Animal, true);
            if (ateGrassOrCarcasses) 
            {
                // Food is set to the full maximum, however much energy the tiles actually gave.
                animal.food =  animal.aValues.foodMax;
            }
            // The list goes back to the pool here, so no reference to it may be kept past this
            // call.
            ListPool<Tile>.Instance.Release(tilesToDrainOn);
        }

        bool targetTileHasFood
        {
            get
            {
                // Farm tiles are judged by the farm's crops and other tiles by their energy.
                // Either must strictly exceed one meal's base consumption, without the ravenous
                // bonus.
                if (foodTile.type == Tile.Type.Farm)
                {
                    return Map.current.GetFarm(foodTile).crops > animal.aValues.herbivoreFoodConsumption;
                }
                return foodTile.Energy > animal.aValues.herbivoreFoodConsumption;
            }
        }


        public override ITarget GetTarget()
        {
            return foodTile;
        }
    }
}
