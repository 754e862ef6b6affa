/*
 * Has a follower taunt an animal until its time units run out, then resolve the scare once and
 * wait finishTime more updates. The taunt animation is picked at random in Set. If the animal is
 * alive when the scare resolves, a preset failure may start a fight and lower the city's Safety. A
 * preset success scares the habitat away if it is in range of the home city and not already scared
 * by followers. Harmless animals report a separate action type.
 */
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class ScareAnimal : FollowerAction
    {
        private static readonly int[] specials = new int[] { 0, 1, 3 };

        [ProtoMember(1)] public Animal target = default;
        [ProtoMember(2)] public int specialIndex = default;
        /// <summary>
        /// The number of extra updates after the scare before the action succeeds, counted down in
        /// Update.
        /// </summary>
        [ProtoMember(3)] public int finishTime = default;
        /// <summary>
        /// Keeps the scare outcome from running more than once; it is serialized, so this also
        /// holds across save and load.
        /// </summary>
        [ProtoMember(4)] public bool hasScared = default;
        [ProtoMember(5)] public bool success = default;

        public override FollowerActionType Type => target.animalType.IsHarmless() ? FollowerActionType.ScareHarmlessAnimal : FollowerActionType.ScareAnimal;

        public ScareAnimal Set(bool skipIfFailure = false, int tauntTime = 0, Animal target = null, int finishTime = 0, bool success = true)
        {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.finishTime = finishTime;
            this.success = success;
            // Random.Range with ints excludes 3, so index 0, 1 or 2 picks one of the three
            // specials.
            this.specialIndex = specials[Random.Range(0, 3)];
            hasScared = false;
            return this;
        }

        public override void OnClear()
        {
            target = null;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize() { if (!target) target = null; }

        protected override Status Begin()
        {
            return target != null ? Status.Running : Status.Failure;
        }

        public override Status Update()
        {
            if (target == null)
                return Status.Failure;

            var animation = follower.followerAnimation;
            //look at target
            if (animation)
            {
                animation.LookToPoint(target.centerTile.point);
                Taunt(animation);
            }

            if (UpdateTimeUnits())
                return Status.Running;
            else
            {
                if (hasScared == false)
                {
                    if (target.alive)
                    {
                        //sometimes scaring off an animal can end up in multiple deaths
                        if (success == false)
                        {
                            float attackChance = target.aValues.scaredOffAttackChance;
                            // Attack example: a scaredOffAttackChance of 0.4 with a tech reduction
                            // of 0.1 attacks when Random.value is below 0.3. A chance of 0 never
                            // attacks.
                            bool shouldAttack = attackChance > 0 && Random.value < attackChance - TechTree.Bonuses.AnimalHandling(attackChance);

                            if (shouldAttack == true)
                            {
                                follower.homeCity.ModifyNeed(Need.Safety, -1f);
                                if (animation)
                                    animation.Looping();
                                target.PlayFightSequenceVsFollower(follower, true, true);
                            }
                        }

                        //insure the animal is NOT a guardian
                        if (success == true && AnimalHabitatInRange(target, follower) && !target.habitat.IsScaredByFollowers)
                        {
                            if (animation)
                                animation.Success();
                            target.habitat.ScareAway();
                        }
                    }

                    hasScared = true;
                }

                // Post-decrement: with finishTime 2 the action runs for the values 2 and 1, then
                // succeeds when it reads 0, giving two extra updates.
                if (finishTime-- > 0)
                    return Status.Running;
                else
                {
                    if (animation)
                        animation.Stop();
                    return Status.Success;
                }
            }
        }

        private void Taunt(FollowerAnimation animation)
        {
            switch (specialIndex)
            {
                case 0:
                    animation.Special1();
                    break;
                case 1:
                    animation.Special2();
                    break;
                case 3:
                    animation.Special4();
                    break;
                default:
                    UnityEngine.Debug.LogWarningFormat("ScareAnimal: Bad special index {0}", specialIndex);
                    break;
            }
        }

        public override object GetTargetObject() { return target; }

        /// <summary>
        /// The habitat is in range when the real tile distance between its centre and the city
        /// centre is below the habitat radius plus the city influence range. With a radius of 4 and
        /// a range of 10, a distance of 13.9 is in range and 14 is not.
        /// </summary>
        public static bool AnimalHabitatInRange(Animal animal, Follower follower)
        {
            float tileDist = TileHelpers.RealDistance(animal.habitat.centerTile, follower.homeCity.centerTile);
            float distFromCity = animal.aValues.habitatRadius + Values.map.cityInfluenceRange;
            return tileDist < distFromCity;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
