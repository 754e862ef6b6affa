/*
 * Prepares a follower's children to migrate to a target tile, with all the work done in Begin and
 * no Update work. If the follower has no children, Begin hides the carried-baby tool and fails.
 * Otherwise it removes the follower's own children from the home city's grown-children queue and
 * marks every child as migrating. Babies younger than the not-baby age are hidden so the parent
 * shows them carried, and older children are sent to the target tile to wait.
 */
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class MoveChildren : FollowerAction
    {
        [ProtoMember(1)] public Tile targetTile = default;

        public override FollowerActionType Type => FollowerActionType.MoveChildren;

        public override void OnClear()
        {
            targetTile = null;
        }

        public MoveChildren Set(bool skipIfFailure = false, Tile targetTile = null)
        {
            this.skipIfFailure = skipIfFailure;
            this.targetTile = targetTile;

            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize() { if (targetTile == null) targetTile = null; }

        protected override Status Begin()
        {
            if (follower.children.Count == 0)
            {
                CarryBaby(false);
                return Status.Failure;
            }

            // Rebuilds the city queue without this follower's children. All entries are copied
            // into a pooled queue and the city queue is cleared. Then only children not in
            // follower.children are enqueued again, in their old order. The pooled queue is
            // released afterwards so it can be borrowed again.
            if (follower.homeCity.grownChildrenQueue.Count > 0)
            {
                var prevQueue = Smooth.Pools.QueuePool<ChildData>.Instance.Borrow();

                prevQueue.Enqueue(follower.homeCity.grownChildrenQueue);
                follower.homeCity.grownChildrenQueue.Clear();

                while (prevQueue.Count > 0)
                {
                    var curChild = prevQueue.Dequeue();
                    if (!follower.children.Contains(curChild))
                        follower.homeCity.EnqueueGrownChild(curChild);
                }

                Smooth.Pools.QueuePool<ChildData>.Instance.Release(prevQueue);
            }

            bool hasBabies = false;
            int notBabyAge = Values.follower.notBabyAge;
            for (int i = 0; i < follower.children.Count; i++)
            {
                var child = follower.children[i];
                child.migrating = true;
                // Age threshold example: with notBabyAge 5, a child aged 4 is hidden and counts as
                // carried, while a child aged 5 walks to the tile.
                if (child.myAge < notBabyAge)
                {
                    child.thisChildFollower.gameObject.SetActive(false);
                    hasBabies = true;
                }
                else
                {
                    child.GoToTileAndWait(targetTile);
                }
            }

            CarryBaby(hasBabies);

            return Status.Success;
        }

        /// <summary>
        /// Toggles the third entry of the animation tools, shown while babies are carried. Nothing
        /// happens when the follower has no animation component.
        /// </summary>
        private void CarryBaby(bool carry)
        {
            //show animation
            if (follower.followerAnimation)
                follower.followerAnimation.tools[2].SetActive(carry);
        }

        public override ITarget GetTarget()
        {
            return targetTile;
        }
    }
}
