/*
 * Each time unit, active when the city's esteem level is at its frustrated threshold and sated
 * otherwise, whatever need this instance was built with.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class ValueFrustration : Frustration
{
	public ValueFrustration (): base () { }

	public ValueFrustration (Need need) : base (need) { }

	public override bool FrustrationAllowed => active;

	public void TimeUnitUpdate (City city)
	{
		var needs = city.Needs;
		if (needs.esteem.FrustratedThresholdReached)
			ActivateFrustration();
		else
			SatisfyFrustration();
	}
}
