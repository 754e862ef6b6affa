/*
 * Tallies follower deaths per cause twice, in a recent map that is emptied after each check and in
 * a lifetime map, and turns a dominant recent cause into a history event. The static RegisterDeath
 * forwards to the instance set in Awake, so deaths reported while no tracker exists are dropped.
 * CheckMostPerformedAndClearRecent asks GetHighestCauseOfDeathRecent for the leading cause. It
 * posts a FollowerDeath event when the thresholds in values are met and HistoryManager supports
 * that cause, then clears the recent map.
 */
using ProtoBuf;
using ProtoWrap;
using UnityEngine;
[ProtoContract( AsReferenceDefault = true )]
public class FollowerDeathTracker : MonoBehaviour
{
	#region Properties
	public static FollowerDeathTracker instance { get; private set; }
	public int totalDeathCount { get; private set; }
	public static int TotalDeathCount { get { return instance.totalDeathCount; } }
	[ProtoMember( 1 )]
	private Dictionary<CauseOfDeath, int> recentDeaths;
	[ProtoMember( 2 )]
	private Dictionary<CauseOfDeath, int> totalDeaths;
	#endregion
	[System.NonSerialized] public ChroniclerValues values;
	private void Awake()
	{
		// A map is created only when none is present, so a tally that is already filled is kept.
		if( recentDeaths == null )
		{
			recentDeaths = Memory.New<Dictionary<CauseOfDeath, int>>();
		}
		if( totalDeaths == null )
		{
			totalDeaths = Memory.New<Dictionary<CauseOfDeath, int>>();
		}
		instance = this;
	}
	private void OnDestroy()
	{ instance = null; }
	private void RegisterDeathPrivate( CauseOfDeath p_cause )
	{
		++totalDeathCount;
		if( recentDeaths.ContainsKey( p_cause ) )
		{
			++recentDeaths[ p_cause ];
		}
		else
		{
			recentDeaths.Add( p_cause, 1 );
		}
		if( totalDeaths.ContainsKey( p_cause ) )
		{
			++totalDeaths[ p_cause ];
		}
		else
		{
			totalDeaths.Add( p_cause, 1 );
		}
	}
	public static void RegisterDeath( CauseOfDeath p_cause )
	{
		// instance is a Unity object, so this test is false both when it is null and after the
		// tracker has been destroyed.
		if( instance )
		{
			instance.RegisterDeathPrivate( p_cause );
		}
	}
	/// <summary>
	/// The local totalDeaths sums only the recent map. Example: recent counts of 6 and 4 give a max
	/// of 6, a sum of 10 and a share of 0.6, so valid needs 0.6 above
	/// followerDeathPercentageThreshold and 10 at least followerDeathCountMinimum. On a tie the
	/// cause met first wins, and an empty map returns Unassigned with a share of 0.
	/// </summary>
	public CauseOfDeath GetHighestCauseOfDeathRecent( out bool p_valid )
	{
		CauseOfDeath c = CauseOfDeath.Unassigned;
		int maxDeaths = 0;
		int totalDeaths = 0;
		foreach( var pair in recentDeaths )
		{
			if( pair.Value > maxDeaths )
			{
				c = pair.Key;
				maxDeaths = pair.Value;
			}
			totalDeaths += pair.Value;
		}
		float percentage = totalDeaths > 0 ? (float) maxDeaths / totalDeaths : 0;
		p_valid = percentage > values.followerDeathPercentageThreshold && totalDeaths >= values.followerDeathCountMinimum;
		return c;
	}
	public CauseOfDeath GetHighestCauseOfDeathAll()
	{
		CauseOfDeath c = CauseOfDeath.Unassigned;
		int maxDeaths = 0;
		foreach( var pair in totalDeaths )
		{
			if( pair.Value > maxDeaths )
			{
				c = pair.Key;
				maxDeaths = pair.Value;
			}
		}
		return c;
	}
	public void CheckMostPerformedAndClearRecent()
	{
		bool valid;
		CauseOfDeath most = GetHighestCauseOfDeathRecent( out valid );
		if( valid && HistoryManager.IsFollowerDeathSupported( most ) )
		{
			HistoryManager.AttemptAddHistoryEvent( new HistoryEvents.HistoryEventInt( HistoryEvents.EventType.FollowerDeath, ( int ) most ) );
		}
		// The recent tally is cleared whether or not an event was posted, so each check only
		// weighs deaths since the previous one.
		recentDeaths.Clear();
	}
}
