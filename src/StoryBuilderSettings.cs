/*
 * Turns a StatisticsData record into the StoryData flags that StoryBuilderSentences reads.
 * RequirementMet compares most counts against one of three Inspector thresholds, the one for the
 * game's pace. A few flags come from ratios or from direct copies instead. The result also sets
 * how many sentences the story targets for that pace.
 */
using UnityEngine;

[CreateAssetMenu]
public class StoryBuilderSettings : ScriptableObject
{
    /// <summary>
    /// Each pace group holds the same thresholds. Fields are matched to a pace by the arguments of
    /// each RequirementMet call, not by their position in the group.
    /// </summary>
    [Header("EARLY GAME SETTINGS")]
    public int earlyHighCommandmentsThreshold;
    public int earlyHighMonumentsThreshold;
    public int earlyHighCondemsThreshold;
    public int earlyHighWarsThreshold;
    public int earlyHighAlliancesThreshold;
    public int earlyHighRenamedFollowersThreshold;
    public int earlyHighRenamedCitiesThreshold;
    public int earlyHighAdviceListnedToThreshold;
    public int earlyHighAdvisorVisitsThreshold;
    public int earlyLowAdviceVisitsThreshold;

    /// <summary>
    /// Half-cycle thresholds drive the short-time flags that Event 3 uses.
    /// </summary>
    public int earlyHighWarsHalfCycleThreshold;
    public int earlyHighDeathsCauseHalfCycleThreshold;

    /// <summary>
    /// Need thresholds compare point totals: cared-for is met at or above its threshold,
    /// not-cared-for at or below.
    /// </summary>
    public int earlyNeedsCaredForThreshold;
    public int earlyNeedsNotCaredForThreshold;
    public int earlyHighFrustrationsThreshold;

    [Header("MID GAME SETTINGS")]
    public int midHighCommandmentsThreshold;
    public int midHighMonumentsThreshold;
    public int midHighCondemsThreshold;
    public int midHighWarsThreshold;
    public int midHighAlliancesThreshold;
    public int midHighRenamedFollowersThreshold;
    public int midHighRenamedCitiesThreshold;
    public int midHighAdviceListnedToThreshold;
    public int midHighAdvisorVisitsThreshold;
    public int midLowAdviceVisitsThreshold;

    public int midHighWarsHalfCycleThreshold;
    public int midHighDeathsCauseHalfCycleThreshold;
    public int midNeedsCaredForThreshold;
    public int midNeedsNotCaredForThreshold;
    public int midHighFrustrationsThreshold;

    [Header("LATE GAME SETTINGS")]
    public int lateHighCommandmentsThreshold;
    public int lateHighMonumentsThreshold;
    public int lateHighCondemsThreshold;
    public int lateHighWarsThreshold;
    public int lateHighAlliancesThreshold;
    public int lateHighRenamedFollowersThreshold;
    public int lateHighRenamedCitiesThreshold;
    public int lateHighAdviceListnedToThreshold;
    public int lateLowAdviceVisitsThreshold;
    public int lateHighAdvisorVisitsThreshold;

    public int lateHighWarsHalfCycleThreshold;
    public int lateHighDeathsCauseHalfCycleThreshold;
    public int lateNeedsCaredForThreshold;
    public int lateNeedsNotCaredForThreshold;
    public int lateHighFrustrationsThreshold;


