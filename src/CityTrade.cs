/*
 * Runs one city's trading on the age tick. Each age, per-resource desires rise while the city's
 * storage is not satisfied and fall otherwise, commandments shift them and decide whether the city
 * sells below its usual standard, and then at most one deal is started. A deal needs a partner
 * that both sides allow and a seller chosen by stock level; it converts up to a capped amount of
 * wealth into the resource, takes the goods out of both storages and delivers them at once, then
 * spawns land traders or a boat to act out the exchange. Each deal object sits in both cities'
 * activeTradeDeals and is counted in the starting city's sendingTraders until RemoveTradeDeal
 * undoes it. Awake must supply the City, and Initialize must run once before the first AgeUpdate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Smooth.Pools;
using Sylatro;
using ProtoBuf;
using Sylatro.Actions;

/// <summary>
/// Fields marked ProtoMember are saved by protobuf-net under their tag numbers; myCity is not saved
/// and is restored by Awake instead.
/// </summary>
[ProtoContract]
public class CityTrade : GameTimeSystem, IAgeUpdate
{
	public enum TradeDealType
	{
		Undefined,
		Buy,
		Sell
	}

	/// <summary>
	/// Deals this city started and has not yet removed: raised in CreateTradeDeal, lowered in
	/// RemoveTradeDeal only on the component of the deal's tradeCityA, and held under
	/// maximumTradersActive by IsTradeAllowed.
	/// </summary>
	[ProtoMember(3)]
	private int sendingTraders;

	[ProtoMember(4)]
	private SimpleFollower tradeBoatFollower;

	/// <summary>
	/// When set, IsTradeAllowed on this component returns false, which blocks deals this city would
	/// start and also keeps other cities from picking it, since every search asks both sides.
	/// </summary>
	[ProtoMember(5)]
	public bool commandmentProhibitedTrade;

	/// <summary>
	/// Recomputed each age by CheckTradeCommandments; buyers read it through the property to try
	/// this city first as a seller and to let it sell from merely satisfied stock.
	/// </summary>
	[ProtoMember(7)]
	private bool lowerSellStandardsByCommandment;

	/// <summary>
	/// Cleared and rebuilt on each partner search; saved by reference so the City objects stay
	/// shared on load, and RemoveAllTrades strips a city from every other city's list.
	/// </summary>
	[ProtoMember(1, AsReference = true)]
	private List<City> potentialTradePartners = Memory.New<List<City>>();

	/// <summary>
	/// Holds deals in either role; the same TradeDeal instance sits in both cities' lists, so
	/// removal goes through RemoveTradeDeal to clear both.
	/// </summary>
	[ProtoMember(2)]
	public List<TradeDeal> activeTradeDeals = Memory.New<List<TradeDeal>>();

	/// <summary>
	/// Desire per resource, kept at or below 100 on most paths; AgeUpdate and the commandment step
	/// read entries through the indexer, which throws for a key Initialize did not add.
	/// </summary>
	[ProtoMember(6)]
	private Dictionary<Resource, float> tradeDesires = new Dictionary<Resource, float>();

	private City myCity;

	public bool LowerSellStandardsByCommandment
	{
		get
		{
			return lowerSellStandardsByCommandment;
		}
	}

	void Awake()
	{
		this.myCity = this.GetComponent<City>();
	}
	/// <summary>
	/// Must run exactly once before AgeUpdate: Add throws on a repeated key, and the age loops read
	/// each resource other than Undefined through the indexer.
	/// </summary>
	public void Initialize()
	{
		this.tradeDesires.Add(Resource.Food, 0);
		this.tradeDesires.Add(Resource.Gems, 0);
		this.tradeDesires.Add(Resource.Gold, 0);
		this.tradeDesires.Add(Resource.Metal, 0);
		this.tradeDesires.Add(Resource.Obsidian, 0);
		this.tradeDesires.Add(Resource.Wealth, 0);
	}

	public void AgeUpdate()
	{
		foreach (Resource r in Enum<Resource>.Values)
		{
			if(r == Resource.Undefined){ continue; }

			// An unsatisfied resource gains 1 plus the trait adjustment per age; the step itself
			// is not capped, so 99.5 can end at 100.5.
			if (myCity.cProps.storage.IsResourceAboveSatisfied(r) == false && this.tradeDesires[r] < 100)
			{
				this.tradeDesires[r] = this.tradeDesires[r] + 1 + myCity.TraitBonuses.TradeDesireAdjust;
			}
			else if (tradeDesires[r] > 0)
			{
				tradeDesires[r] --;
			}
		}
		// Commandments run before the deal search so their desire shift and the sell flag already
		// count in this same age.
		CheckTradeCommandments();
		ConsiderTrading();
	}

	/// <summary>
	/// Walks every commandment in order and keeps only the last verdict on the sell flag: a Trade
	/// commandment whose target applies sets it, a later NotTrade one that applies clears it, and
	/// with no match it ends false. The condition word drives the desire shift, the target word
	/// drives the flag.
	/// </summary>
	private void CheckTradeCommandments()
	{
		List<Commandment> commandments = CommandmentManager.instance.commandments;

		bool overrideStandard = false;

		foreach(Commandment com in commandments)
		{
			if(com.CurrentFoundation.action == Verb.Trade)
			{
				if(myCity.IsAffectedByCommandmentWord(com.CurrentFoundation.condition))
				{
					IncreaseTradeDesireFromCommandmant(true);
				}

				// A food target counts only while stored food exceeds minFoodForHaveFood;
				// otherwise the target is tested like any other word.
				if(IsFoodWord(com.CurrentFoundation.target) && myCity.cProps.storage.GetStorageFood > Values.storage.minFoodForHaveFood)
				{
					overrideStandard = true;
				}
				else if(myCity.IsAffectedByCommandmentWord(com.CurrentFoundation.target))
				{
					overrideStandard = true;
				}
			}
			else if(com.CurrentFoundation.action == Verb.NotTrade)
			{
				if(myCity.IsAffectedByCommandmentWord(com.CurrentFoundation.condition))
				{
					IncreaseTradeDesireFromCommandmant(false);
				}

				if(IsFoodWord(com.CurrentFoundation.target) && myCity.cProps.storage.GetStorageFood > Values.storage.minFoodForHaveFood)
				{
					overrideStandard = false;
				}
				else if(myCity.IsAffectedByCommandmentWord(com.CurrentFoundation.target))
				{
					overrideStandard = false;
				}
			}
		}
		lowerSellStandardsByCommandment = overrideStandard;
	}

	/// <summary>
	/// Shifts every resource by the same constant up or down, capping only at 100, so a NotTrade
	/// shift can take a desire below zero; several matching commandments stack in one age.
	/// </summary>
	private void IncreaseTradeDesireFromCommandmant(bool increase)
	{
		foreach (Resource r in Enum<Resource>.Values)
		{
			if(r == Resource.Undefined){ continue; }

			this.tradeDesires[r] = tradeDesires[r] + (increase ? Values.trade.tradeDesireIncreasePerAgeUnderCommandment : -Values.trade.tradeDesireIncreasePerAgeUnderCommandment);
			tradeDesires[r] = Mathf.Min(tradeDesires[r], 100);
		}
	}

	/// <summary>
	/// Only touches resources already in the dictionary and ignores others; setToMax jumps straight
	/// to 100, otherwise the step is added and the result capped at 100.
	/// </summary>
	public void IncreaseTradeDesire(Resource resource, bool setToMax = false)
	{
		float desire = 0;
		if (this.tradeDesires.TryGetValue(resource, out desire))
		{
			float targetValue = setToMax ? 100 : (desire + Values.trade.tradeDesireIncrease);
			this.tradeDesires[resource] = Mathf.Min(targetValue, 100);
		}
	}

	/// <summary>
	/// Uses the same step as IncreaseTradeDesire, floored at 0 instead of capped.
	/// </summary>
	public void ReduceTradeDesire(Resource resource)
	{
		float desire = 0;
		if (this.tradeDesires.TryGetValue(resource, out desire))
		{
			float targetValue = (desire - Values.trade.tradeDesireIncrease);
			this.tradeDesires[resource] = Mathf.Max(targetValue, 0);
		}
	}

	/// <summary>
	/// Tries resources in the dictionary's enumeration order and stops at the first one that yields
	/// a deal, so at most one deal starts per age and other eager resources wait for later ages.
	/// </summary>
	private void ConsiderTrading()
	{
		TradeValues tradeConstants = Values.trade;
		int currentMaxDesire = 0;
		bool desireExceededLimits = false;

		foreach (KeyValuePair<Resource, float> desire in tradeDesires)
		{
			// With currentMaxDesire at 0 this is in effect a desire above minimumDesireToTrade and
			// above zero.
			if (desire.Value > tradeConstants.minimumDesireToTrade && desire.Value > currentMaxDesire)
			{
				// Set even when no deal follows, so the no-partner thought is only cleared below
				// when no resource wanted trade at all.
				desireExceededLimits = true;
				TradeDeal tradeDeal = FindTradePartnerAndCreateDeal(desire.Key);
				if(tradeDeal != null)
				{
					// Goods change hands before any traveller exists; the spawned followers only
					// play out the exchange and finish the route.
					ExecuteTradeDeal(tradeDeal);
					// Different islands can only pass IsTradeAllowed when both cities have a
					// harbour, which the boat path uses on both ends.
					tradeDeal.isByWater = (tradeDeal.tradeCityA.island != tradeDeal.tradeCityB.island);
					if (tradeDeal.isByWater)
					{
						SpawnTraderBoats(tradeDeal.tradeCityB, tradeDeal);
					}
					else
					{
                        SpawnTraderOnLand(tradeDeal.tradeCityB, tradeDeal);
					}
					return;
				}
			}
		}
		if (desireExceededLimits == false)
		{
			this.myCity.cProps.cityThoughts.UnTriggerThought(ThoughtTrigger.WantTradeNoPartner, true);
		}
	}

	/// <summary>
	/// Returns null on too little wealth, no allowed partner, no seller or a zero amount; otherwise
	/// creates the deal and zeroes every desire.
	/// </summary>
	private TradeDeal FindTradePartnerAndCreateDeal(Resource resource)
	{
		this.potentialTradePartners.Clear();

		// Checked before the search, so a poor city neither rebuilds its partner list nor triggers
		// the no-partner thought.
		if(myCity.cProps.storage.GetWealth < Values.trade.minimumSpendAmount)
		{
			return null;
		}

		// Null opinions are purged first because the loop below reads each opinion's theirCity.
		RemoveDeadOpinions();

		foreach (CityOpinion myCityOpinion in myCity.cityRelations.opinionsOfOthers.Values)
		{
			// Both sides must agree: each component tests with its own opinion, its own trader
			// count and its own prohibition flag.
			CityOpinion theirCityOpinion = myCityOpinion.theirCity.cityRelations.GetOpinionByCity(myCity);

			if (IsTradeAllowed(myCityOpinion) && myCityOpinion.theirCity.cProps.trade.IsTradeAllowed(theirCityOpinion))
			{
				InformationPanel.instance.Open("Trade", false);
				if(!potentialTradePartners.Contains(myCityOpinion.theirCity))
				{
					potentialTradePartners.Add(myCityOpinion.theirCity);
				}
			}
			else
			{
				myCityOpinion.canTradeDirectly = false;
				if(potentialTradePartners.Contains(myCityOpinion.theirCity))
				{
					potentialTradePartners.Remove(myCityOpinion.theirCity);
				}
			}
		}

		TradeDeal newTradeDeal = null;

		if (potentialTradePartners.Count > 0)
		{
			City tradeCityWeBuyFrom = FindCityWhoCanSell(resource);
			if (tradeCityWeBuyFrom != null)
			{
				int amountOfResourceToBuy = GetAmountToBuyWithAvailableWealth(tradeCityWeBuyFrom, resource);
				if (amountOfResourceToBuy > 0)
				{
					// The price is converted back without the trait adjustment: with
					// standardTradeFood 3 and an adjustment of 1, a 30-wealth budget buys 30*4 =
					// 120 food, which costs 120/3 = 40 wealth.
					int amountOfWealthToPay = ResourceToWealth(amountOfResourceToBuy, resource);
					newTradeDeal = CreateTradeDeal(Resource.Wealth, resource, amountOfWealthToPay, amountOfResourceToBuy, tradeCityWeBuyFrom);
					// After a successful deal every desire restarts from 0, not just the traded
					// one.
					ResetTradeDesires();
				}
			}
			ThoughtCollection thoughts = this.myCity.cProps.cityThoughts;
			// The no-partner thought is cleared whenever partners exist and its resource matches,
			// whether or not a seller was found.
			if(thoughts.IsThoughtTriggered(ThoughtTrigger.WantTradeNoPartner))
			{
				Thought.ArgumentTarget argTarget = thoughts.GetArgumentTarget(ThoughtTrigger.WantTradeNoPartner);
				if(argTarget.resource == resource)
				{
					thoughts.UnTriggerThought(ThoughtTrigger.WantTradeNoPartner, true);
				}
			}
		}
		else
		{
			// no potential trade partners found
			this.myCity.cProps.cityThoughts.TriggerThought(ThoughtTrigger.WantTradeNoPartner, new Thought.ArgumentTarget(resource));
		}

		return newTradeDeal;
	}

	/// <summary>
	/// Collects keys first and removes afterwards, since removing from a Dictionary while
	/// enumerating it throws; the pooled list is released at the end.
	/// </summary>
	private void RemoveDeadOpinions()
	{
		List<City> toRemove = ListPool<City>.Instance.Borrow();
		foreach (KeyValuePair<City, CityOpinion> opinionPair in myCity.cityRelations.opinionsOfOthers)
		{
			if (opinionPair.Value == null)
			{
				toRemove.Add(opinionPair.Key);
			}
		}
		foreach (City city in toRemove)
		{
			myCity.cityRelations.opinionsOfOthers.Remove(city);
		}
		ListPool<City>.Instance.Release(toRemove);
	}

	/// <summary>
	/// The trader cap uses this component's own sendingTraders, so a city at its cap blocks deals
	/// it would start and deals others would start with it.
	/// </summary>
	private bool IsTradeAllowed(CityOpinion opinion)
	{
		City otherCity = opinion.theirCity;

		TradeValues tradeValues = Values.trade;
		return !this.commandmentProhibitedTrade &&
			myCity.cProps.trade.sendingTraders < tradeValues.maximumTradersActive &&
			!otherCity.isRazed &&
			opinion.atWar == false && opinion.GetCurrentFeeling() != CityFeelings.Hate &&
			(otherCity.island == myCity.island || (otherCity.HasHarbor && myCity.HasHarbor));
	}

	/// <summary>
	/// Two passes: cities with lowered sell standards are tried first, where an abundant one wins
	/// at once and otherwise the first merely satisfied one is kept; only if none qualifies are all
	/// partners scanned the same way, each judged with its own flag. With partners C (abundant, no
	/// flag) then A (flag, satisfied), A is chosen because the first pass returns before C is
	/// looked at.
	/// </summary>
	private City FindCityWhoCanSell(Resource resource)
	{
		City result = null;

		// The pooled list is released on each of the three return paths.
		List<City> citiesWithSmallerStandard = ListPool<City>.Instance.Borrow();

		foreach(City tradePartner in potentialTradePartners)
		{
			if(tradePartner.cProps.trade.LowerSellStandardsByCommandment)
			{
				citiesWithSmallerStandard.Add(tradePartner);
			}
		}

		foreach (City tradePartner in citiesWithSmallerStandard)
		{
			CityStorage tradePartnerStorage = tradePartner.cProps.storage;
			if (tradePartnerStorage.IsResourceAboveAbundant(resource))
			{
				result = tradePartner;
				ListPool<City>.Instance.Release(citiesWithSmallerStandard);
				return result;
			}
			else if (result == null && tradePartnerStorage.IsResourceAboveSatisfied(resource, true))
			{
				result = tradePartner;
			}
		}

		if(result != null)
		{
			ListPool<City>.Instance.Release(citiesWithSmallerStandard);
			return result;
		}

		// Flagged cities that failed the first pass meet the same tests again here, so the result
		// only changes through unflagged cities.
		foreach (City tradePartner in potentialTradePartners)
		{
			CityStorage tradePartnerStorage = tradePartner.cProps.storage;
			bool hasTradeCommandment = tradePartner.cProps.trade.LowerSellStandardsByCommandment;
			if (tradePartnerStorage.IsResourceAboveAbundant(resource))
			{
				result = tradePartner;
				break;
			}
			else if (result == null && tradePartnerStorage.IsResourceAboveSatisfied(resource, hasTradeCommandment))
			{
				result = tradePartner;
			}
		}
		ListPool<City>.Instance.Release(citiesWithSmallerStandard);
		return result;
	}

	/// <summary>
	/// Spends all wealth up to maxSpendAmount: with 50 wealth and maxSpendAmount 30 the budget is
	/// 30 and is converted at this city's rate.
	/// </summary>
	private int GetAmountToBuyWithAvailableWealth(City city, Resource resource)
	{
		int wealth = myCity.cProps.storage.GetWealth;
		TradeValues tradeConstants = Values.trade;

		// Repeats the caller's minimum check, so a direct call below the minimum also returns 0.
		if (wealth < tradeConstants.minimumSpendAmount)
		{
			return 0;
		}

		int wealthAmount = wealth >= tradeConstants.maxSpendAmount ? tradeConstants.maxSpendAmount : wealth;
		int resourceValue = WealthToResource(wealthAmount, resource);

		return resourceValue;
	}

	/// <summary>
	/// Units per wealth are the standard rate plus this city's trait adjustment; Wealth and any
	/// unlisted resource fall through to 0, so a Wealth desire never produces a deal.
	/// </summary>
	private int WealthToResource(int wealth, Resource resource)
	{
		TradeValues tradeConstants = Values.trade;
		int value = 0;
		switch (resource)
		{
			case Resource.Food:
				value = wealth * (tradeConstants.standardTradeFood + myCity.TraitBonuses.ResourceAmountTradeAdjust);
				break;
			case Resource.Gems:
				value = wealth * (tradeConstants.standardTradeGems + myCity.TraitBonuses.ResourceAmountTradeAdjust);
				break;
			case Resource.Gold:
				value = wealth * (tradeConstants.standardTradeGold + myCity.TraitBonuses.ResourceAmountTradeAdjust);
				break;
			case Resource.Metal:
				value = wealth * (tradeConstants.standardTradeMetal + myCity.TraitBonuses.ResourceAmountTradeAdjust);
				break;
			case Resource.Obsidian:
				value = wealth * (tradeConstants.standardTradeObsidian + myCity.TraitBonuses.ResourceAmountTradeAdjust);
				break;
		}

		return value;
	}

	/// <summary>
	/// Integer division truncates, so 10 food at a rate of 3 costs 3 wealth; Wealth and unlisted
	/// resources give 0.
	/// </summary>
	private int ResourceToWealth(int resourceAmount, Resource resource)
	{
		TradeValues c = Values.trade;
		int wealth = 0;
		switch (resource)
		{
			case Resource.Food:
				wealth = resourceAmount / c.standardTradeFood;
				break;
			case Resource.Gems:
				wealth = resourceAmount / c.standardTradeGems;
				break;
			case Resource.Gold:
				wealth = resourceAmount / c.standardTradeGold;
				break;
			case Resource.Metal:
				wealth = resourceAmount / c.standardTradeMetal;
				break;
			case Resource.Obsidian:
				wealth = resourceAmount / c.standardTradeObsidian;
				break;
		}

		return wealth;
	}

	/// <summary>
	/// TakeResource's return value, not the request, is stored, so the deal records what was
	/// actually removed from each storage.
	/// </summary>
	private TradeDeal CreateTradeDeal(Resource resourceWeSell, Resource resourceToBuy, int amountToSell, int amountToBuy, City theirCity)
	{
		int sellAmount = myCity.cProps.storage.TakeResource(amountToSell, resourceWeSell);
		int buyAmount = theirCity.cProps.storage.TakeResource(amountToBuy, resourceToBuy);

		TradeDeal deal = new TradeDeal
		{
			tradeCityA = myCity,
			tradeCityB = theirCity,
			resourceSold = resourceWeSell,
			resourceBought = resourceToBuy,
			soldAmount = sellAmount,
			boughtAmount = buyAmount,
		};
		HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventTwoCities(HistoryEvents.EventType.TradeEstablished, deal.tradeCityA, deal.tradeCityB));

		// The amount delivered to the partner is then raised by 10 percent, truncated, plus the
		// partner's Trading level times expertiseExtraWealthPerLevel of the new amount: with 40
		// taken, 44, then at level 2 and 0.05 per level 4.4 adds 4, so 48 arrives while 40 left
		// this city.
		float extraSellPercentage = deal.soldAmount * 0.1f;
		deal.soldAmount += (int)extraSellPercentage;

		float extraTradeFromExpertise = theirCity.cProps.expertise.GetLevel(ExpertiseType.Trading) * Values.trade.expertiseExtraWealthPerLevel * deal.soldAmount;
		deal.soldAmount += (int)extraTradeFromExpertise;

		// The same instance goes into both lists, and this city's sendingTraders counts it until
		// RemoveTradeDeal runs on this component.
		activeTradeDeals.Add(deal);
		theirCity.cProps.trade.activeTradeDeals.Add(deal);
		sendingTraders++;
		// Zeroing the bought resource here also covers ForceStartTrade, which skips the full
		// desire reset of the normal path.
		tradeDesires[resourceToBuy] = 0;
		myCity.ModifyNeed(Need.Esteem, 1);
		theirCity.ModifyNeed(Need.Esteem, 1);
		EventManager.Invoke(GameEvents.TradeEvent.NewDeal(deal));
		SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.eventTradeInitiated);

		return deal;
	}

	/// <summary>
	/// traderCurrentlyActive makes delivery happen at most once per deal, and nothing is delivered
	/// if either city is razed; myCity equals tradeCityA for every deal this class creates.
	/// </summary>
	private void ExecuteTradeDeal(TradeDeal tradeDeal)
	{
		if (tradeDeal.traderCurrentlyActive == false &&
		    !tradeDeal.tradeCityA.isRazed &&
		    !tradeDeal.tradeCityB.isRazed)
		{
			tradeDeal.traderCurrentlyActive = true;
			myCity.cProps.storage.AddResource(tradeDeal.boughtAmount, tradeDeal.resourceBought);
			tradeDeal.tradeCityB.cProps.storage.AddResource(tradeDeal.soldAmount, tradeDeal.resourceSold);
		}
	}

	/// <summary>
	/// Three followers act the trade out: this city's trader and the partner's trader walk to two
	/// tiles on the path between the city centres and meet through semaphores, while the trade cow
	/// carrying resourceSold waits nearby until this city's trader signals the end. Only this
	/// city's trader runs TradeRouteCompleted.
	/// </summary>
	private void SpawnTraderOnLand(City partner, TradeDeal thisTradeDeal)
	{
		Map map = this.myCity.map;
		Island island = this.myCity.island;
		Tile myCenterTile = this.myCity.centerTile;
		Tile theirCenterTile = partner.centerTile;

		// pathfind and pick meeting points along the path
		List<Point> path = ListPool<Point>.Instance.Borrow();
		island.FindPath(myCenterTile, theirCenterTile, path, false);
		// Indices count from this city's centre, so higher means nearer the partner, and both are
		// held to at least half the path: a 30-point path gives half 15, cow index 22 and trader
		// index 18; a 10-point path gives 5 for both.
		int halfPath = path.Count / 2;
		int tradeCowSpawnIndex = Mathf.Max(path.Count - 8, halfPath);
		int traderSpawnIndex = Mathf.Max(path.Count - 12, halfPath);
		// walkToTileMyCity is the partner trader's goal and walkToTileTheirCity is the goal of
		// this city's trader and cow.
		Tile walkToTileMyCity = island.GetTile(path[tradeCowSpawnIndex]);
		Tile walkToTileTheirCity = island.GetTile(path[traderSpawnIndex]);
		// Both tiles are read before the pooled path goes back to the pool.
		ListPool<Point>.Instance.Release(path);

		// Each semaphore links one signaller to one waiter: this trader's arrival, the partner
		// trader's arrival, and the end of the trade that sends the cow home.
		Sylatro.Actions.Semaphore semaphoreArrivedWithCow = Memory.New<Sylatro.Actions.Semaphore>();
		Sylatro.Actions.Semaphore semaphoreArrivedPartnerCow = Memory.New<Sylatro.Actions.Semaphore>();
		Sylatro.Actions.Semaphore semaphoreCowHome = Memory.New<Sylatro.Actions.Semaphore>();

		// cow
		SimpleFollower instanceCow = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, myCity.centerTile.point, Quaternion.identity, myCity.transform);
		SimpleFollower instancePartnerCow = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, partner.centerTile.point,  Quaternion.identity, partner.transform);
		SimpleFollower instanceTradeCow = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, myCity.centerTile.point,  Quaternion.identity, myCity.transform);
		instanceTradeCow.Init(SimpleFollower.Model.Cow, myCity, myCity.centerTile, island, thisTradeDeal.resourceSold);

		instanceCow.Init(SimpleFollower.Model.Trader, myCity, myCity.centerTile, island);
		instanceCow.SetBillboard(SFBillboard.Task.Trade);
		instanceCow.SetTradeValues(true, thisTradeDeal);
		instanceCow.agent.AddOrder(Order.Create().SetAndClear(Task.Trade)
			.AddAction(Sylatro.Action.Create<WalkToTarget>().Set(0, false, walkToTileTheirCity, false, false, false)) // go to meeting point
			.AddAction(Sylatro.Action.Create<SignalSemaphore>().Set(semaphoreArrivedWithCow, false)) // signal that we have arrived

			.AddAction(Sylatro.Action.Create<WaitForSemaphore>().Set(semaphoreArrivedPartnerCow, false, true, instancePartnerCow)) // wait until partner cow is here

			.AddAction(Sylatro.Action.Create<Sylatro.Actions.Trader>().Set(true, instancePartnerCow, 6, false, instanceTradeCow, thisTradeDeal)) // the trader will safely move and teleport if getting stuck somewhere weird

			.AddAction(Sylatro.Action.Create<SignalSemaphore>().Set(semaphoreCowHome, false)) // signal that the trade is done
			.AddAction(Sylatro.Action.Create<Wait>().Set(false, 3)) // wait a bit
			.AddAction(Sylatro.Action.Create<WalkToTarget >().Set(0, false, myCity, false, false, false)) // go back home
			.AddAction(Sylatro.Action.Create<TradeRouteCompleted>().Set(thisTradeDeal, false)) // complete trade route for my side
			.AddAction(Sylatro.Action.Create<DestroySelf>()) // disappear
		);

		// trade cow
		Tile somewhereNearDestinationCow = null;
		List<Tile> cacheCloseNeigbors = ListPool<Tile>.Instance.Borrow();
		IslandGetters.GetCloseNeighbors(island, cacheCloseNeigbors, walkToTileTheirCity.x, walkToTileTheirCity.y);
		// The cow stops on a random neighbour of the meeting tile rather than on it, one it can walk
		// to (a mountain or the sea gives no path); with none, on the meeting tile.
		cacheCloseNeigbors.RemoveAll(t => !t.IsWalkable());
		if (cacheCloseNeigbors.Count == 0) cacheCloseNeigbors.Add(walkToTileTheirCity);
		somewhereNearDestinationCow = cacheCloseNeigbors[UnityEngine.Random.Range(0, cacheCloseNeigbors.Count)];
		ListPool<Tile>.Instance.Release(cacheCloseNeigbors);
		instanceTradeCow.agent.AddOrder(Order.Create().SetAndClear(Task.Trade)
			.AddAction(Sylatro.Action.Create<Wait>().Set(false, 1)) // wait a bit
			.AddAction(Sylatro.Action.Create<WalkToTarget>().Set(0, false, somewhereNearDestinationCow, false, false, false)) // go to meeting point
			.AddAction(Sylatro.Action.Create<WaitForSemaphore>().Set(semaphoreCowHome, true, true)) // wait for the trade to be done
			.AddAction(Sylatro.Action.Create<Wait>().Set(false, 6)) // wait a bit more
			.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>().Set(0, false, myCity, false, false, false)) // go back home
			.AddAction(Sylatro.Action.Create<DestroySelf>()) // disappear
		);
		
		// destination
		instancePartnerCow.Init(SimpleFollower.Model.Trader, partner, partner.centerTile, island, Resource.Undefined);
		instancePartnerCow.SetBillboard(SFBillboard.Task.Trade);
		instancePartnerCow.SetTradeValues(false, thisTradeDeal);
		instancePartnerCow.agent.AddOrder(Order.Create().SetAndClear(Task.Trade)
			.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>().Set(0, false, walkToTileMyCity, false, false, false)) // go to meeting point
			.AddAction(Sylatro.Action.Create<SignalSemaphore>().Set(semaphoreArrivedPartnerCow, false)) // signal that we have arrived

			.AddAction(Sylatro.Action.Create<WaitForSemaphore>().Set(semaphoreArrivedWithCow, false, true, instanceCow)) // wait unitl other arrived

			.AddAction(Sylatro.Action.Create<Sylatro.Actions.Trader>().Set(true, instancePartnerCow, 6, false, null, null)) // the trader will safely move and teleport if getting stuck somewhere weird

			.AddAction(Sylatro.Action.Create<Wait>().Set(false, 3)) // wait a bit
			.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>().Set(0, false, partner, false, false, false)) // go back home
			.AddAction(Sylatro.Action.Create<DestroySelf>()) // disappear
		);
		// Stored on the deal so the spawned followers can be reached from it later, for instance
		// by SendAllSimpleFollowersHome.
		thisTradeDeal.trader1 = instanceCow;
		thisTradeDeal.trader2 = instancePartnerCow;

		thisTradeDeal.tradeCow = instanceTradeCow;
	}

	/// <summary>
	/// A single boat makes the round trip; the sea time comes once from the distance between this
	/// city's coast spawn tile and the partner's dock and is reused for the way back, and only
	/// trader1 is set on the deal.
	/// </summary>
	private void SpawnTraderBoats(City partner, TradeDeal tradeDeal)
	{
		SimpleFollower instance = PrefabHelper.Spawn<SimpleFollower>(Map.current.simpleFollowerPrefab, myCity.harbour.preferredDockTile.point, Quaternion.identity, myCity.transform);
		instance.Init(SimpleFollower.Model.TradeBoat, myCity, myCity.harbour.seaDockingTiles[0], myCity.island, tradeDeal.resourceSold);
		instance.SetBillboard(SFBillboard.Task.Trade);
		instance.SetTradeValues(true, tradeDeal);

		TileAndDistance closestSpawn = TileAndDistanceManager.FindCoastSpawnTile(myCity, tradeDeal.tradeCityB.harbour.preferredDockTile.point);
		int seaTime = TravelAtSea.GetTimeUnitsBySeaDistance(closestSpawn.distance);

		tradeDeal.trader1 = instance;
		instance.agent.AddOrder(Order.Create().SetAndClear(Task.Trade)
			.AddAction(Sylatro.Action.Create<TravelAtSea>().Set(false, seaTime, default(UnityEngine.Vector2), null, myCity.island, tradeDeal.tradeCityB.harbour.preferredDockTile))
		 	.AddAction(Sylatro.Action.Create<Wait>().Set(false, 10)) // wait a bit
			.AddAction(Sylatro.Action.Create<TravelAtSea>().Set(false, seaTime, default(UnityEngine.Vector2), null, tradeDeal.tradeCityB.island, myCity.harbour.preferredDockTile))
			.AddAction(Sylatro.Action.Create<TradeRouteCompleted>().Set(tradeDeal, true))
			.AddAction(Sylatro.Action.Create<DestroySelf>().Set(false)) // despawn
		);
	}

	/// <summary>
	/// Routes the removal through a component of one of the deal's two cities: B's when this city
	/// is not A, otherwise this one; the final Remove finds nothing when RemoveTradeDeal already
	/// dropped the deal here.
	/// </summary>
	private void RemoveTradeDealFromGame(TradeDeal toRemove)
	{
		if (toRemove.tradeCityA != myCity)
		{
			toRemove.tradeCityB.cProps.trade.RemoveTradeDeal(toRemove);
		}
		else if (toRemove.tradeCityA == myCity)
		{
			toRemove.tradeCityA.cProps.trade.RemoveTradeDeal(toRemove);
		}

		this.activeTradeDeals.Remove(toRemove);
	}
	/// <summary>
	/// Lowers sendingTraders only when this component belongs to the deal's tradeCityA, and the
	/// &gt; 0 test keeps it from going negative.
	/// </summary>
	public void RemoveTradeDeal(TradeDeal td)
	{
		if(td.tradeCityA == myCity && sendingTraders > 0)
		{
			sendingTraders--;
		}

		td.tradeCityA.cProps.trade.activeTradeDeals.Remove(td);
		td.tradeCityB.cProps.trade.activeTradeDeals.Remove(td);

		// Unity's bool conversion is false for a missing or destroyed line object; the shared
		// relation line is removed once its last deal is gone.
		if(td.tradeRelationsLine)
		{
			td.tradeRelationsLine.tradeDeals.Remove(td);
			td.tradeRelationsLine.SetTradeSprites();
			if(td.tradeRelationsLine.tradeDeals.Count == 0)
			{
				DrawTradeRelationsLine.instance.RemoveTradeRelation(td);	
			}
		}
	}
	/// <summary>
	/// The while loop depends on each RemoveTradeDealFromGame call taking index 0 out of this list;
	/// otherwise it would not end.
	/// </summary>
	public void RemoveAllTrades()
	{
		while(this.activeTradeDeals.Count > 0)
		{
			RemoveTradeDealFromGame(this.activeTradeDeals[0]);
		}

		// Every city of the map, not only this city's own partners: each city rebuilds its list on
		// its own searches, so one may still hold this city after this city's list dropped it.
		for(int i=0;i<myCity.map.cities.Count;i++)
		{
			List<City> potentialTradePartnersOters = myCity.map.cities[i].cProps.trade.potentialTradePartners;
			for(int j=0;j< potentialTradePartnersOters.Count; j++)
			{
				if(potentialTradePartnersOters[j] == myCity)
				{
					potentialTradePartnersOters.Remove(potentialTradePartnersOters[j]);
					// Stepping j back keeps the element that slid into slot j from being skipped;
					// Remove drops the first match, which is slot j because earlier matches are
					// already gone.
					j--;
				}
			}
		}
	}

	/// <summary>
	/// Matches only deals where the partner is tradeCityB, so deals the partner started with this
	/// city are not counted.
	/// </summary>
	public bool IsTrading(City tradePartner)
	{
		foreach(TradeDeal td in activeTradeDeals)
		{
			if(td.tradeCityB == tradePartner)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Resources without an entry read as 0.
	/// </summary>
	public float GetDesire(Resource resource)
	{
		float desire = 0;

		if (this.tradeDesires.ContainsKey(resource))
		{
			desire = this.tradeDesires[resource];
		}
		return desire;
	}

	/// <summary>
	/// Assigning through the indexer also adds any resource Initialize did not.
	/// </summary>
	public void ResetTradeDesires()
	{
		foreach (Resource r in Enum<Resource>.Values)
		{
			if(r != Resource.Undefined){
				this.tradeDesires[r] = 0;
			}
		}
	}

	/// <summary>
	/// Bypasses IsTradeAllowed, the wealth checks and pricing: 10 of each resource are requested,
	/// the deal is delivered at once, and a land trader is sent while isByWater is left unset.
	/// </summary>
	public void ForceStartTrade(City tradePartner, Resource resourceToSell, Resource resourceToBuy)
	{
		TradeDeal tradeDeal = CreateTradeDeal(resourceToSell, resourceToBuy, 10, 10, tradePartner);
		ExecuteTradeDeal(tradeDeal);
		SpawnTraderOnLand(tradePartner, tradeDeal);
	}

	/// <summary>
	/// Lets a commandment target such as an animal, crop or fish count as food in
	/// CheckTradeCommandments.
	/// </summary>
	bool IsFoodWord(Word word)
	{
		return	word == Word.Antelope ||
				word == Word.Ostrich  ||
				word == Word.Farm     ||
				word == Word.Fish     ||
				word == Word.Berries;
	}

	/// <summary>
	/// Only deals this city started towards warCity are affected; they stay in activeTradeDeals and
	/// only their followers are sent home.
	/// </summary>
	public void AbortPossibleTradesOnWar(City warCity)
	{
		foreach (TradeDeal deal in this.activeTradeDeals)
		{
			if(deal.tradeCityB == warCity)
			{
				deal.SendAllSimpleFollowersHome(true);
			}
		}
	}
}
