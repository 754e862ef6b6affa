/*
 * Has a follower reshape one tile of a city terraform project towards the project's target biome,
 * one step per Update. The tile's current type and the target biome select cutting trees, plowing
 * or planting trees. Cutting and plowing drain energy from the terraform area every tick; planting
 * adds energy once at the end. timeUnitsSpent counts work ticks within a step and is reset when
 * the step ends, is skipped or ends with no matching biome.
 */
using UnityEngine;
namespace Sylatro.Actions
{
    [ProtoBuf.ProtoContract]
    public class Terraform : FollowerAction
    {
        [ProtoBuf.ProtoMember(1)]
        private CityTerraformProject project;
        [ProtoBuf.ProtoMember(2)]
        private Tile targetTile;
        [ProtoBuf.ProtoMember(3)]
        private int timeUnitsSpent;

        public Terraform() { }

        public override FollowerActionType Type => FollowerActionType.Terraform;

        public override void OnClear()
        {
            project = null;
            targetTile = null;
        }

        public Terraform Set(
            bool skipIfFailure = false,
            Tile targetTile = null,
            CityTerraformProject project = null,
            bool pourGatheredWater = false)
        {
            this.skipIfFailure = skipIfFailure;
            this.targetTile = targetTile;
            this.project = project;
            return this;
        }

        protected override Status Begin()
        {
            // A missing or finished project fails up front, and Update checks this again each tick
            // because the project can finish while the follower works.
            if (project == null || project.IsFinished) return Status.Failure;

            if (follower.followerAnimation)
            {
                follower.followerAnimation.Stop();
            }

            return Status.Running;
        }


        public override Status Update()
        {
            FollowerAnimation animation = follower.followerAnimation;
            if (animation)
            {
                animation.LookToPoint(targetTile.centerTile.point);
            }
            if (project == null || project.IsFinished) return Status.Failure;

            // The time-unit result is ignored here: completion is decided by the work-cycle
            // counters below, not by the time budget.
            UpdateTimeUnits();

            switch (project.GetTargetBiome())
            {
                case Word.Desert:
                    return CreateDesert();
                case Word.Savannah:
                    return CreateSavannah();
                case Word.Jungle:
                    return CreateJungle();
            }

            // A target biome other than the three handled ones ends the step as Success with
            // nothing changed.
            timeUnitsSpent = 0;
            return Status.Success;
        }

        protected override void OnSkipped() { timeUnitsSpent = 0; }
        protected override void End() { timeUnitsSpent = 0; }

        /// <summary>
        /// Savannah and desert tiles are plowed, and jungle tiles have their trees cut. Any other
        /// tile type fails.
        /// </summary>
        private Status CreateDesert()
        {
            if (targetTile.type == Tile.Type.Savannah || targetTile.type == Tile.Type.Desert)
            {
                return Plow(Tile.Type.Desert);
            }
            
            if (TileHelpers.IsJungle(targetTile.type))
            {
                return CutTrees(Tile.Type.Desert);
            }

            return Status.Failure;
        }

        private Status CreateSavannah()
        {
            if (targetTile.type == Tile.Type.Desert)
            {
                return PlantTrees(Tile.Type.Savannah);
            }
            
            if(TileHelpers.IsJungle(targetTile.type))
            {
                return CutTrees(Tile.Type.Savannah);
            }
            
            return Status.Failure;
        }

        /// <summary>
        /// A desert tile is first planted to savannah; a savannah tile is planted to jungle.
        /// Reaching jungle from desert therefore takes two planting steps.
        /// </summary>
        private Status CreateJungle()
        {
            if (targetTile.type == Tile.Type.Desert)
            {
                return PlantTrees(Tile.Type.Savannah);
            }

            if (targetTile.type == Tile.Type.Savannah)
            {
                return PlantTrees(Tile.Type.Jungle);
            }
            
            return Status.Failure;
        }

        /// <summary>
        /// Energy is drained on every call, including the final one. With terraformWorkCycles at 3,
        /// calls with the counter at 0, 1 and 2 return Running and the fourth returns Success, so
        /// four drains in total. The counter is reset by End or OnSkipped.
        /// </summary>
        private Status CutTrees(Tile.Type changeTo)
        {
            if (follower.followerAnimation)
            {
                follower.followerAnimation.Special3();
            }

            project.RemoveEnergyFromTerraformArea(Values.follower.terraformEnergyAmount, false);

            if (timeUnitsSpent < Values.follower.terraformWorkCycles)
            {
                timeUnitsSpent++;
                return Status.Running;
            }
            return Status.Success;
        }

        /// <summary>
        /// Uses the same counting as CutTrees but with the Work animation and true as the drain
        /// flag.
        /// </summary>
        private Status Plow(Tile.Type changeTo)
        {
            if (follower.followerAnimation)
            {
                follower.followerAnimation.Work();
            }

            project.RemoveEnergyFromTerraformArea(Values.follower.terraformEnergyAmount, true);

            if (timeUnitsSpent < Values.follower.terraformWorkCycles)
            {
                timeUnitsSpent++;
                return Status.Running;
            }
            return Status.Success;
        }

        /// <summary>
        /// Calls with the counter at 0–2 play Special1 and calls at 3–5 play Special2, each
        /// returning Running. The seventh call adds energy once, resets the counter and succeeds.
        /// </summary>
        private Status PlantTrees(Tile.Type changeTo)
        {
            if (timeUnitsSpent < 3)
            {
                if (follower.followerAnimation)
                {
                    follower.followerAnimation.Special1();
                }

                timeUnitsSpent++;
                return Status.Running;
            }

            if (timeUnitsSpent < 6)
            {
                if (follower.followerAnimation)
                {
                    follower.followerAnimation.Special2();
                }

                timeUnitsSpent++;
                return Status.Running;
            }

            project.AddEnergyToTerraformArea(Values.follower.terraformEnergyAmount);
            timeUnitsSpent = 0;
            return Status.Success;
        }

        public override ITarget GetTarget() => targetTile;
    }
}
