/*
 * Protobuf contract pairing a foundation and a commandment with a city list; followingCities
 * starts with a list from Memory.New.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using UnityEngine.SceneManagement;

[ProtoContract(AsReferenceDefault = true)]
public class CommandmentAssociation
{
	[ProtoMember(1)]
	public CommandmentFoundation _NOT_USED_foundation;

	[NonSerialized]
	[ProtoMember(2)]
	public List<City> followingCities = Memory.New<List<City>>();

	[ProtoMember(3)]
	public Commandment _NOT_USED_commandment;
}
