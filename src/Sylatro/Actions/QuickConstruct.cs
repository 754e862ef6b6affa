/*
 * Has a follower raise a quick construction of a chosen type on its own tile. Begin plays the
 * build animation, cuts the time units by construction expertise, spawns the construction object
 * and sets it up with the follower's tile and the shortened duration. Update calls Progress on the
 * construction each time a unit passes and succeeds when time runs out. End destroys the spawned
 * object if one is held.
 */
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class QuickConstruct : FollowerAction
    {
        [ProtoMember(1)] private QuickConstruction construction = default;
        [ProtoMember(2)] private QuickConstruction.Type constructionType = default;

        public override FollowerActionType Type => FollowerActionType.QuickConstruct;

        public override void OnClear()
        {
            construction = null;
        }

        public QuickConstruct Set(bool skipIfFailure = false, QuickConstruction.Type type = QuickConstruction.Type.Unassigned)
        {
            this.skipIfFailure = skipIfFailure;
            this.constructionType = type;
            return this;
        }

        protected override Status Begin()
        {
            //show animation
            if (follower.followerAnimation)
                follower.followerAnimation.Build();

            float expModifier = follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionPerExpertiseBonus;
            // The scaled time is truncated to int: a factor of 0.75 on 21 units gives 15.75, which
            // becomes 15. No tech bonus or minimum is applied here.
            var finalTimeUnits = (1f - expModifier) * TimeUnits;

            SetTimeUnits((int)finalTimeUnits);

            construction = PrefabHelper.Spawn(Map.current.quickConstruction, follower.map.constructionSiteFolder);
            // The construction receives the same truncated unit count that the action itself uses.
            construction.SetUp(constructionType, follower.centerTile, (int)finalTimeUnits);

            return Status.Running;
        }

        public override Status Update()
        {
            if (this.UpdateTimeUnits())
            {
                construction.Progress();
                return Status.Running;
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

        protected override void End()
        {
            if (construction != null)
            {
                // Destroys the whole GameObject and drops the reference, so a later End call finds
                // nothing to destroy.
                Object.Destroy(construction.gameObject);
                construction = null;
            }
        }
    }
}
