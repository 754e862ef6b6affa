using System.Collections.Generic;
using ProtoBuf;
using Sylatro;
using UnityEngine;
using HistoryEvents;
using EventType = HistoryEvents.EventType;

/// <summary>
/// Keeps the history events of the running game, which the chronicler shows on the time spiral
/// and the chronicle file keeps after the game ends, and gives the localization keys their texts
/// are built from. Saved with protobuf-net together with its two trackers.
/// </summary>
[ProtoContract]
public class HistoryManager : MonoBehaviour
{
	public const string TAG = "HistoryManager";

	private const string KeyPrefix = "HISTORY_EVENT_";
	private const string TitleKey = "_TITLE";
	private const string TextKey = "_TEXT";

	/// <summary>
	/// Cached after the first lookup by tag and cleared in OnDestroy.
	/// </summary>
	private static HistoryManager instance;

	/// <summary>
	/// The part of the text that the next GetKeyText with a variation gives; reset when an event
	/// starts its message.
	/// </summary>
	private static int temporaryTextPartIndex;

	public ChroniclerValues values;

	[ProtoMember( 1 )]
	public List<HistoryEvent> historyEvents = new List<HistoryEvent>();
	[ProtoMember( 2, AsReference = true )]
	public FollowerActionTracker followerActionTracker;
	[ProtoMember( 3, AsReference = true )]
	public FollowerDeathTracker followerDeathTracker;

	public static HistoryManager GetInstance()
	{
		if( !instance )
		{
			instance = Tag.GetComponent<HistoryManager>( TAG );
		}
		return instance;
	}

	private void Awake()
	{
		followerActionTracker.values = values;
		followerDeathTracker.values = values;
	}

	private void OnDestroy()
	{
		// The events are discarded with the manager, so they let go of the language manager.
		foreach( HistoryEvent historyEvent in historyEvents )
		{
			historyEvent.OnDestroy();
		}
		instance = null;
	}

	/// <summary>
	/// Adds the event to the game's history; without a manager in the scene the event is dropped.
	/// </summary>
	public static void AttemptAddHistoryEvent( HistoryEvent historyEvent )
	{
		HistoryManager manager = GetInstance();
		if( manager )
		{
			manager.historyEvents.Add( historyEvent );
		}
		else
		{
			historyEvent.OnDestroy();
		}
	}

	public static string GetKeyTitle( EventType type )
	{
		return KeyPrefix + type.ToString().ToUpper() + TitleKey;
	}

	/// <summary>
	/// With a variation, each call gives the next part of that variation's text, e.g.
	/// HISTORY_EVENT_CITYBUILT_TEXT_2_1 and then HISTORY_EVENT_CITYBUILT_TEXT_2_2; without one, the
	/// event's single text key.
	/// </summary>
	public static string GetKeyText( EventType type, int variation = 0 )
	{
		string key = KeyPrefix + type.ToString().ToUpper() + TextKey;
		if( variation > 0 )
		{
			key += "_" + variation + "_" + ( ++temporaryTextPartIndex );
		}
		return key;
	}

	public static void ResetTemporaryTextPartIndex()
	{
		temporaryTextPartIndex = 0;
	}

	/// <summary>
	/// A number from 1 to count, both included.
	/// </summary>
	public static int GetRandomVariationNumber( int count )
	{
		return Random.Range( 1, count + 1 );
	}

	public static HistoryFollowerAction ConvertActionFromPotentialToHistory( Task task )
	{
		switch( task )
		{
			case Task.Farm:
				return HistoryFollowerAction.Farming;
			case Task.MineMetal:
			case Task.MineGem:
			case Task.MineGold:
			case Task.MineObsidian:
				return HistoryFollowerAction.Mining;
			case Task.Reproduce:
				return HistoryFollowerAction.Reproducing;
			case Task.HuntFriendly:
			case Task.HuntDangerous:
				return HistoryFollowerAction.Hunting;
			case Task.Distribute:
				return HistoryFollowerAction.Distributing;
			default:
				return HistoryFollowerAction.NoAction;
		}
	}

	public static bool IsFollowerActionSupported( Task task )
	{
		return ConvertActionFromPotentialToHistory( task ) != HistoryFollowerAction.NoAction;
	}

	/// <summary>
	/// Every real cause has a text; Unassigned and Count do not.
	/// </summary>
	public static bool IsFollowerDeathSupported( CauseOfDeath cause )
	{
		return cause != CauseOfDeath.Unassigned && cause != CauseOfDeath.Count;
	}
}
