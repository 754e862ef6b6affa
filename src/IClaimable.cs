/*
 * Claimable object, serialized by reference as an ITarget or a MultiClaimable.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(1, typeof(ITarget))]
[ProtoInclude(2, typeof(MultiClaimable))]
public interface IClaimable {
	bool isClaimed { get; set; }
}
