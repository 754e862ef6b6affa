/*
 * Claimable object located by a center tile and serialized by reference; each ProtoInclude tag,
 * such as 4 for City, selects its concrete type.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(13, typeof(BerryBush))]
[ProtoInclude(4, typeof(City))]
[ProtoInclude(5, typeof(Farm))]
[ProtoInclude(12, typeof(FishSchool))]
[ProtoInclude(8, typeof(Hut))]
[ProtoInclude(6, typeof(Mine))]
[ProtoInclude(7, typeof(Ore))]
[ProtoInclude(1, typeof(Tile))]
[ProtoInclude(9, typeof(IWalkable))]
[ProtoInclude(14, typeof(StaticTarget))]
public interface ITarget : IClaimable {
	Tile centerTile { get; }
}
