/*
 * Runs a two-phase cycle on age updates. While a need sits at its frustrated threshold,
 * cooldownTimer climbs until frustration activates. Once active, frustration lasts activeTime
 * updates and then resets both counters. If the need recovers before activation, everything
 * resets.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class TimedFrustration : Frustration
{
	[ProtoMember (1)]
	private int cooldownTimer;

	[ProtoMember (2)]
	private int cooldown;

	[ProtoMember (3)]
	private int activeTimer;

	[ProtoMember (4)]
	private int activeTime;

	private TimedFrustration () { }

	public TimedFrustration (int activeTime, int ageCooldown, Need need) : base (need)
	{
		cooldown = ageCooldown;
		this.activeTime = activeTime;
	}
		
	public override bool FrustrationAllowed => active;

	public float GetFrustrationCooldownFraction => cooldown > 0 ? (float) cooldownTimer / (float) cooldown : 0;

	public float GetFrustrationTimerFraction => activeTime > 0 ? (float) activeTimer / (float) activeTime : 0;

	public void ResetFrustration()
	{
		SatisfyFrustration();
		cooldownTimer = 0;
		activeTimer = 0;
	}

	public void AgeUpdate(Float01 need)
	{
		// The active branch is checked first, so a recovering need cannot end an active
		// frustration early; only the elapsed activeTime can.
		if (active)
		{
			if (activeTimer >= activeTime)
				ResetFrustration();
			else
				activeTimer++;
		}
		else if (need.FrustratedThresholdReached)
		{
			if (cooldownTimer >= cooldown)
				ActivateFrustration();
			else
				cooldownTimer++;
		}
		else
			ResetFrustration();
	}
}
