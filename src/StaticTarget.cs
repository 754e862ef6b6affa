/*
 * A protobuf-serialised target holding a claim flag and a centre tile, stored by reference.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class StaticTarget : ITarget, IClaimable
{
    [ProtoMember(1)]
    public bool isClaimed { get; set; }
    [ProtoMember(2)]
    public Tile centerTile { get; set; }

    public StaticTarget() {}
}
