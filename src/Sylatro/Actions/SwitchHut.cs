/*
 * Moves a follower into or out of its home hut. Entering hides the follower's model, makes sure
 * the hut and its filler-hut group are active, starts rest particles and feeds a hungry follower
 * from storage. Exiting only stops the particles. Both modes place the follower on the hut's
 * centre tile. Begin fails and logs an error if the follower or its hut is missing.
 */
using UnityEngine;
using static Sylatro.Actions.SwitchHut;

namespace Sylatro.Actions
{
    [ProtoBuf.ProtoContract]
    public class SwitchHut : FollowerAction
    {
        [ProtoBuf.ProtoMember(1)]
        public Mode mode;

        public SwitchHut() { }

        public override FollowerActionType Type => FollowerActionType.SwitchHut;

        public override void OnClear() { }

        public SwitchHut Set(bool skipIfFailure = false, Mode mode = Mode.Enter)
        {
            this.skipIfFailure = skipIfFailure;
            this.mode = mode;
            return this;
        }

        protected override Status Begin()
        {
            if(follower == null || follower.homeHut == null)
            {
                Debug.LogErrorFormat("Follower or Homehut is null in SwitchHut Action. Follower {0}", follower);
                return Status.Failure;
            }

            switch (mode)
            {
                case Mode.Enter:
                    FollowerModels models = follower.models;
                    // Switching to FollowerModel.None hides the follower while it is inside the
                    // hut.
                    if (models) models.Switch(FollowerModel.None, false);

                    Hut hut = follower.homeHut;
                    // A hidden hut is shown together with its filler-hut group for the home tile,
                    // so the hut and its surroundings appear together.
                    if (!hut.gameObject.activeSelf)
                    {
                        hut.gameObject.SetActive(true);
                        follower.homeCity.fillerHuts.ActivateFillerHutGroupByParentTile(follower.homeTile, true);
                    }

                    hut.EnableRestParticles();
                    // Food at 25 or below triggers a refill (25 eats, 26 does not).
                    if (follower.food <= 25) follower.TakeFoodFromStorage();
                    break;
                case Mode.Exit:
                    follower.homeHut.DisableRestParticles();
                    break;
            }

            // Runs for both modes, so the follower always ends the action standing on the hut's
            // centre tile.
            follower.centerTile = follower.homeHut.centerTile;
            follower.transform.position = follower.centerTile.point;

            return Status.Success;
        }

        public override ITarget GetTarget() => null;

        public enum Mode
        {
            Enter,
            Exit
        }
    }
}
