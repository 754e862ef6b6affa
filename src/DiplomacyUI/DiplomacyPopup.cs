using UnityEngine;
using UnityEngine.UI;

namespace DiplomacyUI
{
	/// <summary>
	/// Pop up that appears when hovering over
	/// a diplomacy line.
	/// </summary>
	public class DiplomacyPopup : MonoBehaviour
	{
		[Header("Upper")]
		[SerializeField] Image _fromCitySymbol = null;
		[SerializeField] Image _toCitySymbol = null;
		[SerializeField] Image _relationArrow = null;
		[SerializeField] Text _fromCityName = null;
		[SerializeField] Text _toCityName = null;
		[SerializeField] Text _relationText = null;
		[SerializeField] Color _loveColor;
		[SerializeField] Color _likeColor;
		[SerializeField] Color _indifferentColor;
		[SerializeField] Color _dislikeColor;
		[SerializeField] Color _hateColor;
		[SerializeField] Color _alliedColor;
		[SerializeField] Color _warColor;

		[Header("Middle")]
		[SerializeField] Image _warInclinationMeter = null;
		[SerializeField] Image _allianceInclinationMeter = null;
		[SerializeField] Text _inclinationHelpText = null;
		[SerializeField] GameObject _inclinationHelpParent = null;

		[Header("Lower")]
		[SerializeField] HistoryEntry[] _historyEntries = null;

		[Header("Info Page")]
		[SerializeField] Button _infoButton = null;
		[SerializeField] string _infoPageName = null;


		City _fromCity;
		City _toCity;

		//----------------------------------------------------------------------

		public City FromCity { get { return _fromCity; } }
		public City ToCity { get { return _toCity; } }

		//----------------------------------------------------------------------

		void OnEnable()
		{
			// Re-adding the listener on each enable is balanced by RemoveAllListeners in
			// OnDisable, so the button never fires OpenPage twice.
			_infoButton.onClick.AddListener(() => InformationPanel.instance.OpenPage(_infoPageName));
		}
		void OnDisable()
		{
			// This removes every listener on the button, including any wired in the inspector, not
			// only the one added in OnEnable.
			_infoButton.onClick.RemoveAllListeners();
		}

		//----------------------------------------------------------------------

		/// <summary>
		/// Show the window and updates data to reflect the new
		/// cities.
		/// </summary>
		public void Open(City fromCity, City toCity)
		{
			_fromCity = fromCity;
			_toCity = toCity;
			Show();
		}

		/// <summary>
		/// Opens or closes window.
		/// </summary>
		void Show(bool open = true)
		{
			// The object is activated before UpdateUI, and UpdateUI can call Hide and deactivate
			// it again at once when a city is null or razed.
			gameObject.SetActive(open);
			if (open)
			{
				UpdateUI();
				// The tutorial flag follows the popup's visibility: it is set on every open and
				// cleared on every hide.
				TutorialFlags.Set(TutorialFlags.Flag.DiplomacyPopupShown);
			}
			else
			{
				TutorialFlags.Clear(TutorialFlags.Flag.DiplomacyPopupShown);
			}
		}

		/// <summary>
		/// Hide the window.
		/// </summary>
		public void Hide()
		{
			Show(false);
		}

		/// <summary>
		/// Swaps the cities around, then updates UI.
		/// </summary>
		public void FlipCities()
		{
			City temp = _fromCity;
			_fromCity = _toCity;
			_toCity = temp;
			// The opinion is directional, so after the swap all values are read from the other
			// city's point of view.
			UpdateUI();
		}

		//----------------------------------------------------------------------

		void Update()
		{
			// The popup refreshes every frame while it is active, so meters and history follow
			// live changes without any events.
			UpdateUI();
		}

