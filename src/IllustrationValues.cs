/*
 * Asset that maps Word and Verb values to sprites through two lists edited in the inspector. Each
 * lookup scans its list from the start.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "IllustrationValues", menuName = "Values/Illustrations")]
public class IllustrationValues : ScriptableObject {
    [System.Serializable]
    public class WordIllustration {
        public Word word;
        public Sprite sprite;
    }
    public List<WordIllustration> wordIllustrations;

    [System.Serializable]
    public class VerbIllustration {
        public Verb verb;
        public Sprite sprite;
    }
    public List<VerbIllustration> verbIllustrations;

    public Sprite GetIllustrationFromWord(Word word) {
        // Returns the sprite of the first matching entry, so a later duplicate entry for the same
        // word is never reached.
        for (int i = 0; i < wordIllustrations.Count; ++i) {
            if (wordIllustrations[i].word == word) {
                return wordIllustrations[i].sprite;
            }
        }
        // No entry matched: the miss is logged with the word upper-cased, and null is returned, so
        // callers get no sprite.
        Debug.LogError(string.Format("the word {0} could not be found in Illustration dictionary",word.ToString().ToUpper()));
        return null;
    }

    public Sprite GetIllustrationFromVerb(Verb verb) {
        // Same search as for words, over the verb list, with the same first-match rule and null on
        // a miss.
        for (int i = 0; i < verbIllustrations.Count; ++i) {
            if (verbIllustrations[i].verb == verb) {
                return verbIllustrations[i].sprite;
            }
        }
        Debug.LogError(string.Format("the verb {0} could not be found in Illustration dictionary", verb.ToString().ToUpper()));
        return null;
    }

}
