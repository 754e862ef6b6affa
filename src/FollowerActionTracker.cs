/*
 * Counts how often each follower task is performed, keeps the counts in a protobuf-serialized
 * dictionary, and raises OnFollowerActionPerformed for each action. CheckMostPerformed turns a
 * task that dominates the counts into a follower-activity history event, then resets the counts
 * for the next check.
 */
using ProtoBuf;
using Sylatro;
using System;
using System.Collections.Generic;
using UnityEngine;
[ProtoContract(AsReferenceDefault = true)]
public class FollowerActionTracker : MonoBehaviour
{
	public event Action<Task> OnFollowerActionPerformed;

	public static FollowerActionTracker instance { get; private set; }

	private void Awake()
	{
		// Creates the dictionary only when none exists, keeping any counts already present.
		if (this.activity == null)
		{
			this.activity = Memory.New<ProtoWrap.Dictionary<Task, int>>();
		}
		FollowerActionTracker.instance = this;
	}

	private void OnDestroy()
	{
		FollowerActionTracker.instance = null;
	}

	private void ActionPerformedPrivate(Task p_actionType)
	{
		if (this.activity.ContainsKey(p_actionType))
		{
			this.activity[p_actionType]++;
		}
		else
		{
			this.activity.Add(p_actionType, 1);
		}
		this.OnFollowerActionPerformed?.Invoke(p_actionType);
	}

	/// <summary>
	/// Does nothing when no tracker instance exists.
	/// </summary>
	public static void ActionPerformed(Task p_actionType)
	{
		if (FollowerActionTracker.instance)
		{
			FollowerActionTracker.instance.ActionPerformedPrivate(p_actionType);
		}
	}

	/// <summary>
	/// Ties keep the first key found. For example, counts 5, 3 and 2 give a total of 10 and a share
	/// of 0.5, which is above 0.4, so the result is valid. With no counts it returns DoNothing and
	/// p_valid false.
	/// </summary>
	public Task GetHighestAction(out bool p_valid)
	{
		Task result = Task.DoNothing;
		int highestCount = 0;
		int totalCount = 0;
		foreach (KeyValuePair<Task, int> keyValuePair in this.activity)
		{
			if (keyValuePair.Value > highestCount)
			{
				result = keyValuePair.Key;
				highestCount = keyValuePair.Value;
			}
			totalCount += keyValuePair.Value;
		}
		float highestShare = (totalCount <= 0) ? 0f : ((float)highestCount / (float)totalCount);
		p_valid = (highestShare > this.values.followerActivityThreshold && totalCount > 0);
		return result;
	}

	public void CheckMostPerformed()
	{
		bool isValid;
		Task highestAction = this.GetHighestAction(out isValid);
		if (isValid && HistoryManager.IsFollowerActionSupported(highestAction))
		{
			HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventInt(HistoryEvents.EventType.FollowerActivity, (int)HistoryManager.ConvertActionFromPotentialToHistory(highestAction)));
		}
		// Counts are cleared whether or not an event was added.
		this.activity.Clear();
	}

	/// <summary>
	/// Read by GetHighestAction, so it must be assigned before a check.
	/// </summary>
	[NonSerialized]
	public ChroniclerValues values;

	[ProtoMember(1)]
	private ProtoWrap.Dictionary<Task, int> activity;
}
