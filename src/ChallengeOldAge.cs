/*
 * Defines the old-age challenge. A city can take it only while its prediction averages say it is
 * dying of old age.
 */
using ProtoBuf;

[ProtoContract( AsReferenceDefault = true )]
public class ChallengeOldAge : Challenge
{
	public override void Initialize( City city )
	{
		base.Initialize( city );
		challengeType = ChallengeType.OldAge;
	}

	public static new bool CityIsEligibleForChallenge( City city )
	{
		return city.cProps.predictionAverages.GetAreDyingOfChallenge( ChallengeType.OldAge );
	}
}
