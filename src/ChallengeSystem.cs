using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// At each period, gives a challenge to every city that is dying of starvation or old age, and
/// marks the open ones completed once the city no longer is. The calendar lists them by the
/// period (1-based within the cycle) in which they were given.
/// </summary>
[ProtoContract]
public class ChallengeSystem : GameTimeSystem, IPeriodUpdate
{
	[ProtoMember( 1 )]
	private List<Challenge> challenges = new List<Challenge>();
	/// <summary>
	/// The period of each entry of challenges, at the same index.
	/// </summary>
	[ProtoMember( 2 )]
	private List<int> challengePeriods = new List<int>();

	private List<Challenge> periodList = new List<Challenge>();

	/// <summary>
	/// The returned list is reused by the next call.
	/// </summary>
	public List<Challenge> GetChallengeListByPeriod( int period )
	{
		periodList.Clear();
		for( int i = 0 ; i < challenges.Count ; ++i )
		{
			if( challengePeriods[ i ] == period )
				periodList.Add( challenges[ i ] );
		}
		return periodList;
	}

	public void PeriodUpdate()
	{
		int periodsPerCycle = gameTime.agesPerCycle / gameTime.agesPerPeriod;
		int currentPeriod = ( gameTime.totalPeriods % periodsPerCycle ) + 1;

		// A challenge of a city that is gone from the map is not checked again.
		foreach( var challenge in challenges )
		{
			if( !challenge.completed && challenge.city )
				challenge.CheckCompletion();
		}

		// The last cycle's challenges of this period make way for this cycle's.
		for( int i = challenges.Count - 1 ; i >= 0 ; --i )
		{
			if( challengePeriods[ i ] == currentPeriod )
			{
				challenges.RemoveAt( i );
				challengePeriods.RemoveAt( i );
			}
		}

		foreach( var city in Map.current.cities )
		{
			if( ChallengeStarving.CityIsEligibleForChallenge( city ) && !HasOpenChallenge( city, Challenge.ChallengeType.Starvation ) )
				AddChallenge( new ChallengeStarving(), city, currentPeriod );
			if( ChallengeOldAge.CityIsEligibleForChallenge( city ) && !HasOpenChallenge( city, Challenge.ChallengeType.OldAge ) )
				AddChallenge( new ChallengeOldAge(), city, currentPeriod );
		}
	}

	private bool HasOpenChallenge( City city, Challenge.ChallengeType type )
	{
		foreach( var challenge in challenges )
		{
			if( challenge.city == city && challenge.challengeType == type && !challenge.completed )
				return true;
		}
		return false;
	}

	private void AddChallenge( Challenge challenge, City city, int period )
	{
		challenge.Initialize( city );
		challenges.Add( challenge );
		challengePeriods.Add( period );
	}
}
