/*
 * Defines the starvation challenge. A city can take it only while its prediction averages say it
 * is dying of starvation.
 */
using ProtoBuf;

[ProtoContract( AsReferenceDefault = true )]
public class ChallengeStarving : Challenge
{
	public override void Initialize( City city )
	{
		base.Initialize( city );
		challengeType = ChallengeType.Starvation;
	}

	public static new bool CityIsEligibleForChallenge( City city )
	{
		return city.cProps.predictionAverages.GetAreDyingOfChallenge( ChallengeType.Starvation );
	}
}
