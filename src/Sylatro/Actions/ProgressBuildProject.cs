/*
 * Advances a building project with one resource while a follower works at the site. Begin starts
 * the build animation, shows the "CONSTRUCTING" label and shortens the time units by construction
 * expertise and tech build speed, never below 5. Each Update spends Gems, Gold or Obsidian one
 * unit at a time, or Metal as a share of the project's metal cost, passes it to the project's Work
 * and counts down time units. The action succeeds when the project completes, Work reports done,
 * time runs out, or no usable stock is left; it fails only on too little metal.
 */
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class ProgressBuildProject : FollowerAction
    {
        [ProtoMember(1)] public BuildingProject buildProject = default;
        /// <summary>
        /// The resource this follower delivers; Undefined unless Set passes one.
        /// </summary>
        [ProtoMember(2)] public Resource resourceType = default;

        public override FollowerActionType Type => FollowerActionType.ProgressBuildProject;

        public override void OnClear()
        {
            buildProject = null;
        }

        public ProgressBuildProject Set(bool skipIfFailure = false, Resource resourceType = Resource.Undefined, BuildingProject buildProject = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.resourceType = resourceType;
            this.buildProject = buildProject;
            return this;
        }

        protected override Status Begin()
        {
            //show animation
            if (follower.followerAnimation)
                follower.followerAnimation.Build();

            // A zero amount only shows the "CONSTRUCTING" label; nothing is spent here.
            follower.SpendResource(resourceType, 0f, true, "CONSTRUCTING", 1f, false);

            // Example: at expertise level 2 with 0.1 per level and 40 time units, the time is 0.8
            // × 40 = 32. Minus a tech bonus of 4, that gives 28. Any result below 5 is raised to
            // 5.
            float expModifier = follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionPerExpertiseBonus;
            var finalTimeUnits = (1f - expModifier) * TimeUnits - TechTree.Bonuses.BuildSpeed(TimeUnits);

            SetTimeUnits(Mathf.Max((int)finalTimeUnits, 5));

            //begin progress
            return Status.Running;
        }

        /// <summary>
        /// After loading, restarts the build animation and lets the construction site restore its
        /// own state.
        /// </summary>
        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);

            if (follower.followerAnimation)
                follower.followerAnimation.Build();

            if (buildProject.constructionSite)
                buildProject.constructionSite.OnDeserialized();
        }

        public override Status Update()
        {
            if (TimeUnits <= 0)
            {
                //follower stops ringing sound
                if (follower.followerAnimation)
                    follower.followerAnimation.Stop();

                return Status.Success;
            }

            if (follower.followerAnimation)
                follower.followerAnimation.Build();

            var citystorage = follower.homeCity.cProps.storage;
            // Gems, Gold and Obsidian take the single-unit path only while the city stores some of
            // that resource. Otherwise they reach the final branch and the action ends with
            // Success.
            bool shouldUseGold = resourceType == Resource.Gems && citystorage.totalGems > 0 ||
                                 resourceType == Resource.Gold && citystorage.totalGold > 0 ||
                                 resourceType == Resource.Obsidian && citystorage.totalObsidian > 0;

            //build complete?
            if (shouldUseGold && resourceType != Resource.Metal)
            {
                // One unit of the resource is spent and added to the project on each update.
                follower.SpendResource(resourceType, 1, false, string.Empty);

                bool doneBuilding = buildProject.Work(resourceType, workSize: 1);

                UpdateTimeUnits();

                if (follower.followerAnimation)
                {
                    if (buildProject.IsComplete || doneBuilding)
                        follower.followerAnimation.Stop();
                }

                // Finishing the project on this path passes 3 to OnConstructionComplete; the metal
                // path passes 1.
                if (buildProject.IsComplete)
                    follower.homeCity.cProps.expertise.OnConstructionComplete(3);

                return buildProject.IsComplete || doneBuilding ? Status.Success : Status.Running;
            }
            else if (resourceType == Resource.Metal)
            {
                // Metal per update is the project's metal cost divided by the remaining time
                // units, which the check above keeps positive. For example, a cost of 100 with 30
                // units left gives 3. If storage holds less, the action fails without spending
                // anything.
                int resourcesNeeded = buildProject.GetCostByResource(Resource.Metal) / TimeUnits;
                if (follower.homeCity.cProps.storage.totalMetal < resourcesNeeded)
                    return Status.Failure;

                follower.SpendResource(Resource.Metal, resourcesNeeded, false, string.Empty);

                bool doneBuilding = buildProject.Work(Resource.Metal, workSize: resourcesNeeded);
                UpdateTimeUnits();

                if (follower.followerAnimation)
                {
                    if (buildProject.IsComplete || doneBuilding)
                        follower.followerAnimation.Stop();
                }

                if (buildProject.IsComplete)
                    follower.homeCity.cProps.expertise.OnConstructionComplete(1);

                return buildProject.IsComplete || doneBuilding ? Status.Success : Status.Running;
            }
            else
            {
                //follower stops ringing sound
                if (follower.followerAnimation)
                    follower.followerAnimation.Stop();

                return Status.Success;
            }
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}
