/*
 * Periodically creates random word-to-word and verb-to-verb associations, stores them in two trees
 * keyed by source, shows each new one in a popup and in the association tree UI, and saves its
 * state with protobuf-net. Game code feeds it through AddBaseWord, AddTargetWord, OnVerbUsed and
 * AddActionCount. TimeUpdate first waits out a start delay and then a random timer. When the timer
 * runs out, DoAssociation takes the word path or the verb path, depending on how much room each
 * has left. Commandments read links back through GetAssociationFromWord and
 * GetAssociationFromVerb, and the Remove methods spend influence to wipe all of one source's
 * links.
 */
using UnityEngine;
using System.Collections.Generic;
using Smooth.Pools;

[ProtoBuf.ProtoContract]
public class AssociationList : GameTimeSystem, ITimeUpdate
{
    [ProtoBuf.ProtoContract]
    public class ListWordWrapper
    {
        [ProtoBuf.ProtoMember(1)]
        public List<Word> words = new List<Word>();
    }

    [ProtoBuf.ProtoContract]
    public class ListVerbWrapper
    {
        [ProtoBuf.ProtoMember(1)]
        public List<Verb> verbs = new List<Verb>();
    }

    /// <summary>
    /// Indexes into actionCounter. Count must stay last because it sizes the array, and the array
    /// is saved by position, so inserting or reordering entries shifts loaded counts onto other
    /// actions.
    /// </summary>
    public enum ActionCounter
    {
        MineMetal,
        MineGold,
        MineGems,
        MineObsidian,
        Death,
        PickBerries,
        Fishing,
        Socialising,
        FarmBuilt,
        actionAntelope,
        actionHyena,
        actionOstrich,
        actionHippo,
        actionLion,
        Count
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; other code reaches this component through Instance.
    /// </summary>
    private static AssociationList instance;
    [SerializeField]
    private AssociationListValues values;
    [SerializeField]
    private NewAssociationPopup popup;
    [SerializeField]
    private AssociationTreeUI associationUI;

    [ProtoBuf.ProtoMember(1)]
    private List<Word> baseWords;

    [ProtoBuf.ProtoMember(2)]
    private List<Word> targetWords;

    /// <summary>
    /// OverwriteList makes a loaded array replace the one allocated in Awake instead of being
    /// appended to it.
    /// </summary>
    [ProtoBuf.ProtoMember(3, OverwriteList = true)]
    private int[] actionCounter;

    /// <summary>
    /// Seconds of game time before the association timer starts running; it is saved, so a reload
    /// does not restart the wait.
    /// </summary>
    [ProtoBuf.ProtoMember(7)]
    [SerializeField]
    private float delayBeginningOfGame = 60.0f;

    /// <summary>
    /// Game-time countdown to the next attempt, re-rolled between minMaxAssociationDelay.x and .y
    /// each time it expires.
    /// </summary>
    [ProtoBuf.ProtoMember(4)]
    private float timer;

    [ProtoBuf.ProtoMember(5)]
    private ProtoWrap.Dictionary<Word, ListWordWrapper> associationWordTree;

    [ProtoBuf.ProtoMember(6)]
    private ProtoWrap.Dictionary<Verb, ListVerbWrapper> associationVerbTree;

    /// <summary>
    /// May hold duplicates, which gives often-used verbs a higher chance in TryUsedVerbsFirst.
    /// </summary>
    [ProtoBuf.ProtoMember(8)]
    private List<Verb> recentlyUsedVerbs = new List<Verb>();

    [SerializeField]
    private BoolReference _basicTutorialComplete;

    /// <summary>
    /// Link cap per source word and per source verb; sources that have reached it are skipped when
    /// picking.
    /// </summary>
    const int numAssPerWord = 2;
    const int numAssPerVerb = 2;
    /// <summary>
    /// Total verb-link budget used by GetNumPossibleVerbAssociations.
    /// </summary>
    const int numVerbs = 12;


    public static AssociationList Instance { get { return instance; } }
    public AssociationListValues Values { get { return values; } }
    public List<Word> BaseWords { get { return baseWords; } }
    public List<Word> TargetWords { get { return targetWords; } }
    public int[] ActionsCounter { get { return actionCounter; } }
    public float Timer { get { return timer; } }
    public ProtoWrap.Dictionary <Word, ListWordWrapper> AssociationWordTree { get { return associationWordTree; } }
    public ProtoWrap.Dictionary<Verb, ListVerbWrapper> AssociationVerbTree { get { return associationVerbTree; } }

