/*
 * Keeps the game calendar. Each age update advances a counter within the current period, moves to
 * the next period after agesPerPeriod ages, and starts a new cycle after the eighth period,
 * updating the cycle meter and the number texts as it goes. Period, cycle and the age counters are
 * saved through protobuf, so OnDeserialized must run after loading to refresh the texts.
 */
using System.Linq;
using ProtoBuf;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

[ProtoContract( AsReferenceDefault = true )]
public class CalendarProgressionSystem: GameTimeSystem, IAgeUpdate
{
	/// <summary>
	/// Raised with the new cycle number after the cycle and period counters have been reset.
	/// </summary>
	public static System.Action<int> OnCycleBegin;

	// GUI stuff
	[SerializeField]
	private Image calendarYearMeter;
	[SerializeField]
	private Image calendarYearMeterDiscoPanel;
	[SerializeField]
	private Text[] periodTexts;
	[SerializeField]
	private Text[] cycleTexts;

	[SerializeField]
	private CalendarGUI calendarGUI;
	[SerializeField]
	private AdvisorManager advisorManager;
	[SerializeField]
	private HistoryManager historyManager;

	public string periodKey = "INSERT_KEY_HERE";
	public string cycleKey = "INSERT_KEY_HERE";

	// Timekeeping variables
	[ProtoMember( 3 )]
	private int _currentPeriod = 1;
	[ProtoMember( 4 )]
	private int _currentCycle = 1;
	[ProtoMember( 5 )]
	private float cyclePercentDone;

	/// <summary>
	/// Counts the ages elapsed in the current period, from 0 to agesPerPeriod - 1.
	/// </summary>
	[ProtoMember( 6 )]
	private int periodAgeIndex;
	/// <summary>
	/// Counts the ages since the cycle began; reset to 0 when a new cycle starts.
	/// </summary>
	[ProtoMember( 7 )]
	private int cycleAgeIndex;
		
	public static int agesPerPeriod
	{
		get
		{
			return Values.calendar.agesPerPeriod;
		}
	}

	public static int agesPerCycle
	{
		get
		{
			// For example, 8 periods of 50 ages give 400.
			return periodsPerCycle * agesPerPeriod;
		}
	}

	public static readonly int periodsPerCycle = 8;

