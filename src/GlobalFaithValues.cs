/*
 * Designer-editable asset of global faith tunables: the bonus range and recovery, the thresholds
 * for the global feeling, the time-unit thresholds and rewards for each presence state, the
 * averaging window, and a table of feeling sprites. The FeelingSprite overloads turn either a
 * city-level faith feeling or a global feeling into a sprite from that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "GlobalFaithValues", menuName = "Values/Global Faith Values", order = 4)]
public class GlobalFaithValues : ScriptableObject
{
	[Header("Faith units")]
	public float minimumFaithUnits = -100;
	public float maximumFaithUnits = 100;
	[Tooltip("Amount of faith recovery per time update (if below zero)")]
	public float faithRecovery = 2;
	[Tooltip("time before faith decrease starts (if has no active commandments)")]
	public float faithDecreaseWithNoCommandmentsDelay = 60;
	[Tooltip("Amount of faith decrease per time update (if has no active commandments)")]
	public float faithDecreaseWithNoCommandments = 0.1f;
	[Tooltip("If current faith is at or above this threshold, love indicator is turned on")]
	public float loveFaithUnitThreshold = 75;
	[Tooltip("If current faith is below this threshold, hate indicator is turned on")]
	public float hateFaithUnitThreshold = 40;


	[Header("Presence - Frequency")]
	[Tooltip("Time unit frequency for upholding a continous presence")]
	public int continuousPresenceTimeUnit = 40;
	[Tooltip("Time unit frequency for upholding a small presence")]
	public int smallPresenceTimeUnits = 120;
	[Tooltip("Time unit frequency for sinking to no presence (will loop, happens each x units)")]
	public int noPresenceTimeUnits = 260;

	[Header("Presence - Faith unit rewards")]
	[Tooltip("Faith units awarded for upholding a continous presence")]
	public float continuousPresenceReward = 10;
	[Tooltip("Faith units awarded for upholding a small presence")]
	public float smallPresenceReward = 5;
	[Tooltip("Faith units awarded for sinking to no presence (will loop, happens each x units)")]
	public float noPresenceReward = -10;

	[Tooltip("Amount of commandments for calculating the average time between them")]
	public int commandmentMemoryAmount = 2;

	[Tooltip("The cost of global faith when adding a second condition to a commandment (Percentage based, values should be between 0 and 100)")]
	public float specifyCommandmentGlobalFaithCost = -15;

	[Header("VALUE FOR THE TASK X CITIES INDIFFERENT FOR Y CYCLES, ASSIGN CYCLES BELOW")]
	public int cyclesToStayIndifferent = 2;

	[Serializable]
	public struct FeelingSpritePair
	{
		public GlobalFaithFeeling feeling;
		public Sprite sprite;
	}

	[SpaceAttribute]
	public List<FeelingSpritePair> feelingsSprites;

	public Sprite FaithSprite(float faith)
	{
		return FeelingSprite(Values.FeelingFromFaith(faith));
	}

	public Sprite FeelingSprite(FaithFeeling feeling)
	{
		// Any feeling other than the three listed maps to GlobalFaithFeeling.None.
		return FeelingSprite(
			feeling == FaithFeeling.Faithful ? GlobalFaithFeeling.Love :
			feeling == FaithFeeling.Undecided ? GlobalFaithFeeling.Indifference :
			feeling == FaithFeeling.Faithless ? GlobalFaithFeeling.Hate :
			GlobalFaithFeeling.None);
	}
	public Sprite FeelingSprite(GlobalFaithFeeling feeling)
	{
		// Takes the first pair whose feeling matches. If there is none, it logs an error and
		// returns null.
		return feelingsSprites.AsEnumerable()
			.Find(pair => pair.feeling == feeling)
			.Select(pair => pair.sprite)
			.FromMaybe(() =>
			{
				Debug.LogErrorFormat("No sprite is defined for {0} ({1}) in {2}", feeling, feeling.GetType(), GetType());
				return null;
			});
	}
}
