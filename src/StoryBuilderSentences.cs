/*
 * Holds sentence pools edited in the Inspector and builds a story from them, one method per story
 * section, each picking a random entry from the pool that matches flags in a StoryData. Methods
 * that choose a gloomy variant add one to the shared StoryBuilder.numNegative counter. GetHeader
 * compares that counter to per-pace thresholds, so the header's tone depends on which sentences
 * were chosen before it is requested. Several methods return text already prefixed with two
 * newlines, so a caller can append it directly. Every pool a branch indexes must be non-empty,
 * since Random.Range(0, 0) returns 0 and indexing an empty array throws.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class StoryBuilderSentences : ScriptableObject
{
    [Header("HEADER GENERATION SETTINGS")]
    public int earlyNumNegSentencesForNegHeader;
    public int midNumNegSentencesForNegHeader;
    public int lateNumNegSentencesForNegHeader;

    /// <summary>
    /// GetHeader draws from exactly one of these six pools per call, chosen by pace and by the
    /// negative counter.
    /// </summary>
    [Header("HEADER SENTENCES (Always Happens)")]
    [TextArea]
    public string[] earlyPositiveHeaderSentances;
    [TextArea]
    public string[] midPositiveHeaderSentances;
    [TextArea]
    public string[] latePositiveHeaderSentances;

    [TextArea]
    public string[] earlyNegativeHeaderSentances;
    [TextArea]
    public string[] midNegativeHeaderSentances;
    [TextArea]
    public string[] lateNegativeHeaderSentances;

    /// <summary>
    /// GetStartLocationFromType chooses among these by start tile type; the jungle pool serves both
    /// Jungle and DryJungle tiles.
    /// </summary>
    [Header("LOCATION (Always Happens)")]
    [TextArea]
    public string[] jungleSentances;
    [TextArea]
    public string[] desertSentances;
    [TextArea]
    public string[] savannahSentances;
    [TextArea]
    public string[] volcanicSentances;

    /// <summary>
    /// GetEvent1Sentence chooses between the commandment pools by commandment count, and a
    /// rename-follower sentence can take precedence.
    /// </summary>
    [Header("EVENT 1 (Always Happens)")]
    [TextArea]
    public string[] commandmentLowSentances;
    [TextArea]
    public string[] commandmentHighSentances;
    [TextArea]
    public string[] renameFollowerSentences;
    [TextArea]
    public string[] renameCitySentences;

    /// <summary>
    /// Event 2 pools are chosen first by faith level (high or low) and then by advisor visit level.
    /// The plain high and low pools cover the case where neither visit flag is set.
    /// </summary>
    [Header("EVENT 2 (only on high or low faith)")]
    [TextArea]
    public string[] highFaithSentences;
    [TextArea]
    public string[] highFaithHighAdviceSentences;
    [TextArea]
    public string[] highFaithLowAdviceSentences;

    [TextArea]
    public string[] lowFaithSentences;
    [TextArea]
    public string[] lowFaithLowAdviceSentences;
    [TextArea]
    public string[] lowFaithHighAdviceSentences;

    /// <summary>
    /// Event 3 pools hold war sentences for many wars overall or within a short span, plus one pool
    /// per cause of death for a burst of same-cause deaths within a short span.
    /// </summary>
    [Header("EVENT 3 (only on high occurence)")]
    [TextArea]
    public string[] highWarPlaythroughSentences;
    [TextArea]
    public string[] highWarShortPeriodSentences;
    [TextArea]
    public string[] killedStarvationShortPeriodSentences;
    [TextArea]
    public string[] killedAnimalsShortPeriodSentences;
    [TextArea]
    public string[] killedAgeShortPeriodSentences;
    [TextArea]
    public string[] killedCannibalShortPeriodSentences;
    [TextArea]
    public string[] killedWarShortPeriodSentences;
    [TextArea]
    public string[] killedFollowerShortPeriodSentences;

    /// <summary>
    /// Event 4 entries pass through string.Format. The plain pools fill {0} with the need, and the
    /// frustration pools fill {0} with the need and {1} with the most frustrating need, so any
    /// literal brace in an entry must be doubled.
    /// </summary>
    [Header("EVENT 4 (only on high/low needs care)")]
    [TextArea]
    public string[] needCareSentences;
    [TextArea]
    public string[] needCareFrustrationSentences;

    [TextArea]
    public string[] needUncareSentences;
    [TextArea]
    public string[] needUncareFrustrationSentences;

    /// <summary>
    /// When every tech was unlocked, GetEvent5Sentence uses allTechingsSentences in place of the
    /// candidate tech sentence.
    /// </summary>
    [Header("EVENT 5 (low prio but atleast 1 always happen if we try)")]
    [TextArea]
    public string[] allTechingsSentences;
    [TextArea]
    public string[] lowTechingsSentences;

    /// <summary>
    /// One pool per AllTechMinors value that GetEvent5Sentence checks.
    /// </summary>
    [Header("minor tech bonuses")]
    [TextArea]
    public string[] metalHarvestersSentences;
    [TextArea]
    public string[] berryPickersSentences;
    [TextArea]
    public string[] feedAnimalsSentences;
    [TextArea]
    public string[] huntingMetalCostSentences;
    [TextArea]
    public string[] walkingStaminaCostSentences;
    [TextArea]
    public string[] fertilitySentences;
    [TextArea]
    public string[] faithLikedCommandmentSentences;
    [TextArea]
    public string[] buildCityCostSentences;
    [TextArea]
    public string[] buildSpeedSentences;

    /// <summary>
    /// GetEvent5Sentence opens its paragraph with one of these, chosen by the dominant food
    /// collector type.
    /// </summary>
    [Header("Food Collectors")]
    [TextArea]
    public string[] gathererSentences;
    [TextArea]
    public string[] farmerSentences;
    [TextArea]
    public string[] hunterSentences;
    [TextArea]
    public string[] fisherSentences;

    /// <summary>
    /// GetEvent5Sentence adds these as candidates alongside the minor tech sentence; picking a
    /// low-monument entry counts as negative.
    /// </summary>
    [Header("Misc")]
    [TextArea]
    public string[] lowMonumentsSentences;
    [TextArea]
    public string[] highMonumentsSentences;
    [TextArea]
    public string[] allianceSentences;

    /// <summary>
    /// GetMostCommonDeathSentence uses one pool per CauseOfDeath it handles.
    /// </summary>
    [Header("COMMON DEATHS")]
    [TextArea]
    public string[] commonDeathStarvationSentences;
    [TextArea]
    public string[] commonDeathOldAgeSentences;
    [TextArea]
    public string[] commonDeathAnimalSentences;
    [TextArea]
    public string[] commonDeathCannibalSentences;
    [TextArea]
    public string[] commonDeathFollowerSentences;
    [TextArea]
    public string[] commonDeathWarSentences;

    /// <summary>
    /// Used instead of any death sentence when the player gave up.
    /// </summary>
    [Header("GAVE UP")]
    [TextArea]
    public string[] giveUpSentences;

    /// <summary>
    /// Each part 1 entry is a format string whose {0} receives a length phrase picked by pace; a
    /// part 2 entry follows it after one space.
    /// </summary>
    [Header("OUTRO (always happen)")]
    [TextArea]
    public string[] outroPart1Sentences;
    [TextArea]
    public string[] outroPart2Sentences;

    /// <summary>
    /// Returns a header for the pace, choosing the negative pool when StoryBuilder.numNegative is
    /// at or above that pace's threshold. Example: at Mid pace with the counter at 2 and
    /// midNumNegSentencesForNegHeader at 2, the result is a mid negative header, while a counter of
    /// 1 gives a positive one. A pace other than Early, Mid or Late yields an empty string.
    /// </summary>
    public string GetHeader(StoryData data)
    {
        if (data.gamePace == GamePacing.Early)
        {
            if(StoryBuilder.numNegative >= earlyNumNegSentencesForNegHeader)
            {
                return earlyNegativeHeaderSentances[Random.Range(0, earlyNegativeHeaderSentances.Length)];
            }else
            {
                return earlyPositiveHeaderSentances[Random.Range(0, earlyPositiveHeaderSentances.Length)];
            }
        }
        else if(data.gamePace == GamePacing.Mid)
        {
            if (StoryBuilder.numNegative >= midNumNegSentencesForNegHeader)
            {
                return midNegativeHeaderSentances[Random.Range(0, midNegativeHeaderSentances.Length)];
            }
            else
            {
                return midPositiveHeaderSentances[Random.Range(0, midPositiveHeaderSentances.Length)];
            }
        }
        else if(data.gamePace == GamePacing.Late)
        {
            if (StoryBuilder.numNegative >= lateNumNegSentencesForNegHeader)
            {
                return lateNegativeHeaderSentances[Random.Range(0, lateNegativeHeaderSentances.Length)];
            }
            else
            {
                return latePositiveHeaderSentances[Random.Range(0, latePositiveHeaderSentances.Length)];
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Maps the start tile type to a location sentence. Any other tile type logs an error and
    /// returns an empty string, so the story then has no location line.
    /// </summary>
    public string GetStartLocationFromType(Tile.Type type)
    {
        if(type == Tile.Type.Desert)
        {
            return desertSentances[Random.Range(0, desertSentances.Length)];
        }
        else if(type == Tile.Type.Volcanic)
        {
            return volcanicSentances[Random.Range(0, volcanicSentances.Length)];
        }
        else if(type == Tile.Type.Savannah)
        {
            return savannahSentances[Random.Range(0, savannahSentances.Length)];
        }
        else if(type == Tile.Type.Jungle || type == Tile.Type.DryJungle)
        {
            return jungleSentances[Random.Range(0, jungleSentances.Length)];
        }

        Debug.LogErrorFormat("Could not find a start location sentence for type {0}", type);
        return string.Empty;
    }

    /// <summary>
    /// The length phrase depends on pace, and any pace other than Early or Mid counts as long. It
    /// is substituted into the part 1 entry's {0}, then part 2 follows after a space, with two
    /// newlines in front of the whole outro.
    /// </summary>
    public string GetOutroFromGamePace(GamePacing pace)
    {
        string lengthString = pace == GamePacing.Early ? "[brief|short]" : pace == GamePacing.Mid ? "of moderate length" : "[lengthy|long]";
        string part1 = string.Format(outroPart1Sentences[Random.Range(0, outroPart1Sentences.Length)], lengthString);
        return string.Format("\n\n{0} {1}", part1, outroPart2Sentences[Random.Range(0, outroPart2Sentences.Length)]);
    }

    /// <summary>
    /// With many renamed followers, a coin flip (Random.Range(0, 2) gives 0 or 1) returns a rename
    /// sentence half the time; otherwise the commandment count decides. Only the low-commandment
    /// branch counts as negative, so a rename sentence never adds to the counter.
    /// </summary>
    public string GetEvent1Sentence(StoryData data)
    {
        if(data.highRenamedfollowers)
        {
            int rand = Random.Range(0, 2);
            if(rand == 0)
            {
                return renameFollowerSentences[Random.Range(0, renameFollowerSentences.Length)];
            }
        }

        if(data.highCommandments)
        {
            return commandmentHighSentances[Random.Range(0, commandmentHighSentances.Length)];
        }
        StoryBuilder.numNegative += 1;
        return commandmentLowSentances[Random.Range(0, commandmentLowSentances.Length)];
    }

    /// <summary>
    /// High faith is checked before low faith, and high advisor visits before low visits, so when
    /// both flags of a pair are set the first one wins. Only low faith adds to the negative
    /// counter, once, whatever advice branch follows. With neither faith flag set the event is
    /// skipped and returns an empty string.
    /// </summary>
    public string GetEvent2Sentence(StoryData data)
    {
        if(data.highFaith)
        {
            if(data.highAdvisorVisits)
            {
                return highFaithHighAdviceSentences[Random.Range(0, highFaithHighAdviceSentences.Length)];
            }else if(data.lowAdviceVisits)
            {
                return highFaithLowAdviceSentences[Random.Range(0, highFaithLowAdviceSentences.Length)];
            }
            return highFaithSentences[Random.Range(0, highFaithSentences.Length)];
        }
        else if(data.lowFaith)
        {
            StoryBuilder.numNegative += 1;

            if(data.highAdvisorVisits)
            {
                return lowFaithHighAdviceSentences[Random.Range(0, lowFaithHighAdviceSentences.Length)];
            }else if(data.lowAdviceVisits)
            {
                return lowFaithLowAdviceSentences[Random.Range(0, lowFaithLowAdviceSentences.Length)];
            }

            return lowFaithSentences[Random.Range(0, lowFaithSentences.Length)];
        }

        return string.Empty;
    }

    /// <summary>
    /// Priority order: first a short burst of wars, then many wars over the whole playthrough, then
    /// a burst of same-cause deaths.
    /// </summary>
    public string GetEvent3Sentence(StoryData data)
    {
        if (data.highWarsShortTime)
        {
            //war wins in short period
            return string.Format("\n\n{0}", highWarShortPeriodSentences[Random.Range(0, highWarShortPeriodSentences.Length)]);
        }
        else
        {
            //check for both -> early game, war wins in early game
            //however if check just war wins typically occur early. This leads it to always be picked. So, we need a rand chance.
            //if highwar if war wins in early game
            int early = 999;
            if(data.highWars && data.highDeathSameTypeShortTime)
            {
                early = Random.Range(0, 2);
            }

            // Read as highWars && (early is 0 or 999). Trace: many wars with no death burst keep
            // 999 and always return the war sentence; with both flags set, a flip of 1 skips ahead
            // to the death sentence.
            if(data.highWars && early == 0 || data.highWars && early == 999)
            {
                return string.Format("\n\n{0}", highWarPlaythroughSentences[Random.Range(0, highWarPlaythroughSentences.Length)]);
            }

            //most common cause of death
            if (data.highDeathSameTypeShortTime)
            {
                // The count rises before the cause is matched, so it also rises when the
                // short-time cause has no pool here and the method returns an empty string.
                StoryBuilder.numNegative += 1;

                if (data.highestCauseOfDeathShortTime == CauseOfDeath.OldAge)
                {
                    return string.Format("\n\n{0}", killedAgeShortPeriodSentences[Random.Range(0, killedAgeShortPeriodSentences.Length)]);
                }else if(data.highestCauseOfDeathShortTime == CauseOfDeath.NoFood)
                {
                    return string.Format("\n\n{0}", killedStarvationShortPeriodSentences[Random.Range(0, killedStarvationShortPeriodSentences.Length)]);
                }
                else if (data.highestCauseOfDeathShortTime == CauseOfDeath.Cannibalized)
                {
                    return string.Format("\n\n{0}", killedCannibalShortPeriodSentences[Random.Range(0, killedCannibalShortPeriodSentences.Length)]);
                }
                else if (data.highestCauseOfDeathShortTime == CauseOfDeath.KilledByLion)
                {
                    return string.Format("\n\n{0}", killedAnimalsShortPeriodSentences[Random.Range(0, killedAnimalsShortPeriodSentences.Length)]);
                }
                else if (data.highestCauseOfDeathShortTime == CauseOfDeath.KilledByFollower)
                {
                    return string.Format("\n\n{0}", killedFollowerShortPeriodSentences[Random.Range(0, killedFollowerShortPeriodSentences.Length)]);
                }
                else if (data.highestCauseOfDeathShortTime == CauseOfDeath.KilledByWar)
                {
                    return string.Format("\n\n{0}", killedWarShortPeriodSentences[Random.Range(0, killedWarShortPeriodSentences.Length)]);
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Cared-for needs take precedence over neglected ones. In the cared-for branch only high
    /// frustration counts as negative, while in the neglected branch the counter rises in either
    /// case. With neither flag set the event is skipped.
    /// </summary>
    public string GetEvent4Sentence(StoryData data)
    {
        if(data.needsCaredFor)
        {
            if(data.highFrustration)
            {
                StoryBuilder.numNegative += 1;

                //frustration sentence
                return string.Format("\n\n{0}", string.Format(needCareFrustrationSentences[Random.Range(0, needCareFrustrationSentences.Length)], data.mostCaredNeed, data.highestFrustrationNeed));

            }else
            {
                //regular care full sentence
                return string.Format("\n\n{0}", string.Format(needCareSentences[Random.Range(0, needCareSentences.Length)], data.mostCaredNeed));
            }
        }else if(data.needsNotCaredFor)
        {
            StoryBuilder.numNegative += 1;

            if (data.highFrustration)
            {
                //frustration sentence
                return string.Format("\n\n{0}", string.Format(needUncareFrustrationSentences[Random.Range(0, needUncareFrustrationSentences.Length)], data.leastCaredNeed, data.highestFrustrationNeed));
            }
            else
            {
                //regular care full sentence
                return string.Format("\n\n{0}", string.Format(needUncareSentences[Random.Range(0, needUncareSentences.Length)], data.leastCaredNeed));
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds one paragraph. It starts with a food collector sentence, or none if the type matches
    /// no branch. Then comes either the all-techs sentence, appended with no separator, or one
    /// sentence taken from a candidate list and joined with a space.
    /// </summary>
    public string GetEvent5Sentence(StoryData data)
    {
        string output = "\n\n";
        if(data.highestFoodCollectorType == FoodCollectorType.Farmer)
        {
            output += farmerSentences[Random.Range(0, farmerSentences.Length)];
        }else if(data.highestFoodCollectorType == FoodCollectorType.Hunters)
        {
            output += hunterSentences[Random.Range(0, hunterSentences.Length)];
        }else if(data.highestFoodCollectorType == FoodCollectorType.Gatherers)
        {
            output += gathererSentences[Random.Range(0, gathererSentences.Length)];
        }else if(data.highestFoodCollectorType == FoodCollectorType.Fisherman)
        {
            output += fisherSentences[Random.Range(0, fisherSentences.Length)];
        }

        if(data.unlockedAllTechs)
        {
            output += allTechingsSentences[Random.Range(0, allTechingsSentences.Length)];
            return output;
        }else
        {
            // Candidates are a low-tech sentence (only in Late games with under 40 percent of
            // techs unlocked), at most one minor-focus sentence, at most one monument sentence,
            // and an alliance sentence when alliances were high.
            List<string> techSentences = new List<string>();

            if(data.gamePace == GamePacing.Late)
            {
                if (data.unlockedUnder40PercentTechs)
                {
                    techSentences.Add(lowTechingsSentences[Random.Range(0, lowTechingsSentences.Length)]);
                }
            }
            if (data.highestMinorFocus == AllTechMinors.BerryYield)
            {
                techSentences.Add(berryPickersSentences[Random.Range(0, berryPickersSentences.Length)]);
            }
            else if (data.highestMinorFocus == AllTechMinors.BuildSpeed)
            {
                techSentences.Add(buildSpeedSentences[Random.Range(0, buildSpeedSentences.Length)]);
            }
            else if (data.highestMinorFocus == AllTechMinors.FaithIncrease)
            {
                techSentences.Add(faithLikedCommandmentSentences[Random.Range(0, faithLikedCommandmentSentences.Length)]);
            }
            else if (data.highestMinorFocus == AllTechMinors.FertilityIncrease)
            {
                techSentences.Add(fertilitySentences[Random.Range(0, fertilitySentences.Length)]);
            }
            else if (data.highestMinorFocus == AllTechMinors.FoodCostFeedingAnimals)
            {
                techSentences.Add(feedAnimalsSentences[Random.Range(0, feedAnimalsSentences.Length)]);
            }
            else if (data.highestMinorFocus == AllTechMinors.MetalCostFoundingCities)
            {
                techSentences.Add(buildCityCostSentences[Random.Range(0, buildCityCostSentences.Length)]);
            }
            else if (data.highestMinorFocus == AllTechMinors.MetalCostHunting)
            {
                techSentences.Add(huntingMetalCostSentences[Random.Range(0, huntingMetalCostSentences.Length)]);
            }
            else if (data.highestMinorFocus == AllTechMinors.MetalYield)
            {
                techSentences.Add(metalHarvestersSentences[Random.Range(0, metalHarvestersSentences.Length)]);
            }
            else if (data.highestMinorFocus == AllTechMinors.StaminaCostWalking)
            {
                techSentences.Add(walkingStaminaCostSentences[Random.Range(0, walkingStaminaCostSentences.Length)]);
            }

            // Stays empty unless the low-monument branch runs, where it records that entry's text
            // so the pick below can be recognised as the negative one.
            string monumentSentence = string.Empty;
            if(data.highMonuments)
            {
                techSentences.Add(highMonumentsSentences[Random.Range(0, highMonumentsSentences.Length)]);
            }else if(data.hadMonument)
            {
                techSentences.Add(lowMonumentsSentences[Random.Range(0, lowMonumentsSentences.Length)]);
                monumentSentence = techSentences.Last();
            }

            if(data.highAlliances)
            {
                techSentences.Add(allianceSentences[Random.Range(0, allianceSentences.Length)]);
            }

            string randTechSentence = techSentences.RandomEntry();
            // Only a picked low-monument sentence counts as negative; high-monument, alliance and
            // tech sentences do not.
            if(randTechSentence == monumentSentence)
            {
                StoryBuilder.numNegative += 1;
            }

            output += string.Format(" {0}", randTechSentence);
            return output;
        }
    }

    /// <summary>
    /// Giving up overrides the cause of death and counts as negative. Otherwise every cause except
    /// OldAge adds to the counter, including a cause with no pool here, for which the result is an
    /// empty string.
    /// </summary>
    public string GetMostCommonDeathSentence(StoryData data)
    {
        if(data.gaveUp)
        {
            StoryBuilder.numNegative += 1;
            return string.Format("\n\n{0}", giveUpSentences[Random.Range(0, giveUpSentences.Length)]);
        }

        if (data.mostCommonCauseOfDeath != CauseOfDeath.OldAge)
        {
            StoryBuilder.numNegative += 1;
        }

        if(data.mostCommonCauseOfDeath == CauseOfDeath.Cannibalized)
        {
            return string.Format("\n\n{0}", commonDeathCannibalSentences[Random.Range(0, commonDeathCannibalSentences.Length)]);
        }else if(data.mostCommonCauseOfDeath == CauseOfDeath.KilledByFollower)
        {
            return string.Format("\n\n{0}", commonDeathFollowerSentences[Random.Range(0, commonDeathFollowerSentences.Length)]);
        }else if(data.mostCommonCauseOfDeath == CauseOfDeath.KilledByLion)
        {
            return string.Format("\n\n{0}", commonDeathAnimalSentences[Random.Range(0, commonDeathAnimalSentences.Length)]);
        }else if(data.mostCommonCauseOfDeath == CauseOfDeath.KilledByWar)
        {
            return string.Format("\n\n{0}", commonDeathWarSentences[Random.Range(0, commonDeathWarSentences.Length)]);
        }else if(data.mostCommonCauseOfDeath == CauseOfDeath.NoFood)
        {
            return string.Format("\n\n{0}", commonDeathStarvationSentences[Random.Range(0, commonDeathStarvationSentences.Length)]);
        }else if(data.mostCommonCauseOfDeath == CauseOfDeath.OldAge)
        {
            return string.Format("\n\n{0}", commonDeathOldAgeSentences[Random.Range(0, commonDeathOldAgeSentences.Length)]);
        }

        return string.Empty;
    }
}