	/// <summary>
	/// This is static and not a protobuf member, so loading does not restore it; Initialize zeroes
	/// it.
	/// </summary>
	public static int TotalAges
	{
		get;
		private set;
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static CalendarProgressionSystem instance
	{
		get;
		private set;
	}

	public int CurrentPeriod
	{
		get { return _currentPeriod; }
		private set { _currentPeriod = value; }
	}

	public int CurrentCycle
	{
		get { return _currentCycle; }
		private set { _currentCycle = value; }
	}

	public int AgeUpdatesThisCycle
	{
		get;
		private set;
	}

	public int CycleAgeIndex
	{
		get { return cycleAgeIndex; }
	}

	public float CurrentCyclePercentTime
	{
		get { return cyclePercentDone; }
	}

	private void Awake()
	{
		instance = this;

		// Add callbacks
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
	}

	private void OnDestroy()
	{
		// Remove callbacks
		if( LanguageManager.HasInstance )
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;

		// Access
		instance = null;
	}

	public void Initialize()
	{
		// Age update counters
		periodAgeIndex = 0;
		cycleAgeIndex = 0;

		// Time & GUI
		CurrentPeriod = 1;
		CurrentCycle = 1;
		TotalAges = 0;

		SetPeriodTextIndex( 1 );
		SetCycleTextIndex( 1 );
	}

	public void OnDeserialized()
	{
		SetPeriodTextIndex( _currentPeriod );
		SetCycleTextIndex( _currentCycle );
	}

	public void AgeUpdate()
	{
		UpdateCycleTime();
		TotalAges++;
	}

	/// <summary>
	/// Updates the time in the game
	/// </summary>
	private void UpdateCycleTime()
	{
		// The index wraps to 0 on the first age of a new period, which triggers the rollover
		// below.
		periodAgeIndex = ( periodAgeIndex + 1 ) % agesPerPeriod;
		cycleAgeIndex++;

		if( periodAgeIndex == 0 )
		{
			if( CurrentPeriod < periodsPerCycle )
			{
				StartNextPeriod();
			}
			else
			{
				StartNewCycle();
			}
		}

		// For example, period 3 with an age index of 20 and 50 ages per period gives 20 + 2 × 50 =
		// 120. Divided by 400, that is 0.3 of the cycle.
		AgeUpdatesThisCycle = ( periodAgeIndex + ( CurrentPeriod - 1 ) * agesPerPeriod );

		cyclePercentDone = Mathf.Clamp( AgeUpdatesThisCycle / ( float )agesPerCycle, 0.0f, 1.0f );
		calendarYearMeterDiscoPanel.fillAmount = calendarYearMeter.fillAmount = cyclePercentDone;
	}

	/// <summary>
	/// Starts the next period of a cycle
	/// </summary>
	private void StartNextPeriod()
	{
		HistoryChecksByPeriod();

		_currentPeriod++;

		// GUI
		SetPeriodTextIndex( _currentPeriod );			
	}

	private void HistoryChecksByPeriod()
	{
		// Runs before the period increments, so CurrentPeriod is the period that is ending. From
		// StartNewCycle the period is 0 and the cycle has already advanced, so 0 modulo each
		// interval is 0 and both checks run. The intervals must be nonzero.
		if( CurrentCycle <= 1 && CurrentPeriod == 0 ) return;

		if( CurrentPeriod % historyManager.values.followerActivityCheckPeriodInterval == 0 )
			historyManager.followerActionTracker.CheckMostPerformed();
		if( CurrentPeriod % historyManager.values.followerDeathCheckPeriodInterval == 0 )
			historyManager.followerDeathTracker.CheckMostPerformedAndClearRecent();
	}

	private void SetPeriodTextIndex( int periodIndex )
	{
		string periodStr = periodIndex.ToString();

		foreach( var text in periodTexts )
			text.text = periodStr;
	}

	/// <summary>
	/// Starts a new cycle
	/// </summary>
	private void StartNewCycle()
	{
		if( CurrentCycle >= 1 )
		{
		    var globalFaithValue = GlobalFaith.instance.GetGlobalFaith();

		    var faithless = Map.current.cities.Where(c => c.cProps.faith.GetFaithLevel == FaithLevel.Faithless).Count();
		    var indifferent = Map.current.cities.Where(c => c.cProps.faith.GetFaithLevel == FaithLevel.Indifferent).Count();
		    var faithful = Map.current.cities.Where(c => c.cProps.faith.GetFaithLevel == FaithLevel.Faithful).Count();

		    HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventFaith(HistoryEvents.EventType.NewCycleFaith, faithless, indifferent, faithful));
		}

		_currentCycle++;
		cycleAgeIndex = 0;

		// GUI
		SetCycleTextIndex( _currentCycle );

		// Season / cycle phase changes
		_currentPeriod = 0;
		StartNextPeriod();

		OnCycleBegin.SafeInvoke( _currentCycle );
	}

	private void SetCycleTextIndex( int cycleIndex )
	{
		string cycleStr = cycleIndex.ToString();

		foreach( var text in cycleTexts )
			text.text = cycleStr;
	}

	/// <summary>
	/// Periods are 1-based: with 50 ages per period, period 2 spans ages 50 to 99 of the cycle.
	/// </summary>
	public static int GetAgeAtPeriodStart( int period )
	{
		return agesPerPeriod * ( period - 1 );
	}

	public static int GetAgeAtPeriodEnd( int period )
	{
		return ( agesPerPeriod * period ) - 1;
	}

	public static bool PeriodNumberIsValid( int number )
	{
		// Uses the literal 8, which matches periodsPerCycle but does not read it.
		return number >= 1 && number <= 8;
	}

	
	private void OnChangeLanguage( LanguageManager p_manager )
	{
		SetCycleTextIndex( _currentCycle );
		SetPeriodTextIndex( _currentPeriod );
	}
}
