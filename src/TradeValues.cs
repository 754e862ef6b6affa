/*
 * A ScriptableObject asset of trade tuning values: the standard amount for each resource, cost
 * multipliers for each feeling, trade-desire settings, spending bounds, the expertise wealth bonus
 * and the limit on active traders.
 */
using UnityEngine;

// This holds the important values that determine how AI acts regarding trade
[CreateAssetMenu(fileName = "TradeValues", menuName = "Values/Trade Values", order = 13)]
public class TradeValues : ScriptableObject
{
	[Header("Standard Trade Amounts")]
	public int standardTradeFood;
	public int standardTradeMetal;
	public int standardTradeGems;
	public int standardTradeGold;
	public int standardTradeObsidian;

	[Header("Diplomacy Trade Effects")]
	public float costMultiplierForHate;
	public float costMultiplierForDislike;
	public float costMultiplierForLike;
	public float costMultiplierForLove;
	public int tradeDesireIncrease;
	public int maxSpendAmount;
	public int minimumSpendAmount;

	[Header("Expertise")]
	[Tooltip("How many percentage points per expertise level to increase wealth from selling.")]
	public float expertiseExtraWealthPerLevel = 0.1f;
	public int minimumDesireToTrade = 50;
	public int maximumTradersActive = 3;
	public int tradeDesireIncreasePerAgeUnderCommandment = 10;
}
