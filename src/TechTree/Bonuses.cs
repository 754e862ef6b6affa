using UnityEngine;

namespace TechTree
{
    /// <summary>
    /// What the unlocked insights add to the game's numbers. Each bonus value is a fraction (0.1
    /// is 10 %) of the number it changes; the amounts returned are added to or taken off that
    /// number by the callers.
    /// </summary>
    public static class Bonuses
    {
        public static float Faith(float amount)
        {
            return amount * TechBonus.GetBonus(TechBonusID.FaithIncrease);
        }

        public static bool AllowedJungleMining()
        {
            return TechBonus.GetBonus(TechBonusID.JungleHabitantsMining) > 0;
        }

        public static float BerryBushWaterConsumption()
        {
            return Values.berries.energyDrain * TechBonus.GetBonus(TechBonusID.BerryBushWaterConsumption);
        }

        /// <summary>
        /// The more faith the city has, the more of its water drain is saved.
        /// </summary>
        public static float CityWaterConsumption(City city, float energyToDrain)
        {
            return energyToDrain * city.cProps.faith.CityFaithPercentFraction * TechBonus.GetBonus(TechBonusID.FaithAffectWaterConsumption);
        }

        public static float StorageSpaceIncrease(float maxResourceCount)
        {
            return maxResourceCount * TechBonus.GetBonus(TechBonusID.StorageSpace);
        }

        public static float AnimalHandling(float chance)
        {
            return chance * TechBonus.GetBonus(TechBonusID.StrongerAgainstAnimals);
        }

        public static float BuildCityMetalCost()
        {
            return Values.follower.cityMetalCost * TechBonus.GetBonus(TechBonusID.MetalCostFoundingCities);
        }

        public static float BuildSpeed(float timeUnits)
        {
            return timeUnits * TechBonus.GetBonus(TechBonusID.BuildSpeed);
        }

        /// <summary>
        /// Walking costs stamina (a negative modification per tile); this gives back part of it.
        /// </summary>
        public static float StaminaWalkingCostReduction()
        {
            return -Values.follower.staminaModificationPerWalkedTile * TechBonus.GetBonus(TechBonusID.StaminaCostWalking);
        }

        public static float Fertility()
        {
            return Values.follower.fertilityBase * TechBonus.GetBonus(TechBonusID.FertilityIncrease);
        }

        public static float FoodFromCannibalism()
        {
            return Values.follower.cannibalFood * TechBonus.GetBonus(TechBonusID.CannibalismIncreaseFaith);
        }

        public static float FeedAnimalModifier()
        {
            return TechBonus.GetBonus(TechBonusID.FoodCostFeedingAnimals);
        }

        public static float BirthTwinsChance(float twinChance)
        {
            return twinChance * TechBonus.GetBonus(TechBonusID.BirthTwins);
        }

        /// <summary>
        /// Every hunt yields more, and followers living in the desert get more from ostriches.
        /// </summary>
        public static float HuntFoodYield(Follower follower, AnimalType animalType)
        {
            float food = Values.follower.GetFoodForHuntingAnimal(animalType);
            float bonus = TechBonus.GetBonus(TechBonusID.HuntYieldAllSpecies);
            if(animalType == AnimalType.Ostrich && follower.homeHut.centerTile.type == Tile.Type.Desert)
            {
                bonus += TechBonus.GetBonus(TechBonusID.DesertHabitantsOstrichHunting);
            }
            return food * bonus;
        }

        public static float HuntingReducedMetal(float metalCost)
        {
            return metalCost * TechBonus.GetBonus(TechBonusID.MetalCostHunting);
        }

        public static int BerryPicking()
        {
            return Mathf.RoundToInt(Values.follower.berriesGatheredPerTimeunitUpdate * TechBonus.GetBonus(TechBonusID.BerryYield));
        }

        public static float MetalMining()
        {
            return Values.follower.metalGainPerTimeUnit * (TechBonus.GetBonus(TechBonusID.MetalYield) + TechBonus.GetBonus(TechBonusID.IncreaseAllMiningYield));
        }
    }
}
