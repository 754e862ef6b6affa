/*
 * Tunes word discovery. It holds the priority restored to actions of a newly found word, the
 * tablet overlay and highlight colors, and how many times a word must be found. It also holds the
 * discovery chance per order decision, the resource check radius, and a multiplier for exploring
 * through commandments.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WordDiscoveryValues", menuName = "Values/Word Discovery Values", order = 15)]
public class WordDiscoveryValues : ScriptableObject
{
    [Header("Action Priorities")]
    [Tooltip("The priority we set actions related to a newly discovered word to (to reset them (make them able to happen again))")]
    public float discoveredWordPriority;

	[Header("GUI")]
	[Tooltip("The color of the background overlay for undiscovered words in the Word Tablet")]
    public Color UndiscoveredBackgroundFillColor;
    [Tooltip("The color of the highlight for newly discovered words in the Word Tablet")]
    public Color UndiscoveredHighlightColor;

	[Header("Discovery")]
    [Tooltip("The times a word has to be discovered to be unlocked")]
	public MinMaxInt timesToDiscover = new MinMaxInt(5, 15);
    [Tooltip("The chance that word discover progress will be made when a follower decides orders.")]
    public float discoverChance = 0.5f;
    [Tooltip("The radius that is checked for resources to see if a word is applicable")]
    public int wordResourceCheckRadius = 5;
    [Tooltip("What is the discovery rate multiplier for exploration via commandment?")]
    public float cmdExploreMultiplier = 2f;
}
