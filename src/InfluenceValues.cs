/*
 * An asset of tunable influence numbers read through Values: the start amount, per-period income,
 * cap, commandment and condemnation costs, how often the faith-based reward is paid, and each
 * city's contribution by faith.
 */
using UnityEngine;

[CreateAssetMenu(menuName="Values/Influence Values", fileName="InfluenceValues", order=4)]
public class InfluenceValues : ScriptableObject {
	[HideInInspector] public int minAmount;
	public int influenceUndecidedCity = 0;
	[Tooltip("How much influence is awarded each period?")]
	public int periodAmount = 3;
	public int startAmount = 3;
	public int maxAmount = 100;
	[Space]
	public int commandmentCost = 3;
	public int condemnationCost = 2;
	[Space]
	[Tooltip("How often is influence rewarded? This is calculated from faithful/unfaithful cities.")]
	public int periodsPerReward = 4;

	[Space]
	public int influenceFaithfulCity = 1;
	public int influenceFaithlessCity = -1;
}
