using System;
using System.Collections.Generic;
using ProtoBuf;
using Sylatro;
using UnityEngine;

/// <summary>
/// Which words the god can use. Words outside the word tree's tiers are known from the start; tier
/// words are discovered one by one (bought in the word tree, unlocked by a tech, or given as a
/// start word). Followers do not take up the work of a word that is not yet discovered.
/// </summary>
[DisallowMultipleComponent]
[ProtoContract(AsReferenceDefault = true)]
public class WordDiscovery : MonoBehaviour
{
    public static WordDiscovery instance { get; private set; }

    public event Action<Word> OnWordDiscovered = w => { };

    [ProtoMember(1, OverwriteList = true)]
    public List<Word> discoveredWords = new List<Word>();

    [ProtoMember(2, OverwriteList = true)]
    private List<Word> startWords = new List<Word>();

    private readonly List<Word> validWords = new List<Word>();

    /// <summary>
    /// The word tree's words not yet discovered. The list is rebuilt on each read.
    /// </summary>
    public List<Word> validWordsForDiscovery
    {
        get
        {
            validWords.Clear();
            var wordTree = Values.wordTree;
            foreach (var tier in new[] { wordTree.tier0words, wordTree.tier1words, wordTree.tier2words, wordTree.tier3words })
            {
                foreach (var word in tier)
                {
                    if (!IsWordDiscovered(word) && !validWords.Contains(word)) validWords.Add(word);
                }
            }
            return validWords;
        }
    }

    private void Awake()
    {
        instance = this;

        if (discoveredWords.Count == 0)
        {
            var wordTree = Values.wordTree;
            foreach (var word in WordHelper.AllValidWords)
            {
                if (!wordTree.tier0words.Contains(word) && !wordTree.tier1words.Contains(word)
                    && !wordTree.tier2words.Contains(word) && !wordTree.tier3words.Contains(word))
                {
                    discoveredWords.Add(word);
                }
            }
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public bool IsWordDiscovered(Word word)
    {
        return discoveredWords.Contains(word);
    }

    public void SetWordToDiscovered(Word word, bool isStartWord)
    {
        if (isStartWord) SetWordAsStartWord(word);
        if (IsWordDiscovered(word)) return;

        discoveredWords.Add(word);
        OnWordDiscovered(word);
    }

    public void SetWordAsStartWord(Word word)
    {
        if (!startWords.Contains(word)) startWords.Add(word);
    }

    /// <summary>
    /// Vetoes the work on a resource whose word is not discovered yet. Other vetoes stay as they
    /// are.
    /// </summary>
    public void VetoActions(TaskQueue tasks, Follower follower)
    {
        Veto(Word.Farm, tasks.farm, tasks.buildFarm);
        Veto(Word.Fish, tasks.fishAtSea, tasks.feedFish);
        Veto(Word.Berries, tasks.pickBerries, tasks.plantBerries);
        Veto(Word.Metals, tasks.mineMetal, tasks.buildMetalMine);
        Veto(Word.Gems, tasks.mineGem, tasks.buildGemMine);
        Veto(Word.Gold, tasks.mineGold, tasks.buildGoldMine);
        Veto(Word.Obsidian, tasks.mineObsidian, tasks.buildObsidianMine);
        Veto(Word.Wealth, tasks.trade);
    }

    private void Veto(Word word, params PotentialTask[] tasks)
    {
        if (IsWordDiscovered(word)) return;
        foreach (var task in tasks)
        {
            task.veto = true;
        }
    }
}