    public StoryData GetStoryDataFromStatistics(StatisticsData data)
    {
        StoryData output = new StoryData();
        GamePacing pace = data.gamePace;

        // Every count here is tested at-or-above unless trueIfBelow is passed. Example: at Mid
        // pace, a warCount of 3 with midHighWarsThreshold at 3 sets highWars.
        output.highCommandments = RequirementMet(data.commandmentCount, earlyHighCommandmentsThreshold, midHighCommandmentsThreshold, lateHighCommandmentsThreshold, pace);
        output.highMonuments = RequirementMet(data.monumentCount, earlyHighMonumentsThreshold, midHighMonumentsThreshold, lateHighMonumentsThreshold, pace);
        output.highCondems = RequirementMet(data.condemnationCount, earlyHighCondemsThreshold, midHighCondemsThreshold, lateHighCondemsThreshold, pace);
        output.highWars = RequirementMet(data.warCount, earlyHighWarsThreshold, midHighWarsThreshold, lateHighWarsThreshold, pace);
        output.highAlliances = RequirementMet(data.allianceCount, earlyHighAlliancesThreshold, midHighAlliancesThreshold, lateHighAlliancesThreshold, pace);
        output.highRenamedfollowers = RequirementMet(data.followerRenamedCount, earlyHighRenamedFollowersThreshold, midHighRenamedFollowersThreshold, lateHighRenamedFollowersThreshold, pace);
        output.highRenamedCities = RequirementMet(data.cityRenamedCount, earlyHighRenamedCitiesThreshold, midHighRenamedCitiesThreshold, lateHighRenamedCitiesThreshold, pace);
        output.highAdviceListnedTo = RequirementMet(data.numAdviceListnedTo, earlyHighAdviceListnedToThreshold, midHighAdviceListnedToThreshold, lateHighAdviceListnedToThreshold, pace);
        output.highAdvisorVisits = RequirementMet(data.numAdvisorVisits, earlyHighAdvisorVisitsThreshold, midHighAdvisorVisitsThreshold, lateHighAdvisorVisitsThreshold, pace);
        // Uses the same visit count as the line above but with trueIfBelow, so a count at or below
        // the low threshold sets lowAdviceVisits. With overlapping thresholds both flags can be
        // true, and Event 2 then prefers the high one.
        output.lowAdviceVisits = RequirementMet(data.numAdvisorVisits, earlyLowAdviceVisitsThreshold, midLowAdviceVisitsThreshold, lateLowAdviceVisitsThreshold, pace, true);
        output.highWarsShortTime = RequirementMet(data.numWars1HalfCycle, earlyHighWarsHalfCycleThreshold, midHighWarsHalfCycleThreshold, lateHighWarsHalfCycleThreshold, pace);
        output.highDeathSameTypeShortTime = RequirementMet(data.numDeathsSameType1HalfCycle, earlyHighDeathsCauseHalfCycleThreshold, midHighDeathsCauseHalfCycleThreshold, lateHighDeathsCauseHalfCycleThreshold, pace);
        output.needsCaredFor = RequirementMet(data.mostCaredNeedPoints, earlyNeedsCaredForThreshold, midNeedsCaredForThreshold, lateNeedsCaredForThreshold, pace);
        output.needsNotCaredFor = RequirementMet(data.leastCaredNeedPoints, -earlyNeedsNotCaredForThreshold, midNeedsNotCaredForThreshold, lateNeedsNotCaredForThreshold, pace, true);
        output.highFrustration = RequirementMet(data.highestFrustrationPoints, earlyHighFrustrationsThreshold, midHighFrustrationsThreshold, lateHighFrustrationsThreshold, pace);
        // Zero minutes short-circuits to false before the division; otherwise the share of
        // minutesPlayed must reach 0.70.
        output.highFaith = data.highFaithMinutes > 0 ? data.highFaithMinutes / data.minutesPlayed >= 0.70f ? true : false : false;
        output.lowFaith = data.lowFaithMinutes > 0 ? data.lowFaithMinutes / data.minutesPlayed >= 0.70f ? true : false : false;
        // The float cast keeps the fraction. Example: 8 of 25 techs gives 0.32, which is true,
        // while 10 of 25 gives 0.4, which is false. Zero unlocked techs counts as under 40
        // percent.
        output.unlockedUnder40PercentTechs = data.numTechsUnlocked > 0 ? data.numTechsUnlocked/(float)data.numTechsInTree < 0.4f ? true : false : true;
        // Requires exact equality with the tree size; when true, Event 5 uses the all-techs
        // sentence instead of the candidate list.
        output.unlockedAllTechs = data.numTechsUnlocked == data.numTechsInTree;

        output.startLocation = data.startLocation;
        output.mostCommonCauseOfDeath = data.mostCommonCauseOfDeath;
        output.highestCauseOfDeathShortTime = data.deathCause1HalfCycle;
        output.mostCaredNeed = data.mostCaredNeedType;
        output.leastCaredNeed = data.leastCaredNeedType;
        output.highestFrustrationNeed = data.highestFrustration;
        output.highestMinorFocus = data.mostFocusedTechMinor;
        output.highestFoodCollectorType = data.foodCollectorType;
        output.gaveUp = data.gaveUp;
        output.gamePace = pace;
        // Set by any monument at all, unlike highMonuments, which needs the pace threshold; Event
        // 5 uses it for the low-monument sentence.
        output.hadMonument = data.monumentCount > 0;
        // The sentence target is 2 for Early, 4 for Mid and 5 for any other pace.
        output.numTargetSentences = pace == GamePacing.Early ? 2 : pace == GamePacing.Mid ? 4 : 5;

        return output;
    }

    /// <summary>
    /// Picks the threshold for the pace, where any pace other than Early or Mid uses the late one,
    /// and compares inclusively: data &gt;= threshold by default, data &lt;= threshold when
    /// trueIfBelow is set. Example: at Late pace, data 5 against a threshold of 5 is true either
    /// way.
    /// </summary>
    private bool RequirementMet(int data, int earlyRequirement, int midRequirement, int lateRequirement, GamePacing pace, bool trueIfBelow = false)
    {
        if(!trueIfBelow)
        {
            return pace == GamePacing.Early ? data >= earlyRequirement : pace == GamePacing.Mid ? data >= midRequirement : data >= lateRequirement;
        }else
        {
            return pace == GamePacing.Early ? data <= earlyRequirement : pace == GamePacing.Mid ? data <= midRequirement : data <= lateRequirement;
        }
    }
}
