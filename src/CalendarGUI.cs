/*
 * Drives the calendar panel. Opening it rebuilds one visual per period of the cycle and plays the
 * open sound, while closing it plays the close sound and sets the animator's closing flag. While
 * the panel is open, the visuals are rebuilt on every age update, each showing its period's
 * season, whether it is the current period, and the cities named by that period's challenges.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CalendarGUI : GameTimeSystem, IAgeUpdate
{
	public Animator panelAnim;
	public CalendarProgressionSystem calendarPS;

	[Header("References")]
	[SerializeField]
	private EscapeMenuItem escapeItem;
	public SeasonManager seasonManager;
	public ChallengeSystem cSystem;

	[Header( "Period Visuals" )]
	[SerializeField]
	private Transform periodVisualParent;
	[SerializeField]
	private GameObject periodVisualPrefab;

	[Header("Other")]
	[SerializeField]
	private Scrollbar scrollbar;

	private List<CalendarPeriodVisual> visuals;

	private bool openPanel;
	public bool IsOpen
	{
		get
		{
			return openPanel;
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

		// ClosePanel does not deactivate the panel object; disabling this component does, and
		// OpenPanel reactivates it.
		panelAnim.gameObject.SetActive( false );
	}

	public void OpenPanel()
	{
		BuildPeriodVisuals();

		SFXPlayer.Instance.PlayOneShot( GlobalSFXStore.StoreUI.calendarOpen, 1.0f );

		panelAnim.gameObject.SetActive( true );
		panelAnim.SetBool( "Closing", false );
		openPanel = true;
		scrollbar.value = 1f;
		escapeItem.SetState( true );
		TutorialFlags.Set( TutorialFlags.Flag.CalendarShown );
		TutorialFlags.Set( TutorialFlags.Flag.CalendarEverShown );
	}
	public void ClosePanel()
	{
		SFXPlayer.Instance.PlayOneShot( GlobalSFXStore.StoreUI.calendarClose, 1.0f );

		panelAnim.SetBool( "Closing", true );
		openPanel = false;
		escapeItem.SetState( false );
		// Only the current-visibility flag is cleared; CalendarEverShown stays set.
		TutorialFlags.Clear( TutorialFlags.Flag.CalendarShown );
	}

	public void TogglePanel()
	{
		if( !openPanel )
			OpenPanel();
		else
			ClosePanel();
	}

	private void BuildPeriodVisuals()
	{
		if( visuals == null )
		{
			// The visuals are created on the first open and reused afterwards.
			visuals = Memory.NewList<CalendarPeriodVisual>( CalendarProgressionSystem.periodsPerCycle );
			for( int i = 0 ; i < CalendarProgressionSystem.periodsPerCycle ; ++i )
				visuals.Add( PrefabHelper.Spawn<CalendarPeriodVisual>( periodVisualPrefab, periodVisualParent ) );
		}

		int periodsPerCycle = gameTime.agesPerCycle / gameTime.agesPerPeriod;
		// Gives the one-based period within the cycle: with 8 periods per cycle and 10 total
		// periods, this is period 3.
		int currentPeriod = ( gameTime.totalPeriods % periodsPerCycle ) + 1;

		for( int i = 0 ; i < CalendarProgressionSystem.periodsPerCycle ; ++i )
		{
			int periodIndex = i + 1;

			var visual = visuals[ i ];
			// The pooled list goes back to the pool right after Set, which only reads it.
			var cities = Smooth.Pools.ListPool<City>.Instance.Borrow();

			List<Challenge> challenges = cSystem.GetChallengeListByPeriod( periodIndex );
			foreach( var challenge in challenges )
				cities.Add( challenge.GetCity );

			visual.Set( i, seasonManager.GetSeasonInPeriodThisCycle( periodIndex ), periodIndex == currentPeriod, cities );

			Smooth.Pools.ListPool<City>.Instance.Release( cities );
		}
	}

	public void AgeUpdate()
	{
		if( openPanel )
		{
			BuildPeriodVisuals();
		}
	}

	public void ShowInformationPage()
	{
		InformationPanel.instance.Open( "Calendar", true );
	}
}
