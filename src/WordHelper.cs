using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Groups of words that commandments and tasks work through.
/// </summary>
public static class WordHelper
{
    /// <summary>
    /// Every real word: not Unassigned, not the WordMask and not All, which stands for every word
    /// rather than being one.
    /// </summary>
    public static readonly List<Word> AllValidWords = System.Enum.GetValues(typeof(Word)).Cast<Word>()
        .Where(w => w != Word.Unassigned && w != Word.WordMask && w != Word.All).ToList();

    public static readonly List<Word> DangerousAnimals = new List<Word> { Word.Lion, Word.Hyena, Word.Hippo };
    public static readonly List<Word> FriendlyAnimals = new List<Word> { Word.Ostrich, Word.Antelope };
    public static readonly List<Word> Animals = DangerousAnimals.Concat(FriendlyAnimals).ToList();

    public static readonly List<Word> FollowerAges = new List<Word> { Word.Young, Word.MiddleAged, Word.Old };
    public static readonly List<Word> StandardBiomes = new List<Word> { Word.Savannah, Word.Jungle, Word.Desert };

    public static bool WordIsValid(Word word)
    {
        return AllValidWords.Contains(word);
    }
}
