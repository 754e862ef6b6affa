namespace TechTree
{
    /// <summary>
    /// The bonuses that insight techs give. None marks a tech without a bonus (a word tech). The
    /// minor bonuses come first, in the order of AllTechMinors.
    /// </summary>
    public enum TechBonusID
    {
        None = 0,

        // Minor
        MetalYield,
        BerryYield,
        FoodCostFeedingAnimals,
        MetalCostHunting,
        StaminaCostWalking,
        FertilityIncrease,
        FaithIncrease,
        MetalCostFoundingCities,
        BuildSpeed,

        // Major
        BerryBushWaterConsumption,
        BirthTwins,
        IncreaseAllMiningYield,
        StrongerAgainstAnimals,
        TricklingFoodHighFaith,
        ExpertiseIncreaseFullCity,
        FaithAffectWaterConsumption,
        StorageSpace,
        FarmPassiveFoodAfterRain,
        CannibalismIncreaseFaith,
        MonumentPushIt,
        MonumentAggresiveExpansion,
        MonumentFountainOfYouth,
        MonumentGoldenAge,
        MonumentBabyBoom,
        MonumentBerryBushes,
        ForgottenCommandmentRefund,
        JungleHabitantsMining,
        DesertHabitantsOstrichHunting,
        HuntYieldAllSpecies,
        ExtinctAnimalFaithBoost,
        FishReplenish,
        InterpretationTime,
    }
}
