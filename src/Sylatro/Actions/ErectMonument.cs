/*
 * Runs a follower's construction of a city's monument as a timed action. Begin shortens the
 * action's time by the home city's construction expertise, spawns a construction site on the
 * monument's centre tile and starts decorating it. Update advances that decoration one step per
 * tick while time remains, then erects the monument, destroys the site and stops the build
 * animation. After a save is loaded, OnDeserialized restarts the build animation and redecorates
 * the site from the remaining time units.
 */
using System;
using Smooth.Algebraics;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract(AsReferenceDefault = true)]
    public class ErectMonument : FollowerAction
    {
        /// <summary>
        /// Only Set assigns this, and Begin, Update and GetTarget all dereference it, so Set must
        /// supply a city before the action starts.
        /// </summary>
        [ProtoMember(1)] private City city;
        /// <summary>
        /// Created in Begin and destroyed and nulled on completion; it is serialized with the
        /// action, so OnDeserialized only touches it when present.
        /// </summary>
        [ProtoMember(2)] private ConstructionSite site;
        public ErectMonument() : base() {}

        public override FollowerActionType Type {
            get { return FollowerActionType.ErectMonument; }
        }

        public override void OnClear()
        {
            this.city = null;
            this.site = null;
        }

        public ErectMonument Set
            (bool skipIfFailure = false
            , City city = null
            )
        {
            this.skipIfFailure = skipIfFailure;
            this.city = city;
            return this;
        }

        override protected Action.Status Begin()
        {
            // Calculate execution speed and total execution time
            float constructionExpertise = this.follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction)
                * Values.follower.constructionPerExpertiseBonus;
            // Example: a construction level of 3 with a bonus of 0.1 per level gives 0.3, so 100
            // time units become 70; the int cast truncates, so 70.9 would also give 70.
            float total = (1f - constructionExpertise) * this.TimeUnits;
            this.SetTimeUnits((int)total);

            // Set up construction site
            this.site = PrefabHelper.Spawn(follower.map.constructionSitePrefab
                , follower.map.constructionSiteFolder);
            this.site.Initialize(city.cProps.monument.centerTile, ConstructionSite.Type.Monument, Option.Create(follower.homeCity), false);

            this.site.AddDefaultDecorationTiles(follower.island);
            // Decoration is sized from the already reduced time units, so SetTimeUnits above must
            // run first.
            this.site.Decorate(TimeUnits);

            if (follower.followerAnimation) {
                follower.followerAnimation.Build();
            }

            return Action.Status.Running;
        }

        public override void OnDeserialized(Order order, Agent agent) {
            base.OnDeserialized(order, agent);

            if (follower.followerAnimation) {
                follower.followerAnimation.Build();
            }

            if (this.site) {
                this.site.OnDeserialized();

                this.site.AddDefaultDecorationTiles(follower.island);
                this.site.Decorate(TimeUnits);
            }
        }

        public override Status Update()
        {
            // The check comes before UpdateTimeUnits, so completion happens on the tick after the
            // time reaches zero, not on the tick that consumes the last unit.
            if (this.TimeUnits > 0) {
                UpdateTimeUnits();

                this.site.StepDecoration();

                if (follower.followerAnimation) {
                    follower.followerAnimation.Build();
                }

                return Action.Status.Running;
            }
            // The monument is erected before the site is destroyed; the site reference is then
            // nulled so nothing later touches the destroyed object.
            city.cProps.monument.Erect();

            // Remove construction site immediately
            UnityEngine.Object.Destroy(this.site.gameObject);
            this.site = null;

            if (follower.followerAnimation) {
                follower.followerAnimation.Stop();
            }

            return Action.Status.Success;
        }

        public override ITarget GetTarget() { return this.city.cProps.monument.target; }
    }
}
