/*
 * Turns a need that stays at its frustrated threshold into active frustration. The timer climbs
 * once per age update, and when it has reached cooldown the next update activates. Any update
 * where the need has recovered clears both the frustration and the timer.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class IntervalFrustration : Frustration
{
	[ProtoMember (1)]
	private int currentTimer;

	[ProtoMember (2)]
	private int cooldown;

	private IntervalFrustration () { }

	public IntervalFrustration (int ageCooldown, Need need) : base (need)
	{
		cooldown = ageCooldown;
	}

	public override bool FrustrationAllowed => active;

	/// <summary>
	/// Progress toward activation, from 0 to 1; a cooldown of zero reports 0 instead of dividing by
	/// zero.
	/// </summary>
	public float GetFrustrationFraction => cooldown > 0 ? (float) currentTimer / (float) cooldown : 0;

	public void ResetFrustration()
	{
		SatisfyFrustration();
		currentTimer = 0;
	}

	public void AgeUpdate(Float01 need)
	{
		if (need.FrustratedThresholdReached)
		{
			if (currentTimer >= cooldown)
				ActivateFrustration();
			else
				currentTimer++;
		}
		else
			ResetFrustration();
	}
}
