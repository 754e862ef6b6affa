/*
 * ScriptableObject asset of tuning values for history-event checks: check intervals in periods,
 * share thresholds as fractions from 0 to 1, and a minimum death count.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "ChronliclerValues", menuName = "Values/Chronlicler Values", order = 14)]
public class ChroniclerValues : ScriptableObject
{
	[Header("History Event - Follower Activity"), Tooltip("At what interval of periods does the follower activity check happen? (1 = every period, 2 = every other period, 10 = every 10th period)")]
	public int followerActivityCheckPeriodInterval = 1;

	/// <summary>
	/// GetHighestAction needs the top task's share to be strictly greater than this: with the
	/// default 0.4, 4 of 10 actions fails and 5 of 10 passes.
	/// </summary>
	[Tooltip("How much representation must an activity have of the total activities in order for it to be relevant! (0.0 = 0%, 1.0 = 100%)")]
	public float followerActivityThreshold = 0.4f;

	[Header("History Event - Follower Death Causes"), Tooltip("At what interval of periods does the follower death check happen? (1 = every period, 2 = every other period, 10 = every 10th period)")]
	public int followerDeathCheckPeriodInterval = 1;

	[Tooltip("How much representation must a cause of death have of the total activities in order for it to be relevant! (0.0 = 0%, 1.0 = 100%)")]
	public float followerDeathPercentageThreshold = 0.4f;

	[Tooltip("How many follower deaths must be on record for it to be relevant")]
	public int followerDeathCountMinimum = 4;

	[Header("Doctrine Dominance"), Tooltip("How much representation must a doctrine have of the total doctines in order for it to be relevant! (0.0 = 0%, 1.0 = 100%)")]
	public float doctrineDominanceTreshold = 0.51f;
}
