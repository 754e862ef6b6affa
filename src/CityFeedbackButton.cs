/*
 * A city button with a symbol, a fill meter, an optional blocked meter with a max-line marker, and
 * a localized tooltip. The tooltip key is kept so that a language change can fetch the text again.
 * One UpdateVisuals overload takes explicit values; the other picks a sprite and tooltip by tier
 * from a CityFeedbackButtonData.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class CityFeedbackButton : MonoBehaviour
{
	[SerializeField] Image symbol;
	[SerializeField] Image meter;
	[SerializeField] Image blockedMeter;
	[SerializeField] CityButtonMeterMaxLine blockedMeterMaxLine;
	public Button btn;
	[SerializeField] Tooltip tooltip;
	[SerializeField] Text text;

	/// <summary>
	/// Set in Awake; the blocked-meter branch of UpdateVisuals runs only when both the blocked
	/// meter and its max line are assigned.
	/// </summary>
	bool blockedMeterValid = false;
	string tooltipKey;
	void Start()
	{
		LanguageManager languageManager = LanguageManager.Instance;
		languageManager.OnChangeLanguage += OnChangeLanguage;
	}
	void OnChangeLanguage(LanguageManager languageManager)
	{
		tooltip._text = LocalizationUtility.GetTextValue(tooltipKey);
	}

	private void OnDestroy()
	{
		if(LanguageManager.HasInstance)
		{
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
		}
	}
	private void Awake()
	{
		blockedMeterValid = blockedMeter && blockedMeterMaxLine;
	}

	public void SetClickable(bool state)
	{
		if (btn)
			btn.interactable = state;
	}
	public void RegisterCallback(UnityEngine.Events.UnityAction action)
	{
		if (btn)
		{
			// Clearing first leaves exactly one click callback, however often this is called.
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(action);
		}
	}

	/// <summary>
	/// With the defaults, a null sprite or tooltip and a negative status leave those parts
	/// unchanged, and newMax 1 means there is no cap.
	/// </summary>
	public void UpdateVisuals(Sprite newSprite, string newTooltip = null, float newStatus = -1, float newMax = 1)
	{
		if (newSprite)
		{
			symbol.sprite = newSprite;
		}
		if (newTooltip != null)
		{
			tooltipKey = newTooltip;
			tooltip._text = LocalizationUtility.GetTextValue(tooltipKey);
		}
		if (newStatus >= 0)
		{
			meter.fillAmount = newStatus;
		}
		if (blockedMeterValid)
		{
			// Example: newMax 0.7 fills the blocked meter to 0.3 and puts the max line at 0.7. A
			// value of 0 or at least 1 clears the blocked meter and hides the line.
			if (newMax > 0 && newMax < 1)
			{
				blockedMeter.fillAmount = 1 - newMax;

				blockedMeterMaxLine.ShowLine(true);
				blockedMeterMaxLine.SetLineHeightByPercentage(newMax);
			}
			else
			{
				blockedMeter.fillAmount = 0.0f;
				blockedMeterMaxLine.ShowLine(false);
			}
		}
	}

	CityFeedbackButtonData m_data;
	/// <summary>
	/// An out-of-range tier leaves the sprite and tooltip unchanged; the tooltip text is only
	/// replaced while the tooltip is showing.
	/// </summary>
	public void UpdateVisuals(int tier, float newStatus = -1)
	{
		if (tier >= 0 && tier < m_data.sprite.Length)
		{
			symbol.sprite = m_data.sprite[tier];
		}

		if (tier >= 0 && tier < m_data.tooltip.Length && tooltip.showing)
		{
			tooltip.text = m_data.tooltip[tier];
		}

		if (newStatus >= 0)
		{
			meter.fillAmount = newStatus;
		}
	}

}
