/*
 * Makes a follower plant a new berry bush on a target tile. Begin fails without a tile. Update
 * plays the planting animation facing the tile until UpdateTimeUnits reports the time is used up.
 * Then CreateNewBush pays the food cost, spawns and registers a growing bush, and raises both the
 * build event and OnBerryBushPlanted.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class PlantBerries : FollowerAction
    {
        /// <summary>
        /// Static event raised after each bush is placed; handlers receive the planting follower
        /// and the new bush.
        /// </summary>
        public static event Action<Follower, BerryBush> OnBerryBushPlanted;

        [ProtoMember(1)] private Tile targetTile = default;

        public override FollowerActionType Type => FollowerActionType.PlantBerries;

        public PlantBerries Set(bool skipIfFailure = false, Tile targetTile = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.targetTile = targetTile;

            return this;
        }

        public override void OnClear()
        {
            targetTile = null;
        }

        protected override Status Begin()
        {
            if (targetTile == null)
                return Status.Failure;

            return Status.Running;
        }

        public override Status Update()
        {
            var animation = follower.followerAnimation;
            if (animation)
            {
                animation.LookToPoint(targetTile.point);
                animation.Special2();
            }
            if (UpdateTimeUnits())
                return Status.Running;
            else
            {
                // Planting happens only on the final update, so an action that ends earlier spends
                // no food and leaves no bush.
                CreateNewBush();
                if (animation)
                    animation.Stop();

                return Status.Success;
            }
        }

        private void CreateNewBush()
        {
            follower.SpendResource(Resource.Food, Values.berries.foodCostToPlant, true, "PLANTING BERRIES", 1f, false);

            Map map = Map.current;
            // The bush gets a random yaw from 0 to 359 degrees, because the int overload of Range
            // excludes 360. It is placed under the map's bush folder, then initialized and set to
            // growing before AddBerryBush registers it.
            var bush = PrefabHelper.Spawn(map.berryBushPrefab, targetTile.point, Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f), map.berryBushFolder);
            bush.Initialize(targetTile);
            bush.SetToGrowing();
            map.AddBerryBush(bush);

            EventManager.Invoke(GameEvents.BuildEvent.Build(GameEvents.BuildEvent.BuildType.BerryBush));
            OnBerryBushPlanted?.Invoke(follower, bush);
        }

        public override ITarget GetTarget()
        {
            return targetTile;
        }
    }
}
