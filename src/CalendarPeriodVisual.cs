/*
 * Fills one period's cell in the calendar: its localized title, a starvation warning when any city
 * is listed, its period symbol and season art, a highlight for the current period, and one icon
 * per listed city. Icons persist between calls, so each Set reuses, adds or destroys icons to
 * match the list. A language change re-reads the stored text keys.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CalendarPeriodVisual: MonoBehaviour
{
	[SerializeField]
	private Text titleText;
	[Header("Warnings")]
	[SerializeField]
	private Text warningText;
	[SerializeField]
	private Transform cityListParent;
	[SerializeField]
	private GameObject cityIconPrefab;

	[Header( "Highlight" )]
	[SerializeField]
	private Image backgroundImage;
	[SerializeField]
	private Color standardBackgroundColor;
	[SerializeField]
	private Color activeBackgroundColor;

	[Header("Other")]
	[SerializeField]
	private GameObject[] periodSymbols;
	[SerializeField]
	private GameObject rainParent;
	[SerializeField]
	private GameObject dryParent;
	[SerializeField]
	private GameObject normalParent;

	private string titleTextKey;
	private string warningsTextKey;

	private List<CityIcon> cityIcons = Memory.New<List<CityIcon>>();
	
	private void Awake()
	{
		// Add language callback
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
	}

	private void OnDestroy()
	{
		// Remove callback
		if( LanguageManager.HasInstance )
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
	}

	private void DisablePeriodSymbols()
	{
		foreach( var symbol in periodSymbols )
			symbol.SetActive( false );
	}

	private void ActivatePeriodSymbol( int index )
	{
		periodSymbols[ index ].SetActive( true );
	}

	private void SetSeason( SeasonType season )
	{
		rainParent.SetActive( season == SeasonType.Rain );
		dryParent.SetActive( season == SeasonType.Dry );
		normalParent.SetActive( season == SeasonType.Temperate );
	}

	public void Set( int periodIndex, SeasonType season, bool isCurrentPeriod, List<City> starvingCities )
	{
		// periodIndex is zero-based. Index 0 gives the title key suffix 1 and activates symbol 0.
		int periodNumber = periodIndex + 1;

		titleTextKey = "CALENDAR_TEXT_PERIOD_" + periodNumber;
		warningsTextKey = "CHALLENGE_STARVATION";

		// Text
		titleText.text = LocalizationUtility.GetTextValue( titleTextKey );
		warningText.text = starvingCities.Count > 0 ? LocalizationUtility.GetTextValue( warningsTextKey ) : string.Empty;

		// Symbol
		DisablePeriodSymbols();
		ActivatePeriodSymbol( periodIndex );

		// Season
		SetSeason( season );

		// Background color
		backgroundImage.color = isCurrentPeriod ? activeBackgroundColor : standardBackgroundColor;

		for( int i = 0; i < starvingCities.Count; ++i )
		{
			CityIcon icon;

			// Icons beyond the existing pool are spawned with their tooltip disabled.
			if( i >= cityIcons.Count )
			{
				icon = PrefabHelper.Spawn<CityIcon>( cityIconPrefab, cityListParent );
				icon.GetComponent<Tooltip>().enabled = false;
				cityIcons.Add( icon );
			}
			else
			{
				icon = cityIcons[ i ];
			}

			icon.Initialize( starvingCities[ i ] );
		}

		// Destroys surplus icons from the end until the counts match; an empty list removes them
		// all.
		while( cityIcons.Count > starvingCities.Count )
		{
			Destroy( cityIcons[ cityIcons.Count - 1 ].gameObject );
			cityIcons.RemoveLast();
		}
	}

	private void OnChangeLanguage( LanguageManager p_manager )
	{				
		// Re-reads the keys stored by the most recent Set call.
		titleText.text = LocalizationUtility.GetTextValue( titleTextKey);
		warningText.text = LocalizationUtility.GetTextValue( warningsTextKey );
	}
}
