/*
 * Sends a follower by boat from one island's coast to a point at sea near another island. Begin
 * moves the animation to the nearest free sea by the source island. It resolves the destination,
 * computes a sea path and activates the boat. Update waits until the animation reports the path
 * done. The path is not serialized, so OnDeserialized rebuilds it for a voyage already under way.
 * End stops the animation and, if asked, lands the follower on the target tile.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
namespace Sylatro.Actions
{
    [ProtoBuf.ProtoContract]
    public class TravelAtSea : GeneralFollowerAction
    {
        [ProtoBuf.ProtoMember(1)]
        private ITarget target;
        [ProtoBuf.ProtoMember(2)]
        private Vector2 toPoint;
        [ProtoBuf.ProtoMember(3)]
        private Island toIsland;
        /// <summary>
        /// DefaultValue(true) matches the field initialiser, so a balloon setting left at its
        /// default reads back as true.
        /// </summary>
        [ProtoBuf.ProtoMember(4), DefaultValue(true)]
        private bool showBalloon = true;
        [ProtoBuf.ProtoMember(7)]
        private Island fromIsland;
        /// <summary>
        /// Worked out in Begin and serialized, so End still knows whether to hide the balloon after
        /// a load.
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        private bool walkableIsFollower;
        [ProtoBuf.ProtoMember(6)]
        private bool deactivateOnArrival;

        /// <summary>
        /// Rebuilt by UpdatePath rather than serialized.
        /// </summary>
        private List<Vector2> path;

        public TravelAtSea() { }

        public TravelAtSea Set(
            bool skipIfFailure = false,
            int timeUnitsAvailable = 0,
            Vector2 toPoint = default(Vector2),
            Island toIsland = null,
            Island fromIsland = null,
            ITarget target = null,
            bool showBalloon = true,
            bool deactivateOnArrival = true)
        {
            this.skipIfFailure = skipIfFailure;
            this.toPoint = toPoint;
            this.toIsland = toIsland;
            this.fromIsland = fromIsland;
            this.target = target;
            this.showBalloon = showBalloon;
            this.deactivateOnArrival = deactivateOnArrival;
            SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            target = null;
            toIsland = null;
            fromIsland = null;
            path?.Clear();
            path = null;
            walkableIsFollower = false;
            deactivateOnArrival = false;
        }

        protected override Status Begin()
        {
            FollowerAnimation animation = follower.followerAnimation;
            animation.Stop();

            // Exact type comparisons: subclasses of FollowerOrder or Follower do not count, so
            // they get no balloon.
            bool isFollowerOrder = order.GetType() == typeof(FollowerOrder);
            if (isFollowerOrder)
            {
                FollowerOrder followerOrder = (FollowerOrder)order;

                walkableIsFollower = follower.GetType() == typeof(Follower);
                if (walkableIsFollower)
                {
                    Follower newFollower = (Follower)follower;

                    if (showBalloon && newFollower && newFollower.balloon)
                    {
                        newFollower.balloon.Show(followerOrder.affectedBy);
                    }
                }
            }

            // Snaps the follower's animation onto the nearest free sea to the source island's
            // coast, so the path starts on water.
            animation.target.position = fromIsland.coast.GetClosestFreeSea(animation.target.position.ToFlatV2()).ToFlatV3(0f);

            // A target overrides the toPoint and toIsland given to Set: the destination becomes
            // the nearest free sea to the target's tile on the target's island.
            if (target != null)
            {
                toIsland = target.centerTile.island;
                toPoint = toIsland.coast.GetClosestFreeSea(target.centerTile.point.ToFlatV2());
            }
            // With neither a target nor a destination island, the voyage stays around the
            // follower's own island.
            if (toIsland == null)
            {
                toIsland = follower.island;
            }

            // A path with fewer than two points fails the action before the boat is shown.
            if (!UpdatePath()) return Status.Failure;
            animation.SetSeaPath(path);
            animation.ActivateBoat(true);

            InformationPanel.instance.Open("Harbour", false);
            return Status.Running;
        }

        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);

            // Only voyages that had already begun are resumed: the boat is reactivated and a new
            // path is computed from the current position.
            if (hasBegun)
            {
                FollowerAnimation animation = follower.followerAnimation;
                animation.Stop();
                animation.ActivateBoat(true);
                if (UpdatePath()) animation.SetSeaPath(path);
            }
        }

        protected override void End()
        {
            FollowerAnimation animation = follower.followerAnimation;
            animation.Stop();
            animation.RemoveLookTarget();
            // Without deactivateOnArrival the boat stays active and the follower is not moved,
            // leaving that to later actions.
            if (deactivateOnArrival)
            {
                animation.ActivateBoat(false);
                if (target != null)
                {
                    follower.centerTile = target.centerTile;
                    follower.gameObject.transform.position = target.centerTile.point;
                }
            }
            if (walkableIsFollower)
            {
                Follower newFollower = (Follower)follower;
                if (newFollower.balloon) newFollower.balloon.Hide();
            }
        }

        public override Status Update()
        {
            FollowerAnimation animation = follower.followerAnimation;
            if (animation.SeaPathDone)
            {
                // Sets the tile as soon as the path is done; End moves the transform only when
                // deactivateOnArrival is set.
                if (target != null) follower.centerTile = target.centerTile;
                return Status.Success;
            }

            return Status.Running;
        }

        /// <summary>
        /// Half the distance, truncated, with a floor of 2: a distance of 3 gives 2, and a distance
        /// of 10 gives 5.
        /// </summary>
        public static int GetTimeUnitsBySeaDistance(float distance) => Mathf.Max(2, (int)(distance / 2f));

        private bool UpdatePath()
        {
            // The list is created once and then reused, so repeated calls do not allocate a new
            // one.
            if (path == null) path = Memory.New<List<Vector2>>();
            else path.Clear();
            Transform animTransform = follower.followerAnimation.target;
            // Starts from wherever the boat currently is, which lets a reloaded voyage continue
            // from its saved position.
            fromIsland.FindSeaPath(animTransform.position.ToFlatV2(), toIsland, toPoint, path);
            return path.Count > 1;
        }

        public override ITarget GetTarget() => target;
    }
}
