/*
 * Starts a follower's socialising by spawning a separate partner follower. The partner walks from
 * the home city's centre tile to the target tile. The two semaphores and this action's remaining
 * time units are handed to the partner, so the two can coordinate through the semaphore actions.
 * Begin spawns the partner and succeeds at once.
 */
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoBuf.ProtoContract]
    public class SpawnSocialisePartner : FollowerAction
    {
        [ProtoBuf.ProtoMember(1)]
        private Tile targetTile;
        [ProtoBuf.ProtoMember(2)]
        private Semaphore waitingSemaphore;
        [ProtoBuf.ProtoMember(3)]
        private Semaphore triggerSemaphore;
        [ProtoBuf.ProtoMember(5)]
        private bool isTalking;

        public SpawnSocialisePartner() { }

        public override FollowerActionType Type => FollowerActionType.SpawnSocialisePartner;

        public override void OnClear()
        {
            targetTile = null;
            waitingSemaphore = null;
            triggerSemaphore = null;
        }

        public SpawnSocialisePartner Set(
        bool skipIfFailure = false,
        Tile targetTile = null,
        Semaphore waitingSemaphore = null,
        Semaphore triggerSemaphore = null,
        bool isTalking = false)
        {
            this.skipIfFailure = skipIfFailure;
            this.targetTile = targetTile;
            this.waitingSemaphore = waitingSemaphore;
            this.triggerSemaphore = triggerSemaphore;
            this.isTalking = isTalking;
            return this;
        }

        protected override Status Begin()
        {
            // Both semaphores are required because the spawned partner is given both.
            if (triggerSemaphore == null || waitingSemaphore == null) return Status.Failure;
            City city = follower.homeCity;
            Tile sourceTile = city.centerTile;
            // Passes TimeUnits so the partner works within the same time budget as this action.
            SimpleFollowerCreator.instance.CreateSocialiserFollower(follower, follower.map,
                                                                    follower.island, sourceTile, targetTile,
                                                                    triggerSemaphore, waitingSemaphore,
                                                                    isTalking, TimeUnits);
            return Status.Success;
        }

        public override Status Update() => UpdateTimeUnits() ? Status.Success : Status.Running;

        public override ITarget GetTarget() => targetTile;
    }
}
