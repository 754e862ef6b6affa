/*
 * Builds the end-of-game story text. The settings turn statistics into StoryData, which is kept in
 * the static _data, the sentence sources pick templates from it, and each bracketed choice in a
 * template is resolved at random. GenerateHeader reads only _data, so it describes the last
 * generated story.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public static class StoryBuilder
{
    public static StoryData _data;


    /// <summary>
    /// Matches choices such as "[big|small|old]", capturing each option. Whitespace in the pattern
    /// is ignored, and options cannot contain '|' or ']'.
    /// </summary>
    private static Regex        _regex     = new Regex(@"\[ (\|? (?<option>[^]|]+) )+ \]", RegexOptions.IgnorePatternWhitespace);
    public static  int          numNegative = 0;

    public static string GenerateHeader(StoryBuilderSentences sentences, StatisticsData statistics) => sentences.GetHeader(_data);

    public static string GenerateStory(StoryBuilderSettings settings, StoryBuilderSentences sentences, StatisticsData statistics)
    {
        _data = settings.GetStoryDataFromStatistics(statistics);
        numNegative = 0;
        string startLocation = RandomizeSentence(sentences.GetStartLocationFromType(_data.startLocation));
        string event1Sentence = RandomizeSentence(sentences.GetEvent1Sentence(_data));
        string event2Sentence = "";
        string event3Sentence = "";
        string event4Sentence = "";
        string event5Sentence = "";
        string deathSentence = RandomizeSentence(sentences.GetMostCommonDeathSentence(_data));
        string outro = RandomizeSentence(sentences.GetOutroFromGamePace(_data.gamePace));

        int targetNumberOfSentences = _data.numTargetSentences;
        // Starts at 1 to count the first event sentence. Events 2–4 are tried only while below the
        // target, and empty ones do not count. With a target of 3 and event 2 empty, events 3 and
        // 4 are used and event 5 is skipped.
        int currentNumberOfSentences = 1;
        if (currentNumberOfSentences < targetNumberOfSentences)
        {
            event2Sentence = RandomizeSentence(sentences.GetEvent2Sentence(_data));
            if (event2Sentence != "")
            {
                currentNumberOfSentences++;
            }
        }
        if (currentNumberOfSentences < targetNumberOfSentences)
        {
            event3Sentence = RandomizeSentence(sentences.GetEvent3Sentence(_data));
            if (event3Sentence != "")
            {
                currentNumberOfSentences++;
            }
        }
        if (currentNumberOfSentences < targetNumberOfSentences)
        {
            event4Sentence = RandomizeSentence(sentences.GetEvent4Sentence(_data));
            if (event4Sentence != "")
            {
                currentNumberOfSentences++;
            }
        }
        if (currentNumberOfSentences < targetNumberOfSentences)
        {
            event5Sentence = RandomizeSentence(sentences.GetEvent5Sentence(_data));
        }
        
        // Slots left empty still leave their separating spaces in the result.
        return string.Format("{0} {1} {2} {3} {4} {5} {6} {7}", startLocation, event1Sentence, event2Sentence, event3Sentence, event4Sentence, event5Sentence, deathSentence, outro);
    }

    private static string RandomizeSentence(string sentence)
    {
        return _regex.Replace(sentence, GetRandomOption);
    }

    private static string GetRandomOption(Match match)
    {
        CaptureCollection options = match.Groups["option"].Captures;
        // The upper bound of the integer Range is exclusive, so each option has an equal chance.
        return options[Random.Range(0, options.Count)].Value;
    }
}
