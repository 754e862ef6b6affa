/*
 * A ScriptableObject asset that maps verbs to word entries, and each word entry holds a
 * DoctrineNeedsFocus. GetVerbWordFocus is the lookup path. It swaps a negative verb for its
 * contradiction and finds the first VerbFocus for that verb. It then finds the first WordFocus for
 * the word and returns its focus, inverted for negative verbs. It returns null when either the
 * verb or the word is missing.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DoctrineCommandmentLibrary", menuName = "Values/Doctrine Commandment Library", order = 6)]
public class DoctrineCommandmentLibrary : ScriptableObject
{
	public List<VerbFocus> focuses = new List<VerbFocus>();

	//----------------------------------------------------------------------

	public bool ContainsVerb(Verb verb)
	{
		// A linear scan; when verbs are duplicated, the first match wins, as in GetVerbFocus.
		foreach (VerbFocus focus in focuses)
		{
			if (focus.verb == verb)
			{
				return true;
			}
		}
		return false;
	}

	VerbFocus GetVerbFocus(Verb verb)
	{
		foreach (VerbFocus focus in focuses)
		{
			if (focus.verb == verb)
			{
				return focus;
			}
		}
		return null;
	}

	public DoctrineManager.DoctrineNeedsFocus GetVerbWordFocus(Verb verb, Word word)
	{
		// A negative verb is looked up under its contradiction, and the stored focus is inverted
		// through GetNewOpposite, so a single entry covers both forms of the verb.
		bool isNegative = Commandment.VerbIsNegative(verb);
		if (isNegative)
		{
			verb = Commandment.GetContradictionVerb(verb);
		}

		VerbFocus verbFocus = GetVerbFocus(verb);
		if (verbFocus != null)
		{
			var wordFocus = verbFocus.GetWordFocus(word);
			if (wordFocus == null)
				return null;
			else
				return isNegative ? wordFocus.focus.GetNewOpposite() : wordFocus.focus;
		}
		else
		{
			return null;
		}
	}

	//----------------------------------------------------------------------

	[System.Serializable]
	public class VerbFocus
	{
		public string name;
		public Verb verb;
		public List<WordFocus> wordFocuses = new List<WordFocus>();

		public VerbFocus() { }

		/// <summary>
		/// The entry's name defaults to the verb's ToString text; the word constructor does the
		/// same with the word.
		/// </summary>
		public VerbFocus(Verb verb)
		{
			this.verb = verb;
			name = verb.ToString();
		}

		public bool ContainsWord(Word word)
		{
			foreach (WordFocus focus in wordFocuses)
			{
				if (focus.word == word)
				{
					return true;
				}
			}
			return false;
		}

		public WordFocus GetWordFocus(Word word)
		{
			// This returns the first entry whose word matches, or null when there is no match.
			if (ContainsWord(word))
			{
				foreach (WordFocus focus in wordFocuses)
				{
					if (focus.word == word)
					{
						return focus;
					}
				}
				return null;
			}
			else
			{
				return null;
			}
		}
	}

	[System.Serializable]
	public class WordFocus
	{
		public string name;
		[TextArea] public string description;
		public Word word;
		public DoctrineManager.DoctrineNeedsFocus focus = new DoctrineManager.DoctrineNeedsFocus();

		public WordFocus() { }

		public WordFocus(Word word)
		{
			this.word = word;
			name = word.ToString();
		}
	}
}
