/// <summary>
/// Collects play-history facts: boolean flags for notable play patterns, plus a sentence count, the
/// start tile type, leading causes of death, most and least cared-for needs, the most frustrated
/// need, tech focus, food collector type and game pace.
/// </summary>
public struct StoryData {
	public bool
		highCommandments,
		highMonuments,
		hadMonument,
		highCondems,
		highWars,
		highAlliances,
		highRenamedfollowers,
		highRenamedCities,
		highAdviceListnedTo,
		highAdvisorVisits,
		lowAdviceVisits,
		highWarsShortTime,
		highDeathSameTypeShortTime,
		needsCaredFor,
		needsNotCaredFor,
		highFrustration,
		unlockedUnder40PercentTechs,
		unlockedAllTechs,
		highFaith,
		lowFaith,
		gaveUp;

	public int numTargetSentences;

	public Tile.Type startLocation;

	public CauseOfDeath mostCommonCauseOfDeath;
	public CauseOfDeath highestCauseOfDeathShortTime;

	public Need
		mostCaredNeed,
		leastCaredNeed,
		highestFrustrationNeed;

	public AllTechMinors highestMinorFocus;
	public FoodCollectorType highestFoodCollectorType;
	public GamePacing gamePace;
}
