/*
 * Keeps one follower's six need levels and drifts them every time unit by its home city's
 * per-minute rate, divided by 60. Levels start at random values between 0.5 and 1. After loading,
 * they are rolled again if the saved record equals the default one.
 */
using System;
using System.Linq;
using UnityEngine;
using UI;
using ProtoBuf;

[ProtoContract]
public class FollowerNeeds : GameTimeSystem, ITimeUnitUpdate
{
	[ProtoMember (1, OverwriteList = true)]
	private NeedValues[] __NOT_USED__values;

	[ProtoMember (2)]
	public Needs needs;

	private Follower follower;

	/// <summary>
	/// Looks up the Follower component on first use and caches it for later calls.
	/// </summary>
	private Follower Follower => (follower ?? (follower = GetComponent<Follower>()));

	public void Init() =>
		needs =
			new Needs (
				social: UnityEngine.Random.Range(0.5f, 1f),
				food: UnityEngine.Random.Range(0.5f, 1f),
				offspring: UnityEngine.Random.Range(0.5f, 1f),
				safety: UnityEngine.Random.Range(0.5f, 1f),
				abundance: UnityEngine.Random.Range(0.5f, 1f),
				esteem: UnityEngine.Random.Range(0.5f, 1f));
		

	public void Modify(Need need, float modifier) => needs.Modify(need, modifier);

	public void TimeUnitUpdate()
	{
		foreach (var need in Enum<Need>.Values.Where(need => need.IsValid()))
			needs.Modify(need, NeedModificationPerSecond (need));
	}

	private float NeedModificationPerSecond (Need need) =>
		need.ModificationPerMinute(Follower.homeCity) / 60;

	[ProtoAfterDeserialization]
	public void OnDeserialized()
	{
		// Needs == compares all six levels, so a record loaded with default values counts as unset
		// and gets fresh random levels.
		if (needs == default(Needs))
			Init();
	}
}

[Serializable]
[ProtoContract]
public class NeedValues { }
