/*
 * Sets the veto flag on a follower's potential tasks from the state of its city, its island and
 * the follower itself. Each assignment overwrites the flag, so where two lines set the same task,
 * the later one decides.
 */
namespace Sylatro
{
    using System;
    using System.Linq;

    static class OwnWill
    {
        public static bool Enabled = true;

        public static void VetoActions(TaskQueue tasks, Follower follower)
        {
            FollowerValues followerValues = Values.follower;

            // Food use is the worst-case hunger per turn times the city's head count; for example,
            // 2 per turn with 10 followers gives 20.
            float foodConsumption = followerValues.hungerPerTurn.max * follower.homeCity.followers.Count * 1f;
            int farmTimeUnits = follower.homeCity.GetAvailableFarmwork();
            // Building farms is vetoed once the farm work on offer covers that use; for example,
            // 30 time units at 1 food each cover 20.
            tasks.buildFarm.veto = farmTimeUnits * followerValues.foodGainPerTimeUnit >= foodConsumption;

            // A new mine of an ore is vetoed once the island's total mine work for that ore
            // reaches the limit.
            tasks.buildMetalMine.veto = follower.island.GetTotalMineWork(OreType.Metal) >=
                Values.follower.miningWorkTimeVetoLimit;
            tasks.buildGemMine.veto = follower.island.GetTotalMineWork(OreType.Gem) >=
                Values.follower.miningWorkTimeVetoLimit;
            tasks.buildGoldMine.veto = follower.island.GetTotalMineWork(OreType.Gold) >=
                Values.follower.miningWorkTimeVetoLimit;
            tasks.buildObsidianMine.veto = follower.island.GetTotalMineWork(OreType.Obsidian) >=
                Values.follower.miningWorkTimeVetoLimit;

            // Moving needs no city under way on the map, enough non-migrating followers at home,
            // and both the follower and its city allowing it.
            bool allowedMove = (follower.map.upcomingCities <= 0 &&
                (from f in follower.homeCity.followers where !f.IsMigrating select f).Count() >= Values.map.followersNeededToMove &&
                follower.CanMove &&
                follower.homeCity.FollowersCanMove);

            tasks.move.veto = !allowedMove;
            tasks.moveIsland.veto = !allowedMove;

            bool foodMaxed = follower.food == Values.storage.foodMax;

            tasks.farm.veto = foodMaxed;
            tasks.fishAtSea.veto = foodMaxed;
            tasks.huntFriendly.veto = foodMaxed;
            tasks.huntDangerous.veto = foodMaxed;

            var noHarbour = !follower.homeCity.HasHarbor;
            tasks.fishAtSea.veto = noHarbour;
            tasks.destroyFish.veto = noHarbour;
            tasks.feedFish.veto = noHarbour;

            // Fishing is also vetoed when one full fishing action would bring more food than the
            // follower has room for. For example, 2 food per update over 5 time units gives 10,
            // which is vetoed when only 8 is missing.
            if (!tasks.fishAtSea.veto)
            {
                float foodPerUpdateByFollower = Sylatro.Actions.FishAtSea.GetFoodPerUpdateByFollowerSkill(follower);
                float timeUnitsForAction = Values.follower.FollowerActionTimeUnits(FollowerActionType.FishAtSea, follower);
                float foodMissing = Values.storage.foodMax - follower.food;
                tasks.fishAtSea.veto = (foodPerUpdateByFollower * timeUnitsForAction > foodMissing);
            }

            // Mining an ore stops once the city store holds the per-follower maximum times the
            // head count.
            tasks.mineMetal.veto =
                follower.homeCity.cProps.storage.totalMetal >= Values.storage.metalMax * follower.homeCity.followers.Count;
            tasks.mineGem.veto =
                follower.homeCity.cProps.storage.totalGems >= Values.storage.gemsMax * follower.homeCity.followers.Count;
            tasks.mineGold.veto =
                follower.homeCity.cProps.storage.totalGold >= Values.storage.goldMax * follower.homeCity.followers.Count;
            tasks.mineObsidian.veto =
                follower.homeCity.cProps.storage.totalObsidian >= Values.storage.obsidianMax * follower.homeCity.followers.Count;

            // Reproduction waits for room for another child and for the food a birth needs.
            bool reproduction_vetoed = follower.children.Count == follower.MaxChildrenCount ||
                                       follower.food < followerValues.foodRequiredBirth;

            tasks.reproduce.veto = reproduction_vetoed || follower.homeCity.TraitBonuses.CantReproduceOnOwn;

            tasks.socialise.veto = follower.homeCity.TraitBonuses.SocializeIsOwnWillBlocked;
        }
    }
}
