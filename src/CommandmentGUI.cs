/*
 * Shows a foundation as three images, a condition, an action and a target; the background of the
 * condition or target switches to the association sprite when that part was altered. The optional
 * tooltip gets the hint text for the same foundation. Highlight outlines the parts for a set time
 * using unscaled time, so it still runs while game time is stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CommandmentGUI : MonoBehaviour
{
	public Image conditionBackground;

	public Image condition;

	public AnimateUI _conditionAnimation;

	public Image action;

	public AnimateUI _actionAnimation;

	public Image targetBackground;

	public Image target;

	public AnimateUI _targetAnimation;

	[Header("Optional")]
	[SerializeField]
	private Tooltip tooltip;

	/// <summary>
	/// Deactivating the object stops running coroutines before HighlightRoutine can clear the
	/// outline, so the outline is cleared here.
	/// </summary>
	private void OnDisable()
	{
		SetHighlight(value: false);
	}

	public void Set(CommandmentFoundation foundation, bool conditionAltered = false, bool targetAltered = false)
	{
		CommandmentValues commandment = Values.commandment;
		// The flags only pick the background; the word sprites themselves are always looked up
		// from the foundation.
		conditionBackground.sprite = (conditionAltered ? commandment.associationBackgroundSprite : commandment.wordBackgroundSprite);
		targetBackground.sprite = (targetAltered ? commandment.associationBackgroundSprite : commandment.wordBackgroundSprite);
		condition.sprite = commandment.wordSprites.Find((CommandmentValues.WordSpritePair pair) => pair.word == foundation.condition).sprite;
		condition.enabled = true;
		action.sprite = commandment.verbSprites.Find((CommandmentValues.VerbSpritePair pair) => pair.verb == foundation.action).sprite;
		target.sprite = commandment.wordSprites.Find((CommandmentValues.WordSpritePair pair) => pair.word == foundation.target).sprite;
		target.enabled = true;
		if ((bool)tooltip)
		{
			TabletGUI tabletGUI = CommandmentManager.instance.GetTabletGUI();
			string text = tabletGUI.CreateTextFromCommandment(foundation.condition, foundation.action, foundation.target, useHints: true);
			if (tooltip.showing)
			{
				tooltip.text = text;
			}
			else
			{
				tooltip._text = text;
			}
		}
	}

	public void Highlight(float duration)
	{
		// Stopping the previous routine restarts the timer; the new routine sets the highlight
		// again, so skipping the old clear does no harm.
		StopAllCoroutines();
		StartCoroutine(HighlightRoutine(duration));
	}

	private IEnumerator HighlightRoutine(float duration)
	{
		SetHighlight(value: true);
		float time = duration;
		while (time > 0f)
		{
			time -= Time.unscaledDeltaTime;
			yield return null;
		}
		SetHighlight(value: false);
	}

	/// <summary>
	/// Does nothing when no highlighter exists. The outline covers the two backgrounds and the
	/// action image.
	/// </summary>
	private void SetHighlight(bool value)
	{
		ObjectHighlighter instance = ObjectHighlighter.GetInstance();
		if (instance != null)
		{
			instance.HighlightObject(conditionBackground.gameObject, value);
			instance.HighlightObject(action.gameObject, value);
			instance.HighlightObject(targetBackground.gameObject, value);
		}
	}
}
