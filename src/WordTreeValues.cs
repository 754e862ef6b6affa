/*
 * Holds the cost for each word tier and the word lists for tiers 0 to 3. The static helpers look a
 * word up in the lists of Values.wordTree, not in this instance, and turn its tier into a cost.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "WordTreeValues", menuName = "Values/Word Tree Values", order = 21)]
public class WordTreeValues : ScriptableObject
{
    [Header("Costs")]
    public float randomCostMultiplier = .5f;
	public int tier0Cost = 5;
    public int tier1Cost = 15;
    public int tier2Cost = 30;
    public int tier3Cost = 60;

	[Header("Word tiers")]
	public List<Word> tier0words = new List<Word>();
    public List<Word> tier1words = new List<Word>();
    public List<Word> tier2words = new List<Word>();
    public List<Word> tier3words = new List<Word> ();

    #region HELPER METHODS
    public static int GetWordTier(Word word)
    {
        WordTreeValues wTreeVal = Values.wordTree;

		// The lists are checked in order from 0 to 3, so a word that appears in two lists gets the
		// lower tier.
		if (wTreeVal.tier0words.Contains(word)) {
			return 0;
		}
        if (wTreeVal.tier1words.Contains(word))
        {
            return 1;
        }
        else if (wTreeVal.tier2words.Contains(word))
        {
            return 2;
        }
        else if (wTreeVal.tier3words.Contains(word))
        {
            return 3;
        }

        Debug.LogErrorFormat("Word: {0} not implemented in GetWordTier", word);
        // int.MinValue marks a word that is in no list; GetCostOfWord falls through every tier
        // check for it and returns int.MaxValue.
        return int.MinValue;
    }

    public static int GetCostOfWord(Word word)
    {
        WordTreeValues wTreeVal = Values.wordTree;
        // The tier picks the cost field: a tier 2 word costs tier2Cost, which is 30 by default.
        int tier = GetWordTier(word);

		if (tier == 0) {
			return wTreeVal.tier0Cost;
		}
        if (tier == 1)
        {
            return wTreeVal.tier1Cost;
        }
        else if (tier == 2)
        {
            return wTreeVal.tier2Cost;
        }
        else if (tier == 3)
        {
            return wTreeVal.tier3Cost;
        }

        return int.MaxValue;
    }
    #endregion
}
