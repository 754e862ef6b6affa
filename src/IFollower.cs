/*
 * Walkable, claimable target with an animation, serialized as Follower or SimpleFollower.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(1, typeof(Follower))]
[ProtoInclude(2, typeof(SimpleFollower))]
public interface IFollower : IWalkable, ITarget, IClaimable {
	FollowerAnimation followerAnimation { get; }
}
