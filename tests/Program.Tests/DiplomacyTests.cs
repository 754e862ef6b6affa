using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Relations between cities: the relations tablet, a war to its end, a trade deal, and a city that is gone.</summary>
    public class DiplomacyTests
    {
        // A second city of four followers, founded as the developer key F2 founds one, here on the first city's
        // island, where the game places a new city apart from the others.
        internal static City FoundCity(Map map)
        {
            Island island = map.cities[0].island;
            var location = island.FindCityLocation().value;
            City city = map.CreateCity(island, location._1, location._2.ToList(), map.CreateFollowerDomain(location._1), true);
            for (int i = 0; i < 4; i++)
            {
                city.BirthFollower(null, null);
            }
            return city;
        }

        [Fact]
        public void AWarIsLaidOutFoughtAndEndedOnceWithItsMessageAndTheLosersLeaderMourns()
        {
            Map map = Play.NewGame();
            City first = map.cities[0];
            City second = FoundCity(map);
            GameTimeSpeeds.Instance.SetSpeed(3);
            Play.Until(() => first.WarriorCount > 0 && second.WarriorCount > 0, 20000);

            // N: the tablet has a group per city, with a bar showing its feeling for the other one.
            Play.Run("key N");
            Assert.Equal(new[] { first.CityName, second.CityName }.OrderBy(n => n),
                Object.FindObjectsOfType<DiplomacyCityGroupUI>().Select(g => g.cityNameHeader.text).OrderBy(n => n));
            Assert.Equal(2, Object.FindObjectsOfType<CityOpinionButton>().Count(b => b.feelingText.text.Length > 0));

            // What F6 does, with a concern above the threshold.
            CityOpinion opinion = first.cityRelations.GetOpinionByCity(second);
            for (int i = 0; i < 20 && map.war.CurrentWars.Count == 0; i++)
            {
                opinion.Concern = Values.diplomacy.minimumConcernToAllianceOrWar + 1;
                first.cProps.diplomacy.TryCreateWar(opinion);
            }
            War.Instance war = map.war.CurrentWars.Single();
            Assert.NotEmpty(war.battleground);
            Assert.True(opinion.atWar);

            Play.Until(() => map.war.CurrentWars.Count == 0, 10000);
            EngineHost.RunFrames(100);
            var messages = (List<BulletinMessage>)EngineHost.Read(BulletinBoard.instance, "messages");
            Assert.Single(messages, m => m.titleKeys.Any(k => k.text == "BULLETIN_MSG_WARENDED_TITLE"));
            City loser = war.attackerWin ? second : first;
            City winner = war.attackerWin ? first : second;
            Assert.True(loser.cityLeaderAnimator.GetComponent<Animator>().GetBool("Defeated"));
            Assert.True(winner.cityLeaderAnimator.GetComponent<Animator>().GetBool("Victorious"));
            Assert.False(opinion.atWar);
        }

        [Fact]
        public void ATradeDealMovesGoodsBetweenTheCitiesStoragesWithItsCow()
        {
            Map map = Play.NewGame();
            City buyer = map.cities[0];
            City seller = FoundCity(map);
            // The seller has gems to spare (as the developer key F4 fills a store), the buyer none.
            int sellerGems = seller.cProps.storage.totalGems = (int)seller.cProps.storage.GemsMax;
            int sellerWealth = seller.cProps.storage.GetWealth;
            GameTimeSpeeds.Instance.SetSpeed(3);

            // The buyer's desire for gems grows an age at a time until it trades.
            Play.Until(() => buyer.cProps.trade.activeTradeDeals.Count > 0, 20000);
            // (It may buy other goods in the same age.)
            TradeDeal deal = buyer.cProps.trade.activeTradeDeals.Single(d => d.resourceBought == Resource.Gems);
            Assert.Equal(sellerGems - deal.boughtAmount, seller.cProps.storage.totalGems);
            Assert.Equal(deal.boughtAmount, buyer.cProps.storage.totalGems);
            Assert.True(seller.cProps.storage.GetWealth > sellerWealth);

            // An important message's click on the buyer selects it, which draws its trade route.
            int errors = EngineHost.ErrorCount;
            BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Follower, "Title", "Few", null, 1f,
                buyer.SelectAndSnapTo, null, BulletinMessage.MsgType.ImportantFewFollowersLeft));
            EngineHost.RunFrame();
            Play.Click("UI/BulletinBoard/NewImportantMessage/Message");
            Assert.Equal(errors, EngineHost.ErrorCount);
            Assert.True(deal.tradeRelationsLine.gameObject.activeInHierarchy);

            // The cow walks out towards the seller, and home again once the deal is done.
            SimpleFollower cow = deal.tradeCow;
            Assert.NotNull(cow.GetComponentInChildren<CowDetails>());
            float start = Vector3.Distance(cow.transform.position, seller.transform.position);
            Play.Until(() => Vector3.Distance(cow.transform.position, seller.transform.position) < start / 2);
            Play.Until(() => cow == null && buyer.cProps.trade.activeTradeDeals.Count == 0, 5000);

            // Razed, the seller is no partner of the buyer's any more (else, once removed, it would be saved with the buyer),
            // though the seller's own last search found no partner.
            ((List<City>)EngineHost.Read(seller.cProps.trade, "potentialTradePartners")).Clear();
            seller.RazeCity();
            Assert.DoesNotContain(seller, (List<City>)EngineHost.Read(buyer.cProps.trade, "potentialTradePartners"));
        }

        [Fact]
        public void ARazedCityHoldsNoRelationsAndOnceRebuiltIsLinkedBothWays()
        {
            Map map = Play.NewGame();
            City first = map.cities[0];
            City razed = FoundCity(map);
            GameTime time = GameTime.GetInstance();
            GameTimeSpeeds.Instance.SetSpeed(3);
            System.Action passAges = () => { int ages = time.totalAges; Play.Until(() => time.totalAges > ages + 2, 5000); };
            passAges();
            foreach (Follower follower in razed.followers.ToList())
            {
                follower.Kill(CauseOfDeath.OldAge);
            }
            Play.Until(() => razed.isRazed); // the map's time unit razes it
            City later = FoundCity(map);
            Assert.Null(razed.cityRelations.GetOpinionByCity(later));
            Assert.Null(later.cityRelations.GetOpinionByCity(razed));

            // Ages pass with the razed city wanting gems and able to pay.
            int errors = EngineHost.ErrorCount;
            razed.cProps.storage.wealth = Values.trade.minimumSpendAmount * 10;
            razed.cProps.trade.IncreaseTradeDesire(Resource.Gems, true);
            passAges();
            Assert.Equal(errors, EngineHost.ErrorCount);

            // A follower born into it rebuilds it at the map's next time unit.
            razed.BirthFollower(null, null);
            Play.Until(() => !razed.isRazed);
            foreach (City other in new[] { first, later })
            {
                Assert.NotNull(razed.cityRelations.GetOpinionByCity(other));
                Assert.NotNull(other.cityRelations.GetOpinionByCity(razed));
            }
            razed.cProps.trade.IncreaseTradeDesire(Resource.Gems, true);
            passAges();
            Assert.Equal(errors, EngineHost.ErrorCount);
        }

        [Fact]
        public void ACityGoneWithAnOpenChallengeLeavesNoExceptionInLaterPeriods()
        {
            Map map = Play.NewGame();
            City city = FoundCity(map);
            var challenges = Object.FindObjectOfType<ChallengeSystem>();
            foreach (Follower follower in city.followers)
            {
                follower.age = follower.retirementAge + 2;
            }
            challenges.PeriodUpdate(); // as the calendar turns a period
            Assert.Contains(challenges.GetChallengeListByPeriod(CalendarProgressionSystem.instance.CurrentPeriod), c => c.city == city);

            // Removed as the developer key F7 removes a city.
            city.island.cities.Remove(city);
            map.RemoveCity(city);
            EngineHost.RunFrame();
            challenges.PeriodUpdate();
            challenges.PeriodUpdate();
        }
    }
}