		/// <summary>
		/// Update all the UI values.
		/// </summary>
		void UpdateUI()
		{
			// A razed or missing city closes the popup instead of showing stale data; this is also
			// how it closes when a city is razed while it is open.
			if(_fromCity == null || _fromCity.isRazed || _toCity == null || _toCity.isRazed)
			{
				Hide();
				return;
			}

			// Set both city names
			_fromCityName.text = _fromCity.CityName.ToUpper();
			_toCityName.text = _toCity.CityName.ToUpper();

			// set city symbols
			_fromCitySymbol.sprite = _fromCity.citySymbolSprite;
			_toCitySymbol.sprite = _toCity.citySymbolSprite;

			// Relation text
			CityOpinion opinion = _fromCity.cityRelations.GetOpinionByCity(_toCity);
			CityFeelings feeling = opinion.GetCurrentFeeling();
			// Alliance and war override the plain feeling text and colour, and alliance is checked
			// first.
			if (opinion.areAllied)
			{
				_relationText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_FEELING_ALLIANCE");
				_relationText.color = _relationArrow.color = _alliedColor;
			}
			else if(opinion.atWar)
			{
				_relationText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_FEELING_WAR");
				_relationText.color = _relationArrow.color = _warColor;
			}
			else
			{
				// The key is built from the enum name, for example Hate gives
				// DIPLOMACY_POPUP_FEELING_HATE, so renaming a CityFeelings value needs a matching
				// localization key.
				_relationText.text = LocalizationUtility.GetTextValue($"DIPLOMACY_POPUP_FEELING_{feeling.ToString().ToUpper()}");
				_relationText.color = _relationArrow.color = GetColorByFeeling(feeling);
			}

			// Inclination meters
			float warInclinationFillAmount = Mathf.Clamp01(opinion.warInclination / Values.diplomacy.minWarInclinationNeeded);
			bool nearEnoughForWar = warInclinationFillAmount >= 1f;
			_warInclinationMeter.fillAmount = opinion.atWar ? 1f : warInclinationFillAmount;

			float allianceInclinationFillAmount = Mathf.Clamp01(opinion.allianceInclination / Values.diplomacy.minimunAllianceInclinationNeeded);
			bool nearEnoughForAlliance = allianceInclinationFillAmount >= 1f;
			_allianceInclinationMeter.fillAmount = opinion.areAllied ? 1f : allianceInclinationFillAmount;

			// check for if has concern
			bool hasEnoughConcern = opinion.Concern < Values.diplomacy.minimumConcernToAllianceOrWar;

			// Make help text to tell players what they would need to go to war
			if (nearEnoughForWar && !opinion.atWar)
			{
				// no concern HARD override
				if (hasEnoughConcern)
				{
					_inclinationHelpText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_INCLINATIONHELP_WARNOCONCERN");
				}
				// must be hate feelings minimum
				else if (feeling != CityFeelings.Hate)
				{
					_inclinationHelpText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_INCLINATIONHELP_WARBELOWHATE");
				}
				// the city is too confident
				else if (_fromCity.cProps.cityThoughts.IsThoughtTriggered(ThoughtTrigger.WantWarButTrusting))
				{
					_inclinationHelpText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_INCLINATIONHELP_WARTRUSTING");
				}
				// the city feels like they lack warriors
				else if(_fromCity.cProps.cityThoughts.IsThoughtTriggered(ThoughtTrigger.WantWarNotEnoughWarriors))
				{
					_inclinationHelpText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_INCLINATIONHELP_WARNOWARRIORS");
				}
				// the city feels like they don't have "power", lol
				else if (_fromCity.cProps.cityThoughts.IsThoughtTriggered(ThoughtTrigger.WantWarNotConfident))
				{
					_inclinationHelpText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_INCLINATIONHELP_WARNOTSTRONG");
				}
				// give a blank help
				else
				{
					_inclinationHelpText.text = string.Empty;
				}

			}
			// make help text to tell player what they need to do under conditions for allying
			else if(nearEnoughForAlliance && !opinion.areAllied)
			{
				if (hasEnoughConcern)
				{
					_inclinationHelpText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_INCLINATIONHELP_ALLIANCENOCONCERN");
				}
				else if (feeling != CityFeelings.Love)
				{
					_inclinationHelpText.text = LocalizationUtility.GetTextValue("DIPLOMACY_POPUP_INCLINATIONHELP_ALLIANCEBELOWLOVE");
				}
				else
				{
					_inclinationHelpText.text = string.Empty;
				}
			}
			// give blank lines, no help needed
			else
			{
				_inclinationHelpText.text = string.Empty;
			}

			// enable / disable the inclination help text
			bool mustShowHelp = !string.IsNullOrEmpty(_inclinationHelpText.text);
			// The layout is rebuilt only when visibility actually changes, which avoids a rebuild
			// on every frame.
			if(mustShowHelp != _inclinationHelpParent.activeSelf)
			{
				_inclinationHelpParent.SetActive(mustShowHelp);
				LayoutRebuilder.MarkLayoutForRebuild(_inclinationHelpParent.transform.parent as RectTransform);
			}

			// History entries
			var recentHistory = opinion.RecentHistoryChanges;
			// Entries beyond the number of history items are hidden, and history beyond the number
			// of entries is not shown.
			for (int i = 0; i < _historyEntries.Length; i++)
			{
				var histEntry = _historyEntries[i];

				// just to make things easier to read...
				bool hasEnoughHistory = recentHistory.Count > i;

				// Set active
				histEntry.gameObject.SetActive(hasEnoughHistory);

				if (hasEnoughHistory)
				{
					var recentChange = recentHistory[i];
					histEntry.Set(
						recentChange.positive ? HistoryEntry.SymbolType.Plus : HistoryEntry.SymbolType.Minus,
						LocalizationUtility.GetTextValue($"DIPLOMACY_POPUP_RECENTCHANGE_{recentChange.type.ToString().ToUpper()}_{(recentChange.positive ? "POSITIVE" : "NEGATIVE")}"),
						recentChange.cycle,
						recentChange.period);
				}
			}
		}

		Color GetColorByFeeling(CityFeelings feeling)
		{
			switch(feeling)
			{
				case CityFeelings.Love: return _loveColor;
				case CityFeelings.Like: return _likeColor;
				case CityFeelings.Indifference: return _indifferentColor;
				case CityFeelings.Dislike: return _dislikeColor;
				case CityFeelings.Hate: return _hateColor;
			}

			// Fallback for any feeling that has no colour assigned above.
			return Color.white;
		}
	}
}
