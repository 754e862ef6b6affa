/*
 * Designer-editable asset of per-city faith tunables, with fields matching those CityFaith reads
 * through Values.cityFaith. It holds the faith range, starting values, love and hate thresholds,
 * commandment effects, the list cap and the per-age monument gain.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CityFaithValues", menuName = "Values/City Faith Values", order = 4)]
public class CityFaithValues : ScriptableObject
{
	[HideInInspector]
	public float minimumFaithUnits = 0;

	[Header("Faith units - General")]
	[Tooltip("Minimum is zero")]
	public float maximumFaithUnits = 100;
	public float startingFaithUnits = 80;
	public float startingFaithUnitsFirstCity = 100;
	[Tooltip("If current faith is at or above this threshold, player is loved")]
	public float loveFaithUnitThreshold = 75;
	[Tooltip("If current faith is at or above this threshold, player is believed in")]
	public float hateFaithUnitThreshold = 40;

	[Header("Faith units - Commandment effect")]
	[Tooltip("The effect on current faith units when placing a liked commandment")]
	public float likedCommandmentEffect = 10;
	[Tooltip("The effect on current faith units when placing an extremely disliked commandment")]
	public float dislikedCommandmentEffect = -10;

	[Header("Other")]
	[Tooltip("How many commandments are shown in the city popup -> commandment judgement tab?")]
	public int maxCmdsShown = 10;

	/// <summary>
	/// Added each age during a tier three Conviction festival, without monument doubling.
	/// </summary>
	public float monumentFaithIncreasePerAge = 2;
}
