/*
 * Drives one need's meter widget. Set writes the value to the slider, shows the icon for real
 * needs, and sorts the value into a Good, Warning or Critical band using the SetThresholds values.
 * A band change fades the fill and background images over colorChangeTime unscaled seconds, shaped
 * by colorChangeCurve. SetInstant, or an inactive object, applies the colors at once. Call
 * SetThresholds before Set, since both thresholds otherwise stay 0.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NeedUI : MonoBehaviour {
	[SerializeField]
	private NeedUIData data;

	[SerializeField]
	private Image symbol;

	[SerializeField]
	private Slider meter;

	[Header ("Colors")]
	[SerializeField]
	private float colorChangeTime = 1.0f;

	[SerializeField]
	private AnimationCurve colorChangeCurve = new AnimationCurve ();

	[SerializeField]
	private Color fillGood = Color.green;

	[SerializeField]
	private Color fillWarning = Color.yellow;

	[SerializeField]
	private Color fillCritical = Color.red;

	[SerializeField]
	private Color backgroundGood = Color.green;

	[SerializeField]
	private Color backgroundWarning = Color.yellow;

	[SerializeField]
	private Color backgroundCritical = Color.red;

	[Header ("Color Images")]
	[SerializeField]
	private Image meterBG;

	[SerializeField]
	private Image meterFill;

	/// <summary>
	/// Starts as Good, so a first Set that lands in Good starts no fade; SetInstant repaints
	/// whatever the band is.
	/// </summary>
	private ColorState currentColorState;
	private float warningThreshold;
	private float criticalThreshold;

	private Coroutine backgroundTransitionRoutine;
	private Coroutine fillTransitionRoutine;

	private enum ColorState {
		Good,
		Warning,
		Critical
	}

	public void Set (Need need, Float01 value) {
		meter.value = value.Value;

		// Unassigned and Count are not real needs, so the icon keeps its current sprite and color
		// for them.
		if (need != Need.Unassigned && need != Need.Count) {
			symbol.sprite = data.NeedSprite (need);
			symbol.color = data.NeedColor (need);
		}

		var newColorState = GetStateByValue (value.Value);
		if (currentColorState != newColorState)
			SetColorState (newColorState);
	}

	public void SetInstant (Need need, Float01 value) {
		Set (need, value);
		CorrectColorInstant ();
	}

	public void SetThresholds (float warning, float critical) {
		warningThreshold = warning;
		criticalThreshold = critical;
	}

	/// <summary>
	/// Critical is tested first and both tests are inclusive: with warning 0.5 and critical 0.2, a
	/// value of 0.2 is Critical, 0.35 and 0.5 are Warning, and 0.51 is Good.
	/// </summary>
	private ColorState GetStateByValue (float value) {
		if (value <= criticalThreshold)
			return ColorState.Critical;
		if (value <= warningThreshold)
			return ColorState.Warning;

		return ColorState.Good;
	}

	private void SetColorState (ColorState state, bool instant = false) {
		currentColorState = state;

		// Coroutines cannot run on an inactive object, so colors are applied directly. When the
		// object is active, running fades are stopped first so an older fade cannot overwrite the
		// new target.
		if (!gameObject.activeInHierarchy)
			instant = true;
		else {
			if (fillTransitionRoutine != null)
				StopCoroutine (fillTransitionRoutine);
			if (backgroundTransitionRoutine != null)
				StopCoroutine (backgroundTransitionRoutine);
		}

		if (instant) {
			meterBG.color = GetBackgroundColorByState (state);
			meterFill.color = GetFillColorByState (state);
		} else {
			fillTransitionRoutine = StartCoroutine (
				ChangeColor (
					meterFill, GetFillColorByState (state),
					() => StopCoroutine (fillTransitionRoutine)
				)
			);

			backgroundTransitionRoutine = StartCoroutine (
				ChangeColor (
					meterBG, GetBackgroundColorByState (state),
					() => StopCoroutine (backgroundTransitionRoutine)
				)
			);
		}
	}

	private Color GetBackgroundColorByState (ColorState state) {
		switch (state) {
			case ColorState.Good:
				return backgroundGood;
			case ColorState.Warning:
				return backgroundWarning;
			case ColorState.Critical:
				return backgroundCritical;
			default:
				return Color.white;
		}
	}

	private Color GetFillColorByState (ColorState state) {
		switch (state) {
			case ColorState.Good:
				return fillGood;
			case ColorState.Warning:
				return fillWarning;
			case ColorState.Critical:
				return fillCritical;
			default:
				return Color.white;
		}
	}

	/// <summary>
	/// Blends from the image's color when the fade starts, so an interrupted fade carries on from
	/// where it stopped. With colorChangeTime 1 and 0.25 s elapsed, the fraction is 0.25 and the
	/// curve turns it into the blend factor. The final assignment lands exactly on the target, even
	/// when colorChangeTime is 0 and the loop never runs.
	/// </summary>
	private IEnumerator ChangeColor (Image image, Color toColor, Action onDone) {
		var fromColor = image.color;

		var current = 0.0f;
		while (current < colorChangeTime) {
			current += Time.unscaledDeltaTime;

			var fraction = Mathf.Clamp01 (current / colorChangeTime);
			var eval = colorChangeCurve.Evaluate (fraction);

			image.color = Color.Lerp (fromColor, toColor, eval);
			yield return null;
		}

		image.color = toColor;

		if (onDone != null) {
			onDone ();
		}
	}

	public void CorrectColorInstant () {
		// Reapplies the current band's colors with no fade.
		SetColorState (currentColorState, true);
	}
}
