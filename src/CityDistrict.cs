/*
 * Pairs a district index with its state, serialized by protobuf-net as fields 1 and 2.
 */
using ProtoBuf;

[ProtoContract]
public struct CityDistrict {
	[ProtoMember(1)]
	public int index;

	[ProtoMember(2)]
	public CityDistrictState state;
}
