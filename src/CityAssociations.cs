/*
 * Reads a protobuf contract for per-city data whose members all carry _NOT_USED_ names. After
 * deserialization it destroys the game object of each follower read into
 * _NOT_USED_priestsOnMission, then clears the list and sets it to null so no reference to those
 * followers remains.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class CityAssociations : MonoBehaviour
{
	[ProtoMember(1)]
	private ProtoWrap.Dictionary<Commandment, float> _NOT_USED_commandmentBoredom;

	[NonSerialized]
	[ProtoMember(2)]
	public List<ShellAssociation> _NOT_USED_shellAssociations;

	[NonSerialized]
	[ProtoMember(3)]
	public List<Commandment> _NOT_USED_defiedCommandments;

	[ProtoMember(4)]
	public CityProperties _NOT_USED_cProps;

	[ProtoMember(7)]
	private List<SimpleFollower> _NOT_USED_priestsOnMission;

	[ProtoAfterDeserialization]
	private void OnDeserialized()
	{
		// A null list means the data held no followers, so there is nothing to destroy.
		if (_NOT_USED_priestsOnMission == null)
		{
			return;
		}
		foreach (SimpleFollower item in _NOT_USED_priestsOnMission)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		_NOT_USED_priestsOnMission.Clear();
		_NOT_USED_priestsOnMission = null;
	}
}
