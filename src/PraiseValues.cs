/*
 * Maps praise words to follower needs; AddNeedBoostByWord raises the need for the first entry that
 * matches the word.
 */
using TwitchUnity;

[UnityEngine.CreateAssetMenu(fileName = "PraiseValues", menuName = "Values/Praise Values")]
public class PraiseValues : UnityEngine.ScriptableObject
{
    [System.Serializable]
    public struct WordToNeed
    {
        public Word word;
        public Need need;
    }

    public WordToNeed[] wordsToNeeds;

    public void AddNeedBoostByWord(Follower follower, Word word, bool affectedByCmd)
    {
        // not bothering with other components, this is a quick hack

        FollowerNeeds needs = follower.GetComponent<FollowerNeeds>();
        if(!needs)
        {
            UnityEngine.Debug.LogErrorFormat("follower {0} has no FollowerNeedsComponent", follower.CurrentName);
            return;
        }

        // Example: with actionsNeedsMultiplier 2 and noCmdsNeedsMultiplier 0.5, a boost that no
        // command affected adds 1.0 to the need.
        float addAmount = 1.0f * Values.follower.actionsNeedsMultiplier;
        if(!affectedByCmd)
        {
            addAmount *= Values.follower.noCmdsNeedsMultiplier;
        }

        // Only the first matching entry is used; if no entry matches, the error below is logged
        // and no need changes.
        for(int i = 0; i < wordsToNeeds.Length; i++)
        {
            if (wordsToNeeds[i].word == word)
            {
                follower.ModifyNeed(wordsToNeeds[i].need, addAmount);
                return;
            }
        }

        UnityEngine.Debug.LogErrorFormat("Could not find word {0} in praisevalues", word);
    }
}
