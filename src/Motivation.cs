/*
 * Tracks a motivation counter against a goal. Callers raise it one step at a time, and
 * TimeUnitUpdate drains it on a fixed cadence without going below zero. Init must run before
 * TimeUnitUpdate, because a zero timeUnitsPerTick makes the modulo throw.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class Motivation
{
	[ProtoMember (1)]
	public int CurrentMotivation { get; private set; }
	[ProtoMember (2)]
	public int MotivationGoal { get; private set; }
	[ProtoMember (3)]
	int currentTick;
	[ProtoMember (4)]
	int reductionPerTick;
	[ProtoMember (5)]
	int timeUnitsPerTick;

	public bool IsMotivated
	{ get { return CurrentMotivation >= MotivationGoal; } }

	public void Init (int reductionPerTick, int timeUnitsPerTick)
	{
		this.reductionPerTick = reductionPerTick;
		this.timeUnitsPerTick = timeUnitsPerTick;
	}

	public void SetCurrent (int current)
	{
		CurrentMotivation = current;
	}

	public void SetGoal (int motivationGoal)
	{
		MotivationGoal = motivationGoal;
		// Every new goal starts progress over from zero.
		ResetCurrent ();
	}

	public void IncreaseMotivation ()
	{
		CurrentMotivation++;
	}

	public void TimeUnitUpdate ()
	{
		// With timeUnitsPerTick 3 and reductionPerTick 2, the third and sixth calls take 5 to 3
		// and then to 1.
		if (++currentTick % timeUnitsPerTick == 0)
		{
			CurrentMotivation = Mathf.Max (CurrentMotivation - reductionPerTick, 0);
		}
	}

	public void ResetCurrent ()
	{
		CurrentMotivation = 0;
	}
}
