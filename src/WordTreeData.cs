/*
 * A protobuf contract that holds follower and city collections under fixed member numbers. The
 * numbers define the serialized layout, and AsReference stores shared objects as references to one
 * instance instead of separate copies.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract]
public class WordTreeData
{
	[ProtoMember(15, AsReference = true)]
	public List<Follower> _NOT_USED_middleAgedFollowerCache;
	[ProtoMember(16, AsReference = true)]
	public HashSet<City> _NOT_USED_obsidianMiningCitiesCache;
	[ProtoMember(30, AsReference = true)]
	public HashSet<Follower> _NOT_USED_happyFollowersCache;
	[ProtoMember(31, AsReference = true)]
	public HashSet<Follower> _NOT_USED_unhappyFollowersCache;
	[ProtoMember(32, AsReference = true)]
	public HashSet<Follower> _NOT_USED_hungryFollowersCache;
	[ProtoMember(35, AsReference = true)]
	public HashSet<Follower> _NOT_USED_overfedFollowersCache;
}
