/*
 * Target that moves between tiles on an island, so it redeclares centerTile with a setter to make
 * its position writable.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(1, typeof(Animal))]
[ProtoInclude(9, typeof(IFollower))]
public interface IWalkable : ITarget, IClaimable {
	new Tile centerTile { get; set; }
	Island island { get; }
	GameObject gameObject { get; }
	AnimationBase animation { get; }
}