    private void Awake ()
    {
	    instance = this;
        baseWords = new List<Word>();
        targetWords = new List<Word>();
        associationWordTree = new ProtoWrap.Dictionary<Word, ListWordWrapper>();
        // Creates an empty list for every valid word and verb up front, so later lookups by key
        // find an entry.
        foreach(Word word in WordHelper.AllValidWords)
        {
            associationWordTree.Add(word, new ListWordWrapper());
        }

        associationVerbTree = new ProtoWrap.Dictionary<Verb, ListVerbWrapper>();
        foreach (Verb verb in Enum<Verb>.Values)
        {
            // These three values are skipped, so they never become sources or targets.
            if (verb == Verb.VerbMask || verb == Verb.Unassigned || verb == Verb.DontFlag)
                continue;

            associationVerbTree.Add(verb, new ListVerbWrapper());
        }

        actionCounter = new int[(int)ActionCounter.Count];
        timer = Random.Range(values.minMaxAssociationDelay.x, values.minMaxAssociationDelay.y);
    }

    [ProtoBuf.ProtoBeforeDeserialization]
    void OnDeserialize()
    {
        // Emptied before loading, so the trees hold only the saved entries and not the empty lists
        // created in Awake.
        associationWordTree.Clear();
        associationVerbTree.Clear();
    }

