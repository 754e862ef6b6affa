/*
 * Keeps track of the current season (Temperate, Rain or Dry) in game ages and drives the matching
 * skybox, sun, ambient and fog visuals. AgeUpdate compares the current season's endAge with the
 * game's total ages and, on a match, builds the next season and hands it to ChangeSeason, which
 * swaps visual effects, stores the season, raises a change event and posts history and bulletin
 * entries. Rain and Dry alternate by cycle parity, with oddCyclesAreDry deciding which parity is
 * dry. Visual changes either apply at once or start timed fades that TimeUpdate advances each
 * tick. The current season and the parity flag are saved through protobuf, and visuals are
 * reapplied after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class SeasonManager : GameTimeSystem, ITimeUpdate, IAgeUpdate
{
	public static SeasonManager instance { get; private set; }

	/// <summary>
	/// Reads through the singleton, so it only works while an instance exists, from Awake until
	/// OnDestroy clears it.
	/// </summary>
	public static SeasonValues values { get { return instance.seasonValues; } }

	public SeasonType CurrentSeasonType { get { return CurrentSeason.type; } }
	/// <summary>
	/// A null season is replaced on first read by the opening Temperate season, so every reader
	/// sees a season.
	/// </summary>
	public Season CurrentSeason { get { return currentSeason ?? (currentSeason = CreateFirstSeason()); } }

	[Header("References")]
	[SerializeField] private SeasonValues seasonValues;
	[SerializeField] private CalendarProgressionSystem progressionSystem;
	[SerializeField] private Light theSun;

	[Header("Season Visuals")]
	[Space(10)]
	[SerializeField] private bool fadeColorsOn;
	[SerializeField] private bool enableSunColorChange;
	[SerializeField] private bool enableAmbienceColorChange;
	[SerializeField] private bool enableDistanceFogColorChange;
	[SerializeField] private float fadeTime = 2f;
	[Space(10)]
	[SerializeField] private bool fadeSkyboxOn;
	[SerializeField] private AnimationCurve skyboxFadeCurve;
	[SerializeField] private SeasonVisual normalSeasonVisual;
	[SerializeField] private SeasonVisual rainSeasonVisual;
	[SerializeField] private SeasonVisual drySeasonVisual;

	[SerializeField] private Image seasonImage;

	private SeasonVisual currentSeasonVisual;
	private SeasonVisual targetSeasonVisual;

	[ProtoMember(1)] private Season currentSeason = null;
	[ProtoMember(2)] private List<Season> __NOT_USED__upcomingSeasonsThisCycle = new List<Season>();
	[ProtoMember(3)] private List<Season> __NOT_USED__pastSeasonsThisCycle = new List<Season>();
	/// <summary>
	/// Set at random once in Init and saved; it fixes which cycle parity is dry, the other parity
	/// being rain.
	/// </summary>
	[ProtoMember(5)] private bool oddCyclesAreDry;
	/// <summary>
	/// TimeUpdate only advances the skybox or color fade while the matching flag is set.
	/// </summary>
	private bool fadeSkybox = false;
	private bool fadeColors = false;
	/// <summary>
	/// Fade start colors are taken from the live values when a fade begins, so a fade started
	/// mid-fade continues from what is on screen.
	/// </summary>
	private Color fromSunColor, toSunColor;
	private Color fromAmbienceColor, toAmbienceColor;
	private Color fromDistanceFogColor, toDistanceFogColor;
	private Timer skyboxChangeTimer = new Timer();
	private Timer colorTimer = new Timer();
	/// <summary>
	/// Material property names written on RenderSettings.skybox; the active skybox material needs
	/// these properties for the visuals to show.
	/// </summary>
	private const string topSkyboxColorVariable = "_Color1";
	private const string midSkyboxColorVariable = "_Color2";
	private const string bottomSkyboxColorVariable = "_Color3";
	private const string topExponentFactorVariable = "_Exponent1";
	private const string bottomExponentFactorVariable = "_Exponent2";
	private const string intensityVariable = "_Intensity";

	[ProtoContract(AsReferenceDefault = true)]
	public class Season
	{
		[ProtoMember(1)] public SeasonType type;
		[ProtoMember(2)] public int startAge;
		[ProtoMember(3)] public int endAge;
		[ProtoMember(4)] public bool isHeavyRain;

		public int DurationAsAges { get { return endAge-startAge; } }

		public Season() {}

		public override string ToString()
		{
			return string.Format("{0} | Start: {1} End: {2} | isHeavy: {3}", type, startAge, endAge, isHeavyRain);
		}
	}
	[Serializable]
	public class SeasonVisual
	{
		public Color skyboxTopColor;
		public Color skyboxMidColor;
		public Color skyboxBottomColor;
		public float topExponentFactor;
		public float bottomExponentFactor;
		public float intensity;
		[Space(10)]
		public Color sunColor;
		public Color ambienceColor;
		public Color distanceFogColor;
		[Space(10)]
		public Sprite sprite;
	}

	private void Awake()
	{
		instance = this;
	}

	public void Init()
	{
		// The integer overload of Random.Range excludes its upper bound, so this yields 0 or 1 and
		// each parity assignment has an even chance.
		oddCyclesAreDry = UnityEngine.Random.Range(0, 2) == 0;

		ResetVisuals();
		// Passing fade false snaps every visual to the temperate look at start instead of fading
		// from whatever the scene had.
		ActivateSeasonEffectsForSeason(SeasonType.Temperate, true, false);
	}

	[ProtoAfterDeserialization]
	private void OnDeserialized()
	{
		ResetVisuals();
		// Reading CurrentSeasonType here creates the first season if the save held none, and
		// visuals snap to it without fading.
		ActivateSeasonEffectsForSeason(CurrentSeasonType, true, false);
	}

	private void OnDestroy()
	{
		ResetVisuals();
		instance = null;
	}

	public void TimeUpdate()
	{
		// Outside the overworld screen neither timer is advanced, so fades pause and resume when
		// the player returns.
		if (AncestorScreen.Instance.CurrentScreenMode != AncestorScreen.ScreenMode.Overworld) return;
		if (fadeSkybox) UpdateSkyboxFade();
		UpdateColors();
	}

	/// <summary>
	/// Reads through CurrentSeason, so the first season is created here if it does not exist yet.
	/// </summary>
	public void AgeUpdate()
	{
		// if the current season ended, switch to the upcoming season
		if(CurrentSeason.endAge == gameTime.totalAges)
		{
			// The new season starts at the current age, so its endAge is counted from this update.
			ChangeSeason(CreateSeason(GetUpcomingSeasonType()));
		}
	}

	private Season CreateSeason(SeasonType seasonType)
	{
		Season season = new Season();
		season.type = seasonType;

		// For example, with heavyRainChance 0.25 about one rain season in four is heavy; other
		// season types keep isHeavyRain false.
		if(season.type == SeasonType.Rain)
			season.isHeavyRain = UnityEngine.Random.Range(0f, 1f) < values.heavyRainChance;

		// Example: periodsSeasonDuration 3 and 4 ages per period give 12 ages for Rain or Dry;
		// with 48 ages per cycle Temperate gets the remaining 36, so one Temperate and one special
		// season fill a cycle.
		int seasonDuration = values.periodsSeasonDuration * gameTime.agesPerPeriod; // duration as age updates
		int nextSeasonDuration = (seasonType == SeasonType.Temperate) ? (gameTime.agesPerCycle - seasonDuration) : seasonDuration;

		season.startAge = gameTime.totalAges;
		season.endAge = gameTime.totalAges + nextSeasonDuration;

		return season;
	}

	public void ChangeSeason(Season newSeason)
	{
		SeasonType newSeasonType = newSeason.type;

		// Same-type changes are refused before any effect, event or message is produced.
		if(CurrentSeasonType == newSeasonType)
		{
			Debug.LogWarning("tried to change season into the current season. this should never happen.");
			return;
		}

		// turn off old season effects
		ActivateSeasonEffectsForSeason(CurrentSeasonType, false);
		// turn on new season effects
		ActivateSeasonEffectsForSeason(newSeasonType);

		// set currentSeason to new season
		SeasonType oldSeason = CurrentSeasonType;
		// Stored before the event fires, so listeners reading CurrentSeasonType already see the
		// new season.
		currentSeason = newSeason;

		EventManager.Invoke(GameEvents.SeasonEvent.OnSeasonChanged(oldSeason, CurrentSeasonType));

		if(newSeasonType == SeasonType.Temperate)
		{
			// End records are produced only when returning to Temperate from Dry or Rain; the
			// message keys come from the old type's name, e.g. Dry gives
			// BULLETIN_MSG_SEASONEND_DRY_TITLE and its _TEXT counterpart.
			var eventEnd = oldSeason == SeasonType.Dry ? HistoryEvents.EventType.DrySeasonEnded : oldSeason == SeasonType.Rain ? HistoryEvents.EventType.RainSeasonEnded : HistoryEvents.EventType.NoType;
			if(eventEnd != HistoryEvents.EventType.NoType)
			{
				HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEvent(eventEnd));

				// send message to bulletin board about season end
				BulletinBoard.instance.AddMessage(new BulletinMessage(
					BulletinMessage.MessageCategory.Nature,
					KeyString.FromParams(KeyString.Key("BULLETIN_MSG_SEASONEND_" + oldSeason.ToString().ToUpper() + "_TITLE")),
					KeyString.FromParams(KeyString.Key("BULLETIN_MSG_SEASONEND_" + oldSeason.ToString().ToUpper() + "_TEXT")),
					BulletinBoard.instance.temperateSeasonSprite,
					BulletinBoard.instance.seasonsSpriteSize,
					null, GlobalSFXStore.StoreUI.notificationNeutral, BulletinMessage.MsgType.NotImportant
				));
			}
		}

		// Only Dry and Rain get a start record; a Rain start uses the rain sprite and a Dry start
		// the dry sprite, with keys such as BULLETIN_MSG_SEASONSTART_RAIN_TITLE.
		var eventStart = newSeasonType == SeasonType.Dry ? HistoryEvents.EventType.DrySeasonStarted : newSeasonType == SeasonType.Rain ? HistoryEvents.EventType.RainSeasonStarted : HistoryEvents.EventType.NoType;
		if(eventStart != HistoryEvents.EventType.NoType)
		{
			HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEvent(eventStart));

			// send message to bulletin board about season start
			BulletinBoard.instance.AddMessage(new BulletinMessage(
				BulletinMessage.MessageCategory.Nature,
				KeyString.FromParams(KeyString.Key("BULLETIN_MSG_SEASONSTART_" + newSeasonType.ToString().ToUpper() + "_TITLE")),
				KeyString.FromParams(KeyString.Key("BULLETIN_MSG_SEASONSTART_" + newSeasonType.ToString().ToUpper() + "_TEXT")),
				newSeasonType == SeasonType.Rain ? BulletinBoard.instance.rainSeasonSprite : BulletinBoard.instance.drySeasonSprite,
				BulletinBoard.instance.seasonsSpriteSize,
				null, GlobalSFXStore.StoreUI.notificationNeutral, BulletinMessage.MsgType.NotImportant
			));
		}
	}

	private Season CreateFirstSeason()
	{
		var firstSeason = new Season();
		firstSeason.type = SeasonType.Temperate;
		// startAge stays 0, so the opening season runs until the period before the first season
		// change; with startPeriodSeasonChange 3 and 4 ages per period it ends at age 8.
		firstSeason.endAge = (values.startPeriodSeasonChange - 1) * gameTime.agesPerPeriod;

		return firstSeason;
	}

	public float SecondsUntilUpcomingSeasonStarts()
	{
		// Example: 8 ages left, 10 time units per age and 0.5 seconds per unit give 40 seconds.
		return gameTime.secondsPerTimeUnit * gameTime.timeUnitsPerAge * AgesUntilUpcomingSeasonStarts();
	}

	public int AgesUntilUpcomingSeasonStarts()
	{
		return CurrentSeason.endAge - gameTime.totalAges;
	}

	public SeasonType GetUpcomingSeasonType()
	{
		// if we're in rain or dry season, the next season will be temperate
		if(CurrentSeasonType != SeasonType.Temperate)
			return SeasonType.Temperate;

		// Despite its name, agesPerPeriod holds periods per cycle here. Example: 48 ages per cycle
		// and 4 ages per period give 12; with totalPeriods 13 the next period index is 14 % 12 =
		// 2.
		int agesPerPeriod = gameTime.agesPerCycle / gameTime.agesPerPeriod;
		int currentPeriod = (gameTime.totalPeriods + 1) % agesPerPeriod;

		int cycle = gameTime.totalCycles + 1;
		// If that period lies past startPeriodSeasonChange, this cycle's special season is already
		// over and the next one belongs to the following cycle; e.g. index 9 with a start of 3
		// adds one to the cycle number, while index 2 keeps it.
		if(!(currentPeriod <= values.startPeriodSeasonChange))
			cycle++;

		return GetRainOrDryByCycle(cycle);
	}

	private SeasonType GetRainOrDryByCycle(int cycle)
	{
		// Example: with oddCyclesAreDry true, cycle 3 is Dry and cycle 4 is Rain; with it false
		// the two swap.
		bool cycleIsOdd = (cycle % 2 != 0);
		return oddCyclesAreDry ? (cycleIsOdd ? SeasonType.Dry : SeasonType.Rain) : (cycleIsOdd ? SeasonType.Rain : SeasonType.Dry);
	}

	public SeasonType GetSeasonInPeriodThisCycle(int period)
	{
		// The special window is inclusive: start 3 and duration 3 make periods 3, 4 and 5 Rain or
		// Dry for the current cycle and every other period Temperate.
		if(period < values.startPeriodSeasonChange || period > values.startPeriodSeasonChange + (values.periodsSeasonDuration - 1)) return SeasonType.Temperate;

		return GetRainOrDryByCycle(gameTime.totalCycles + 1);
	}

	public Color GetCurrentAmbienceColor()
	{
		// Falls back to the normal visual while no current visual is recorded; during a skybox
		// fade this still returns the visual being faded from.
		if(currentSeasonVisual == null)
			return normalSeasonVisual.ambienceColor;

		return currentSeasonVisual.ambienceColor;
	}

	public Color GetCurrentDistanceFogColor()
	{
		if(currentSeasonVisual == null)
			return normalSeasonVisual.distanceFogColor;

		return currentSeasonVisual.distanceFogColor;
	}

	private SeasonVisual GetVisualByType(SeasonType seasonType)
	{
		// Any type other than Rain or Dry maps to the normal visual.
		if(seasonType == SeasonType.Rain) return rainSeasonVisual;
		if(seasonType == SeasonType.Dry) return drySeasonVisual;

		return normalSeasonVisual;
	}

	private void UpdateSkyboxFade()
	{
		// When the timer reports completion, the target becomes current and is written exactly, so
		// the last frame does not depend on the curve reaching 1.
		if(skyboxChangeTimer.AddTime(GameTime.deltaTime))
        {
			currentSeasonVisual = targetSeasonVisual;
			targetSeasonVisual = null;

			SetSkyboxToVisual(currentSeasonVisual);

            fadeSkybox = false;
        }
        else
        {
			// The curve shapes the easing of the skybox fade; currentSeasonVisual stays fixed as
			// the start point until completion.
			float fade = skyboxFadeCurve.Evaluate(skyboxChangeTimer.GetPercentDone());

			LerpSkyboxBetweenVisuals(currentSeasonVisual, targetSeasonVisual, fade);
        }
    }

	private void UpdateColors()
	{
		if(fadeColors)
		{
			if(colorTimer.AddTime(GameTime.deltaTime))
			{
				fadeColors = false;
				if(enableSunColorChange)
					theSun.color = toSunColor;
				if(enableAmbienceColorChange)
					RenderSettings.ambientLight = toAmbienceColor;
				if(enableDistanceFogColorChange)
					RenderSettings.fogColor = toDistanceFogColor;
			}
			else
			{
				// Colors fade linearly by timer progress, unlike the curve-shaped skybox fade, and
				// only channels enabled in the inspector are touched.
				float lerpAmount = colorTimer.GetPercentDone();

				if(enableSunColorChange)
					theSun.color = Color.Lerp(fromSunColor, toSunColor, lerpAmount);
				if(enableAmbienceColorChange)
					RenderSettings.ambientLight = Color.Lerp(fromAmbienceColor, toAmbienceColor, lerpAmount);
				if(enableDistanceFogColorChange)
					RenderSettings.fogColor = Color.Lerp(fromDistanceFogColor, toDistanceFogColor, lerpAmount);
			}
		}
	}

	public void ActivateSeasonEffectsForSeason(SeasonType season, bool activate = true, bool fade = true)
	{
		// With activate false the method does nothing, so in ChangeSeason only the call for the
		// new season changes visuals.
		if(activate)
		{
			SeasonVisual targetVisual;

			switch(season)
			{
				case SeasonType.Temperate:
					targetVisual = normalSeasonVisual;
					break;
				case SeasonType.Rain:
					targetVisual = rainSeasonVisual;
					break;
				case SeasonType.Dry:
					targetVisual = drySeasonVisual;
					break;
				default: targetVisual = null; break;
			}

			// The skybox fades only when the caller asks for it and fadeSkyboxOn is set; otherwise
			// it switches at once.
			OrderSkyboxByVisual(targetVisual, fade && fadeSkyboxOn);

			// set up timer for color fading
            if (fadeColorsOn)
            {
                colorTimer.delay = fadeTime;
                colorTimer.Reset();
            }

			// Cleared here and set again by any color setter that fades, so with no color channel
			// enabled or fading off, UpdateColors stays idle.
			fadeColors = false;

			if(enableSunColorChange)
				SetSunColorByVisual(targetVisual, fade && fadeColorsOn);
			if(enableAmbienceColorChange)
				SetAmbienceColorByVisual(targetVisual, fade && fadeColorsOn);
			if(enableDistanceFogColorChange)
				SetDistanceFogColorByVisual(targetVisual, fade && fadeColorsOn);
		}
	}

	private void OrderSkyboxByVisual(SeasonVisual targetVisual, bool fade = true)
	{
		if(fade)
		{
			fadeSkybox = true;

			skyboxChangeTimer.delay = fadeTime;
			skyboxChangeTimer.Reset();

			// Only the target is stored; currentSeasonVisual keeps the old visual as the lerp
			// start until UpdateSkyboxFade finishes.
			targetSeasonVisual = targetVisual;
		}
		else
		{
			fadeSkybox = false;

			currentSeasonVisual = targetVisual;

			SetSkyboxToVisual(currentSeasonVisual);
		}
	}

	private void SetSunColorByVisual(SeasonVisual targetVisual, bool fade = true)
	{
		toSunColor = targetVisual.sunColor;

		if(fade)
		{
			fromSunColor = theSun.color;
			fadeColors = true;
		}
		else
		{
			theSun.color = toSunColor;
		}
	}

	private void SetAmbienceColorByVisual(SeasonVisual targetVisual, bool fade = true)
	{
		toAmbienceColor = targetVisual.ambienceColor;

		if(fade)
		{
			fromAmbienceColor = RenderSettings.ambientLight;
			fadeColors = true;
		}
		else
		{
			RenderSettings.ambientLight = toAmbienceColor;
		}
	}

	private void SetDistanceFogColorByVisual(SeasonVisual targetVisual, bool fade = true)
	{
		toDistanceFogColor = targetVisual.distanceFogColor;

		if(fade)
		{
			fromDistanceFogColor = RenderSettings.fogColor;
			fadeColors = true;
		}
		else
		{
			RenderSettings.fogColor = toDistanceFogColor;
		}
	}

	private void ResetVisuals()
	{
		// Restores skybox, ambient and fog to the normal visual; the sun color is not touched
		// here.
		SetSkyboxToVisual(normalSeasonVisual);
		RenderSettings.ambientLight = normalSeasonVisual.ambienceColor;
		RenderSettings.fogColor = normalSeasonVisual.distanceFogColor;
		currentSeasonVisual = normalSeasonVisual;
	}

	private void SetSkyboxToVisual(SeasonVisual visual)
	{
		RenderSettings.skybox.SetColor(topSkyboxColorVariable, visual.skyboxTopColor);
		RenderSettings.skybox.SetColor(midSkyboxColorVariable, visual.skyboxMidColor);
		RenderSettings.skybox.SetColor(bottomSkyboxColorVariable, visual.skyboxBottomColor);
		RenderSettings.skybox.SetFloat(topExponentFactorVariable, visual.topExponentFactor);
		RenderSettings.skybox.SetFloat(bottomExponentFactorVariable, visual.bottomExponentFactor);
		RenderSettings.skybox.SetFloat(intensityVariable, visual.intensity);

		// The season image is optional and changes only when a visual is applied in full, not
		// during a skybox lerp.
		if(seasonImage != null)
			seasonImage.sprite = visual.sprite;
	}

	private void LerpSkyboxBetweenVisuals(SeasonVisual fromVisual, SeasonVisual toVisual, float lerpAmount)
	{
		RenderSettings.skybox.SetColor(topSkyboxColorVariable, Color.Lerp(fromVisual.skyboxTopColor, toVisual.skyboxTopColor, lerpAmount));
		RenderSettings.skybox.SetColor(midSkyboxColorVariable, Color.Lerp(fromVisual.skyboxMidColor, toVisual.skyboxMidColor, lerpAmount));
		RenderSettings.skybox.SetColor(bottomSkyboxColorVariable, Color.Lerp(fromVisual.skyboxBottomColor, toVisual.skyboxBottomColor, lerpAmount));
		RenderSettings.skybox.SetFloat(topExponentFactorVariable, Mathf.Lerp(fromVisual.topExponentFactor, toVisual.topExponentFactor, lerpAmount));
		RenderSettings.skybox.SetFloat(bottomExponentFactorVariable, Mathf.Lerp(fromVisual.bottomExponentFactor, toVisual.bottomExponentFactor, lerpAmount));
		RenderSettings.skybox.SetFloat(intensityVariable, Mathf.Lerp(fromVisual.intensity, toVisual.intensity, lerpAmount));
	}

}
