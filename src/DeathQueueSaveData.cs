/*
 * Holds the death queue state as protobuf members 1–3 on a MonoBehaviour whose static instance is
 * set in Awake and cleared in OnDestroy. InitializeData passes the stored values back to the
 * caller through ref parameters.
 */
using static DeathQueue;
using ProtoBuf;
using System.Collections.Generic;
using UnityEngine;

[ProtoContract]
public class DeathQueueSaveData : MonoBehaviour
{
	[ProtoMember(1)]
	private List<DeadFollower> deadFollowers = new List<DeadFollower>();

	[ProtoMember(2)]
	private int tailIndex;

	[ProtoMember(3)]
	private DeathCounts deathCounts = new DeathCounts();

	public static DeathQueueSaveData instance
	{
		get;
		private set;
	}

	public int TailIndex
	{
		set
		{
			this.tailIndex = value;
		}
	}

	private void Awake()
	{
		DeathQueueSaveData.instance = this;
	}

	private void OnDestroy()
	{
		DeathQueueSaveData.instance = null;
	}

	public void InitializeData(ref List<DeadFollower> deadFollowers, ref int tailIndex, ref DeathCounts deathCounts)
	{
		// The caller receives this object's list itself, so later changes to it change what gets
		// serialized.
		deadFollowers = this.deadFollowers;
		tailIndex = this.tailIndex;
		deathCounts = this.deathCounts;
	}
}