    [ProtoBuf.ProtoAfterDeserialization]
    void OnDeserialized()
    {
        // Runs after all members are restored, so the UI cards match the loaded trees.
        GenerateUIOnLoad();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void TimeUpdate()
    {
        // The start delay is used up first; the association timer does not move until it reaches
        // zero.
        if (delayBeginningOfGame > 0f)
        {
            delayBeginningOfGame -= GameTime.deltaTime;
            return;
        }

        timer -= GameTime.deltaTime;

        if (timer <= 0f)
        {
            timer = Random.Range(values.minMaxAssociationDelay.x, values.minMaxAssociationDelay.y);
            // The timer is re-rolled even when no commandment exists, so the attempt is skipped
            // rather than retried on the next frame.
            if (CommandmentManager.instance.commandments.Count > 0)
                DoAssociation();
        }
    }
    

    //////////////////////////
    /// ADDING & ACTIONS /////
    //////////////////////////

    public void AddBaseWord(Word word)
    {
        // Duplicates are ignored, so repeated calls leave a single entry.
        if (!baseWords.Contains(word))
            baseWords.Add(word);
    }

    public void AddTargetWord(Word word)
    {
        if (!targetWords.Contains(word))
            targetWords.Add(word);
    }

    public void OnVerbUsed(Verb verb)
    {
        recentlyUsedVerbs.Add(verb);
    }


    public void AddActionCount(ActionCounter action)
    {
        // Counters are reset only after a successful word association.
        actionCounter[(int)action]++;
    }

    /// <summary>
    /// Turns action counters that reached their thresholds in values into target words. Desert,
    /// Jungle, Savannah and Overfed also become base words. Counters reset only after a word
    /// association, so a threshold that stays met adds its words again on every call; AddTargetWord
    /// and AddBaseWord drop the duplicates.
    /// </summary>
    private void AddActionWords()
    {
        if (actionCounter[(int)ActionCounter.MineMetal] >= values.actionMineMetal)
        {
            AddTargetWord(Word.Metals);
            AddTargetWord(Word.Desert);
            AddBaseWord(Word.Desert);
        }
        if (actionCounter[(int)ActionCounter.MineGold] >= values.actionMineGold)
            AddTargetWord(Word.Gold);
        if (actionCounter[(int)ActionCounter.MineGems] >= values.actionMineGems)
            AddTargetWord(Word.Gems);
        if (actionCounter[(int)ActionCounter.MineObsidian] >= values.actionMineObsidian)
        {
            AddTargetWord(Word.Obsidian);
            AddTargetWord(Word.Desert);
            AddBaseWord(Word.Desert);
            AddTargetWord(Word.Volcanic);
        }
        if (actionCounter[(int)ActionCounter.Death] >= values.numDeaths)
        {
            AddTargetWord(Word.Death);
            AddTargetWord(Word.Old);
            AddTargetWord(Word.MiddleAged);
            AddTargetWord(Word.Hungry);
        }
        if (actionCounter[(int)ActionCounter.PickBerries] >= values.actionPickBerries)
        {
            AddTargetWord(Word.Berries);
            AddTargetWord(Word.Jungle);
            AddTargetWord(Word.Savannah);
            AddBaseWord(Word.Jungle);
            AddBaseWord(Word.Savannah);
            AddTargetWord(Word.Overfed);
            AddBaseWord(Word.Overfed);
        }
        if (actionCounter[(int)ActionCounter.Fishing] >= values.actionFishing)
        {
            AddTargetWord(Word.Fish);
            AddTargetWord(Word.Ocean);
            AddTargetWord(Word.Coast);
        }
        if (actionCounter[(int)ActionCounter.Socialising] >= values.actionSocialising)
            AddTargetWord(Word.Socialise);
        if (actionCounter[(int)ActionCounter.FarmBuilt] >= values.actionBuildFarm)
        {
            AddTargetWord(Word.Farm);
            AddTargetWord(Word.Overfed);
        }
        if (actionCounter[(int)ActionCounter.actionAntelope] >= values.actionAntelope)
        {
            AddTargetWord(Word.Antelope);
        }
        if (actionCounter[(int)ActionCounter.actionHyena] >= values.actionHyena)
        {
            AddTargetWord(Word.Hyena);
        }
        if (actionCounter[(int)ActionCounter.actionOstrich] >= values.actionOstrich)
        {
            AddTargetWord(Word.Ostrich);
        }
        if (actionCounter[(int)ActionCounter.actionHippo] >= values.actionHippo)
        {
            AddTargetWord(Word.Hippo);
        }
        if (actionCounter[(int)ActionCounter.actionLion] >= values.actionLion)
        {
            AddTargetWord(Word.Lion);
        }
    }


    /////////////////////////////
    /// ACTUAL ASSOCIATIONS /////
    /////////////////////////////


    private void DoAssociation()
    {
        // No association is made while the tutorial option is on and the basic tutorial is
        // unfinished.
        if(Options.Tutorial && !_basicTutorialComplete.Value)
        {
            return;
        }

        int numPossibleWordAssociations = GetNumPossibleWordAssociations();
        // Word room is scaled to 40% and rounded. Example: 2 target words plus 3 base words with 1
        // link each gives 2 + 3*(3-1) = 8, scaled to 3. With 4 verb links made, verb room is 12-4
        // = 8; since 3 > 8 is false, the verb path runs.
        numPossibleWordAssociations = Mathf.RoundToInt(numPossibleWordAssociations * 0.4f);

        int numPossibleVerbAssociations = GetNumPossibleVerbAssociations();

        if(numPossibleWordAssociations > numPossibleVerbAssociations)
            DoWordAssociation();
        else
            DoVerbAssociation();

    }

    private void DoWordAssociation()
    {
        // Thresholds are applied first, so words earned since the last reset join the target list.
        AddActionWords();

        if(targetWords.Count == 0)
        {
            DoVerbAssociation();
            return;
        }
            

        //add associations
        int randIndex = Random.Range(0, targetWords.Count);
        Word toWord = targetWords[randIndex];
        // The target is picked before filtering, because filtering removes base words that are
        // tied to this particular target.
        FilterFilledWords(toWord);

        // If no base word survives the filter, the verb path runs instead, and the target list and
        // counters are kept for the next attempt.
        if(baseWords.Count == 0)
        {
            DoVerbAssociation();
            return;
        }

        randIndex = Random.Range(0, baseWords.Count);
        Word fromWord = baseWords[randIndex];

        AddAssWordToTree(fromWord, toWord);
        string assString = GetStringFromAssociationWord(fromWord, toWord);

        //display
        popup.SetAndShow(fromWord, toWord, assString);
        associationUI.AddWord(fromWord, toWord, assString, true);

        //reset
        baseWords.Clear();
        targetWords.Clear();
        for(int i = 0; i < actionCounter.Length; i++)
            actionCounter[i] = 0;

		TutorialFlags.Set(TutorialFlags.Flag.WordAssociationExists);
    }

    private void DoVerbAssociation()
    {
        // With chanceToAssociateUsedVerbsFirst, recently used verbs get the first try; if that
        // makes no link, the general pick below runs.
        if(Random.Range(0f, 1f) <= values.chanceToAssociateUsedVerbsFirst && TryUsedVerbsFirst())
        {
            return;
        }

        // These lists come from a shared pool and are released on every exit path.
        List<Verb> verbsEligibleFrom = ListPool<Verb>.Instance.Borrow();
        foreach(KeyValuePair<Verb, ListVerbWrapper> verbPair in associationVerbTree)
        {
            // Only verbs still under the per-verb cap can be sources.
            if(verbPair.Value.verbs.Count < numAssPerVerb)
                verbsEligibleFrom.Add(verbPair.Key);
        }

        if(verbsEligibleFrom.Count == 0)
        {
            ListPool<Verb>.Instance.Release(verbsEligibleFrom);
            return;
        }

        Verb fromVerb = verbsEligibleFrom[Random.Range(0, verbsEligibleFrom.Count)];
        List<Verb> verbsEligibleTo = ListPool<Verb>.Instance.Borrow();
        foreach(KeyValuePair<Verb, ListVerbWrapper> verbPair in associationVerbTree)
        {
            verbsEligibleTo.Add(verbPair.Key);
        }

        // The source and the verbs it already links to are removed, so a verb never links to
        // itself or to the same target twice.
        verbsEligibleTo.Remove(fromVerb);
        foreach(Verb verb in associationVerbTree[fromVerb].verbs)
        {
            verbsEligibleTo.Remove(verb);
        }

        // A source that carries DontFlag may not link to another DontFlag verb. The index steps
        // back after each removal so the next element is not skipped.
        if((fromVerb & Verb.DontFlag) == Verb.DontFlag)
        {
            for(int i = 0; i < verbsEligibleTo.Count; i++)
            {
                if((verbsEligibleTo[i] & Verb.DontFlag) == Verb.DontFlag)
                {
                    verbsEligibleTo.RemoveAt(i);
                    i--;
                }
            }
        }
        
        // This list can be empty when every other verb is already linked or excluded; then nothing
        // is stored or shown.
        if(verbsEligibleTo.Count > 0)
        {
            Verb toVerb = verbsEligibleTo[Random.Range(0, verbsEligibleTo.Count)];

            AddAssVerbToTree(fromVerb, toVerb);
            string assString = GetStringFromAssociationVerb(fromVerb, toVerb);

            //display
            popup.SetAndShow(fromVerb, toVerb, assString);
            associationUI.AddVerb(fromVerb, toVerb, assString, true);
        }

		ListPool<Verb>.Instance.Release(verbsEligibleFrom);
		ListPool<Verb>.Instance.Release(verbsEligibleTo);

		TutorialFlags.Set(TutorialFlags.Flag.VerbAssociationExists);
    }

	private bool TryUsedVerbsFirst()
    {
        // Same selection as DoVerbAssociation, except that sources come only from
        // recentlyUsedVerbs.
        List<Verb> verbsEligibleFrom = ListPool<Verb>.Instance.Borrow();
        foreach(Verb verb in recentlyUsedVerbs)
        {
            if(associationVerbTree[verb].verbs.Count < numAssPerVerb)
                verbsEligibleFrom.Add(verb);
        }

        if(verbsEligibleFrom.Count == 0)
        {
            ListPool<Verb>.Instance.Release(verbsEligibleFrom);
            // The recent list is cleared on every path, so each batch of used verbs gets exactly
            // one try.
            recentlyUsedVerbs.Clear();
            return false;
        }

        Verb fromVerb = verbsEligibleFrom[Random.Range(0, verbsEligibleFrom.Count)];
        List<Verb> verbsEligibleTo = ListPool<Verb>.Instance.Borrow();
        foreach(KeyValuePair<Verb, ListVerbWrapper> verbPair in associationVerbTree)
        {
            verbsEligibleTo.Add(verbPair.Key);
        }

        verbsEligibleTo.Remove(fromVerb);
        foreach(Verb verb in associationVerbTree[fromVerb].verbs)
        {
            verbsEligibleTo.Remove(verb);
        }

        if((fromVerb & Verb.DontFlag) == Verb.DontFlag)
        {
            for(int i = 0; i < verbsEligibleTo.Count; i++)
            {
                if((verbsEligibleTo[i] & Verb.DontFlag) == Verb.DontFlag)
                {
                    verbsEligibleTo.RemoveAt(i);
                    i--;
                }
            }
        }
        
        if(verbsEligibleTo.Count > 0)
        {
            Verb toVerb = verbsEligibleTo[Random.Range(0, verbsEligibleTo.Count)];

            AddAssVerbToTree(fromVerb, toVerb);
            string assString = GetStringFromAssociationVerb(fromVerb, toVerb);

            //display
            popup.SetAndShow(fromVerb, toVerb, assString);
            associationUI.AddVerb(fromVerb, toVerb, assString, true);

			ListPool<Verb>.Instance.Release(verbsEligibleFrom);
			ListPool<Verb>.Instance.Release(verbsEligibleTo);

			recentlyUsedVerbs.Clear();
			return true;
        }

		ListPool<Verb>.Instance.Release(verbsEligibleFrom);
		ListPool<Verb>.Instance.Release(verbsEligibleTo);

		recentlyUsedVerbs.Clear();
		return false;
    }

    /// <summary>
    /// Removes base words that equal the target, already have numAssPerWord links, or already link
    /// to the target. It then appends a second copy of each remaining discovered word, so
    /// Random.Range picks discovered words twice as often. Example: base [A, B] with only B
    /// discovered becomes [A, B, B], giving B a 2 in 3 chance.
    /// </summary>
    private void FilterFilledWords(Word toWord)
    {
        for(int j = 0; j < BaseWords.Count; j++)
        {
            Word from = baseWords[j];

            if(from == toWord)
            {
                baseWords.RemoveAt(j);
                j--;
                continue;
            }

            if(associationWordTree[from].words.Count == numAssPerWord)
            {
                baseWords.RemoveAt(j);
                j--;
                continue;
            }

            for(int k = 0; k < associationWordTree[from].words.Count; k++)
            {
                if(associationWordTree[from].words[k] == toWord)
                {
                    baseWords.RemoveAt(j);
                    j--;
                    break;
                }
            }
        }

        WordDiscovery discovery = WordDiscovery.instance;
        // count is captured before the loop, so the appended copies are not visited and copied
        // again.
        for(int count = baseWords.Count, i = 0; i < count; i++)
        {
            if(discovery.IsWordDiscovered(baseWords[i]))
            {
                baseWords.Add(baseWords[i]);
            }
        }
    }

    void AddAssWordToTree(Word wordToBeAssed, Word wordToAss)
    {
        associationWordTree[wordToBeAssed].words.Add(wordToAss);
    }

    void AddAssVerbToTree(Verb verbToBeAssed, Verb verbToAss)
    {
        associationVerbTree[verbToBeAssed].verbs.Add(verbToAss);
    }


    //////////////////////////
    /// GET HELPER STUFF /////
    //////////////////////////

    public bool RemoveVerbAssociation(Verb verb)
    {
        // Needs both a link to remove and enough influence; otherwise nothing changes and the
        // method returns false.
        bool hasAssociations = associationVerbTree[verb].verbs.Count > 0;
        bool hasInfluence = GodCurrency.instance.HasCurrency(Values.removeAssociationInfluenceCost);
        if (hasAssociations && hasInfluence)
        {
            GodCurrency.instance.SpendCurrency(Values.removeAssociationInfluenceCost, true);
            associationVerbTree[verb].verbs.Clear();
            associationUI.RemoveVerbCard(verb);

            //remove verb from any upcoming commandments that have it as next part
            foreach (Commandment c in CommandmentManager.instance.commandments)
            {
                // A commandment whose next change would draw on this verb's now-empty list drops
                // that upcoming change.
                if (c.CurrentFoundation.action == verb && c.GetUpcomingPartToChange == CommandmentFoundation.Part.Action)
                {
                    c.ClearUpcomingAssociation();
                }
            }

            hasAssociations = associationVerbTree[verb].verbs.Count > 0;
            if (!hasAssociations)
            {
                TutorialFlags.Clear(TutorialFlags.Flag.VerbAssociationExists);
            }

            return true;
        }

        return false;
    }

    public bool RemoveWordAssociation(Word word)
    {
        bool hasAssociations = associationWordTree[word].words.Count > 0;
        bool hasInfluence = GodCurrency.instance.HasCurrency(Values.removeAssociationInfluenceCost);
        if (hasAssociations && hasInfluence)
        {
            GodCurrency.instance.SpendCurrency(Values.removeAssociationInfluenceCost, true);
            associationWordTree[word].words.Clear();
            associationUI.RemoveWordCard(word);

            //remove word from any upcoming commandments that have it as an upcoming
            foreach (Commandment c in CommandmentManager.instance.commandments)
            {
                // Matches on whichever part, condition or target, the commandment will change
                // next.
                if ((c.CurrentFoundation.condition == word && c.GetUpcomingPartToChange == CommandmentFoundation.Part.Condition)
                    || (c.CurrentFoundation.target == word && c.GetUpcomingPartToChange == CommandmentFoundation.Part.Target)
                    )
                {
                    c.ClearUpcomingAssociation();
                }
            }

            hasAssociations = associationWordTree[word].words.Count > 0;
            if (!hasAssociations)
            {
                TutorialFlags.Clear(TutorialFlags.Flag.WordAssociationExists);
            }

            return true;
        }

        return false;
    }

    public Word GetAssociationFromWord(Word word)
    {
        // Returns Word.Unassigned when the word has no links; otherwise one of its links at
        // random.
        Word association = Word.Unassigned;
        if(associationWordTree[word].words.Count > 0)
        {
            int length = associationWordTree[word].words.Count;
            association = associationWordTree[word].words[Random.Range(0, length)];
        }
        return association;
    }

    public Verb GetAssociationFromVerb(Verb verb)
    {
        // Returns Verb.Unassigned when the verb has no links; otherwise one of its links at
        // random.
        Verb association = Verb.Unassigned;
        if(associationVerbTree[verb].verbs.Count > 0)
        {
            int length = associationVerbTree[verb].verbs.Count;
            association = associationVerbTree[verb].verbs[Random.Range(0, length)];
        }
        return association;
    }

    private int GetNumPossibleWordAssociations()
    {
        int numAsses = targetWords.Count;
        for(int i = 0; i < BaseWords.Count; i++)
        {
            // Each base word adds 3 minus its current link count on top of the number of target
            // words.
            numAsses += (3 - associationWordTree[BaseWords[i]].words.Count);
        }
        return numAsses;
    }

    private int GetNumPossibleVerbAssociations()
    {
        int count = 0;
        foreach(KeyValuePair<Verb, ListVerbWrapper> verbpair in associationVerbTree)
        {
            count += verbpair.Value.verbs.Count;
        }
        // The result goes below zero once more than 12 verb links exist in total.
        return numVerbs - count;
    }

    private string GetStringFromAssociationWord(Word fromWord, Word toWord)
    {
        // Keys are built from the uppercased enum name; for example, Word.Desert gives
        // ASSOCIATION_START_WORD_DESERT.
        string startPart = string.Format("ASSOCIATION_START_WORD_{0}", fromWord.ToString().ToUpper());
        string endPart = string.Format("ASSOCIATION_END_WORD_{0}", toWord.ToString().ToUpper());
        // The middle phrase is picked at random, so the same link can read differently each time
        // its text is built.
        string middle = values.middleKeys[Random.Range(0, values.middleKeys.Length)];

        return LocalizationUtility.GetTextValue(startPart)
            + " " + LocalizationUtility.GetTextValue(middle)
            + " " + LocalizationUtility.GetTextValue(endPart);
    }

    private string GetStringFromAssociationVerb(Verb fromVerb, Verb toVerb)
    {
        string startPart = string.Format("ASSOCIATION_START_VERB_{0}", fromVerb.ToString().ToUpper());
        string endPart = string.Format("ASSOCIATION_END_VERB_{0}", toVerb.ToString().ToUpper());
        string middle;
        // The middle key depends on DontFlag: a flagged source gives DONTDO, otherwise a flagged
        // target gives DODONT, and if neither is flagged it is DODO.
        if ((fromVerb & Verb.DontFlag) == Verb.DontFlag)
            middle = "ASSOCIATION_MIDDLE_VERB_DONTDO";
        else if ((toVerb & Verb.DontFlag) == Verb.DontFlag)
            middle = "ASSOCIATION_MIDDLE_VERB_DODONT";
        else
            middle = "ASSOCIATION_MIDDLE_VERB_DODO";

        // Only in the DODO case are the start and middle texts joined without a space.
        string spacing = middle == "ASSOCIATION_MIDDLE_VERB_DODO" ? string.Empty : " ";

        return LocalizationUtility.GetTextValue(startPart)
            + spacing + LocalizationUtility.GetTextValue(middle)
            + " " + LocalizationUtility.GetTextValue(endPart);
    }

    private void GenerateUIOnLoad()
    {
        // Rebuilds a card for every stored link and passes false as the last argument, where new
        // links pass true. Word middle phrases are rolled again here.
        foreach (KeyValuePair<Word, ListWordWrapper> pair in associationWordTree)
        {
            foreach (Word word in pair.Value.words)
            {
                string str = GetStringFromAssociationWord(pair.Key, word);
                associationUI.AddWord(pair.Key, word, str, false);
            }
        }

        foreach (KeyValuePair<Verb, ListVerbWrapper> pair in associationVerbTree)
        {
            foreach (Verb verb in pair.Value.verbs)
            {
                string str = GetStringFromAssociationVerb(pair.Key, verb);
                associationUI.AddVerb(pair.Key, verb, str, false);
            }
        }
    }
}
