/*
 * Base class for per-city challenges saved through protobuf, where tags 30 and 31 select the
 * starving and old-age subclasses on load. A challenge becomes completed once its city is no
 * longer dying of its type, and nothing shown here clears that flag again.
 */
using ProtoBuf;

[ProtoContract( AsReferenceDefault = true )]
[ProtoInclude( 30, typeof(ChallengeStarving) )]
[ProtoInclude( 31, typeof(ChallengeOldAge) )]
public class Challenge
{
	public enum ChallengeType
	{
		Undefined,
		Starvation,
		OldAge
	}

	[ProtoMember( 1 )]
	public ChallengeType challengeType
	{
		get;
		protected set;
	}
	public ChallengeType GetChallengeType
	{
		get { return challengeType; }
	}

	[ProtoMember( 2 )]
	public City city
	{
		get;
		protected set;
	}
	public City GetCity
	{
		get { return city; }
	}

	[ProtoMember( 3)]
	public bool completed
	{
		get;
		protected set;
	}
	public bool GetCompelted
	{
		get { return completed; }
	}

	public virtual void Initialize( City city )
	{
		this.city = city;
		completed = false;
		challengeType = ChallengeType.Undefined;
	}

	public virtual void CheckCompletion()
	{
		bool isDying = city.cProps.predictionAverages.GetAreDyingOfChallenge( challengeType );

		if( !isDying )
		{
			completed = true;
		}
	}

	/// <summary>
	/// The base class treats no city as eligible.
	/// </summary>
	public static bool CityIsEligibleForChallenge( City city )
	{
		return false;
	}
}
