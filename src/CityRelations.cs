/*
 * Keeps this city's opinion of every other known city and moves those opinions forward each age.
 * Awake caches the City on the same GameObject and subscribes to trait-reveal and new-commandment
 * events, which adjust stored opinions, while OnEnable hooks the map's unraze event to add new
 * relations. AgeUpdate runs UpdateOpinions and then CheckBorderTransgressions; for each
 * same-island opinion, UpdateOpinions refreshes it periodically, ages it, raises concern and
 * shifts alliance and war inclination, which may send an envoy, start a war or end an alliance.
 * CreateAlliance and BreakAlliance change both this city's opinion and the partner's opinion of
 * us, so the two sides stay in step. The query helpers append filtered cities or opinions to lists
 * the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using UnityEngine;
using Random = System.Random;

// This class sort of handles all things inter-city, which will largely be happening through diplomacy.
[ProtoContract()]
public class CityRelations : GameTimeSystem, IAgeUpdate
{
    /// <summary>
    /// Keyed by the other city, with at most one opinion per city because additions check
    /// ContainsKey first; serialized so relations survive a save.
    /// </summary>
    [ProtoMember(1)]
    public ProtoWrap.Dictionary<City, CityOpinion> opinionsOfOthers = new ProtoWrap.Dictionary<City, CityOpinion>();

    // Called when an alliance was successfully created between two cities
    public static Action<City,City> OnAllianceCreated; // First City is who opens the event

    /// <summary>
    /// Ages counted since the last periodic opinion refresh; serialized so a save in mid-cycle
    /// resumes at the same point.
    /// </summary>
    [ProtoMember(2)]
    private int ageCounter;
    /// <summary>
    /// Not serialized; Awake sets it from the City component on the same GameObject.
    /// </summary>
    public City thisCity;

    private void Awake()
    {
        thisCity = GetComponent<City>();

        // When a trait is revealed, every opinion whose side is the revealed city, on either end,
        // receives the modifier for the revealed need.
        EventManager.Subscribe<GameEvents.CityTraitRevealedEvent>(e =>
        {
            foreach (var entry in opinionsOfOthers)
            {
                var opinion = entry.Value;
                
                if (e.city == opinion.ourCity || e.city == opinion.theirCity)
                {
                    bool changeHasHappended = false; // doctrine bonus applied?
                    
                    // Doctrine alignment opinion changes:
                    var defaultModifier = opinion.NeedOpinionModifier(e.need);
                    opinion.ModifyOpinion(defaultModifier);
                    
                    // Check for bonus:
                    if (opinion.ourCity.cProps.cityTraits.AllTraitsRevealed
                        && opinion.theirCity.cProps.cityTraits.AllTraitsRevealed)
                    {
                        // Counts the valid needs whose trait alignment is the same in both cities;
                        // this runs only once both cities have revealed all their traits.
                        int matchCount = Enum<Need>.Values
                            .Where(n => n.IsValid())
                            .Count(n =>
                                opinion.ourCity.cProps.cityTraits.GetTraitByNeed(n).alignment ==
                                opinion.theirCity.cProps.cityTraits.GetTraitByNeed(n).alignment);
                        
                        // With the asset defaults, 4 or more matches give +20, exactly 3 give 0,
                        // and fewer give -20.
                        float doctrineBonus = 
                            (matchCount >= 4) ? Values.diplomacy.traitAlignmentOpinionModifierNoDifference :
                            (matchCount >= 3) ? Values.diplomacy.traitAlignmentOpinionModifierSmallDifference :
                            Values.diplomacy.traitAlignmentOpinionModifierBigDifference;

                        // A zero bonus changes nothing and leaves no history entry, so the
                        // fallback below records the default modifier instead.
                        if (doctrineBonus != 0)
                        {
                            changeHasHappended = true;
                            opinion.ModifyOpinion(doctrineBonus);
                            opinion.OnRecentHistoryChange(doctrineBonus > 0,
                                OpinionAffectedBy.DoctrineTraitDifference);
                        }
                    }

                    // The fallback records the sign of the default modifier; a zero modifier is
                    // recorded as negative, because the test is strictly greater than zero.
                    if (!changeHasHappended)
                    {
                        // Give slight tip to player:
                        opinion.OnRecentHistoryChange(defaultModifier > 0, OpinionAffectedBy.DoctrineTraitDifference);
                    }
                }
            }
        }).AddTo(this);

        // Each new commandment is applied to every stored opinion, including opinions of cities on
        // other islands.
        EventManager.Subscribe<GameEvents.NewCommandmentEvent>(e =>
        {
            foreach (var opinion in opinionsOfOthers.Values)
            {
                opinion.ApplyCommandment(e.commandment);
            }
        }).AddTo(this);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A city that is unrazed is offered to this component as a new relation.
        Map.current.OnCityUnraized += AddNewCityRelationToRelationsList;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Map.current is checked here because the map may already be gone when the component is
        // disabled during teardown.
        if (Map.current != null)
        {
            Map.current.OnCityUnraized -= AddNewCityRelationToRelationsList;
        }
    }
    
    /// <summary>
    /// Ignores thisCity and cities already present, so repeated calls cannot add duplicates. A
    /// razed city is given no relation (it learns the others again in City.UnrazeCity), as
    /// AddAllExistingCitiesToRelationsList skips razed cities. The Relations panel is opened for
    /// cities already present as well.
    /// </summary>
    public void AddNewCityRelationToRelationsList(City city)
    {
        if (city == thisCity || thisCity.isRazed) return;
        
        if (!opinionsOfOthers.ContainsKey(city))
        {
            var opinion = new CityOpinion(thisCity, city);
            // The starting opinion is the sum of the need modifiers over all valid needs, so
            // doctrine alignment shapes the first value; a nonzero sum is also recorded in the
            // history.
            float defaultModifier = Enum<Need>.Values.Where(n => n.IsValid()).Select(opinion.NeedOpinionModifier).Sum();
            opinion.ModifyOpinion(defaultModifier);
            if(defaultModifier != 0)
                opinion.OnRecentHistoryChange(defaultModifier > 0, OpinionAffectedBy.DoctrineTraitDifference);
            
            // Existing commandments are applied after a 0.1 delay; by then the opinion has been
            // added to the dictionary, and the closure keeps hold of this opinion object.
            this.DelayAction(0.1f, () =>
            {
                foreach (var c in CommandmentManager.instance.commandments)
                {
                    opinion.ApplyCommandment(c);
                }
            });
            
            opinionsOfOthers.Add(city, opinion);

            // The tutorial flag is set only when the new city shares this city's island.
            if (thisCity.island == city.island)
            {
                TutorialFlags.Set(TutorialFlags.Flag.LandDiplomaticRelationExists);    
            }
        }
        InformationPanel.instance.Open("Relations");
    }

    public void RemoveCityFromRelationsList(City city)
    {
        // Removing a city that is not present does nothing.
        if (opinionsOfOthers.ContainsKey(city))
        {
            opinionsOfOthers.Remove(city);
        }
    }

    public void AddAllExistingCitiesToRelationsList()
    {
        for (var j = 0; j < Map.current.cities.Count; j++)
        {
            // Razed cities and this city are skipped here, and AddNewCityRelationToRelationsList
            // checks self again anyway.
            if (Map.current.cities[j] != thisCity && !Map.current.cities[j].isRazed)
            {
                AddNewCityRelationToRelationsList(Map.current.cities[j]);
            }
        }
    }

    // Applies a one-shot opinion change towards the given city
    public void ChangeOpinionOfCity(City city, OpinionAffectedBy affectedBy)
    {
        // Unknown cities and this city are ignored. A value of affectedBy not listed in the switch
        // still calls AddOpinionChange, but with a change of zero.
        if (city == thisCity) return;

        float change = 0f;
        if (opinionsOfOthers.ContainsKey(city))
        {
            switch (affectedBy)
            {
                case OpinionAffectedBy.BorderTransgression:
                    change = Values.diplomacy.GetBorderTransgression;
                    break;
                case OpinionAffectedBy.CreateAllianceCommandment:
                    change = Values.diplomacy.opinionForCreateAllianceCommandment;
                    break;
                case OpinionAffectedBy.BrokenAlliance:
                    change = Values.diplomacy.opinionForBrokenAlliance;
                    break;
                case OpinionAffectedBy.WageWarCommandment:
                    change = Values.diplomacy.opinionForWarCommandment;
                    break;
                case OpinionAffectedBy.WagedWarOnUs:
                    change = Values.diplomacy.warVictimOpinionModifier;
                    break;
                case OpinionAffectedBy.WagedWarOnAllies:
                    change = Values.diplomacy.opinionForAttackingAnAlly;
                    break;
                case OpinionAffectedBy.StopWarCommandment:
                    change = Values.diplomacy.opinionForDestroyWarCommandment;
                    break;
                case OpinionAffectedBy.WarAmbition:
                    change = Values.diplomacy.warAmbition;
                    break;
                case OpinionAffectedBy.Heckling:
                    change = Values.follower.hecklerOpinionChange;
                    break;
            }
            opinionsOfOthers[city].AddOpinionChange(change, affectedBy);
        }
    }

    // Called from the AgeEvent
    public void AgeUpdate()
    {
        UpdateOpinions();
        CheckBorderTransgressions();
    }

    // Iterates through all opinions and updates opnion over time and the different dispositions for war and alliance
    public void UpdateOpinions()
    {
        // Increments once per call, before the loop, so every opinion in this pass sees the same
        // counter.
        ageCounter++;
        int reputationAgeCount = GameTime.GetInstance().agesPerPeriod;
        var foundHateResult = false;
        var foundLoveResult = false;
        foreach (var opinion in opinionsOfOthers.Values)
        {
            // Opinions of cities on other islands are skipped entirely: they are not refreshed,
            // aged or given concern, and their inclinations do not move.
            if (opinion.ourCity.island != opinion.theirCity.island)
                continue;

            // The refresh fires when the counter passes agesPerPeriod plus the trait adjustment.
            // For example, with 4 ages per period and no adjustment, the counter reaches 5 on the
            // fifth call, the refresh fires and the counter resets to 0 below, so refreshes come
            // every 5 ages.
            if (ageCounter > reputationAgeCount + thisCity.TraitBonuses.OpinionChangeFrequancyAdjust)
            {
                opinion.UpdateOpinionWithCurrentModifiers();
            }

            // Runs on every call, unlike the periodic refresh just above.
            opinion.AgeUpdate();

            ConcernPassiveIncrease(opinion);
            UpdateAlliances(opinion);
            UpdateWar(opinion);
            
            // Only Hate and Love are tracked, for the thought cleanup after the loop.
            CityFeelings currentFeeling = opinion.GetCurrentFeeling();
            switch (currentFeeling)
            {
                case CityFeelings.Hate:
                    foundHateResult = true;
                    break;
                case CityFeelings.Love:
                    foundLoveResult = true;
                    break;
            }
        }

        // Thoughts! Remove thoughts if not applicable:
        if (!foundHateResult)
        {
            // War thoughts are cleared only when no same-island opinion is at Hate, and the
            // alliance thought only when none is at Love; a single such opinion keeps all of the
            // matching thoughts active.
            thisCity.cProps.cityThoughts.UnTriggerThought(ThoughtTrigger.GearingForWar, true);
            thisCity.cProps.cityThoughts.UnTriggerThought(ThoughtTrigger.WantWarButTrusting, true);
            thisCity.cProps.cityThoughts.UnTriggerThought(ThoughtTrigger.WantWarNotConfident, true);
            thisCity.cProps.cityThoughts.UnTriggerThought(ThoughtTrigger.WantWarNotEnoughWarriors, true);
        }
        if (!foundLoveResult)
        {
            thisCity.cProps.cityThoughts.UnTriggerThought(ThoughtTrigger.GearingForAlliance, true);
        }

        // The reset must come after the loop, so that every opinion sees the same refresh decision
        // on this call.
        if (ageCounter > reputationAgeCount + thisCity.TraitBonuses.OpinionChangeFrequancyAdjust)
        {
            ageCounter = 0;
        }
    }

    void ConcernPassiveIncrease(CityOpinion opinion)
    {
        // Concern grows with every age. With the default of 0.12 and nothing else raising it,
        // going from 0 to more than the alliance-or-war minimum of 80 takes about 667 ages.
        opinion.Concern += Values.diplomacy.concernIncreasePerAge;
    }

    // Alliance inclination update
    void UpdateAlliances(CityOpinion opinion)
    {
        var values = Values.diplomacy;

        // Each commandment whose condition applies to our city and whose target applies to theirs
        // adds +allianceChangeWhenCommandment for Alliance or subtracts it for NotAlliance, and
        // the sum is then scaled by faith. For example, two Alliance commandments and one
        // NotAlliance at 10 each give 10, which becomes 5 at a faith of 0.5.
        var commandmentBonuses = (
            from c in CommandmentManager.instance.commandments
            select c.CurrentFoundation
            into c
            where (c.action == Verb.Alliance || c.action == Verb.NotAlliance) &&
                  opinion.ourCity.IsApplicable(c.condition) && opinion.theirCity.IsApplicable(c.target)
            select c.action == Verb.Alliance
                ? values.allianceChangeWhenCommandment
                : -values.allianceChangeWhenCommandment
        ).Sum() * thisCity.CurrentFaith01.Value;

        var feeling = opinion.GetCurrentFeeling();
        // The diplomacy expertise bonus applies only while the feeling is Love or Like; for
        // example, level 5 at the default 0.1 adds 0.5.
        bool feelingAffectsExpertise = (feeling == CityFeelings.Love || feeling == CityFeelings.Like);
        float expertise = feelingAffectsExpertise
            ? values.diplomacyExpertiseBonusInclination * thisCity.cProps.expertise.GetLevel(ExpertiseType.Diplomacy)
            : 0;

        var changeAmount = feeling.AllianceInclinationModifier() + commandmentBonuses + expertise;

        // Inclination is always kept between 0 and 100.
        opinion.allianceInclination = Mathf.Clamp(opinion.allianceInclination + changeAmount, 0, 100);

        // The feeling is read again here, but it does not depend on the inclination that was just
        // changed, so it matches the feeling read above.
        bool getAllianceEvent = (changeAmount > 0 && opinion.GetCurrentFeeling() == CityFeelings.Love);
        if (getAllianceEvent)
        {
            // The GearingForAlliance thought shows only while inclination is still below the
            // minimum; once it reaches the minimum, an envoy can take over.
            if (opinion.allianceInclination < Values.diplomacy.minimunAllianceInclinationNeeded)
            {
                opinion.ourCity.cProps.cityThoughts.TriggerThought(ThoughtTrigger.GearingForAlliance, new Thought.ArgumentTarget(opinion.theirCity));
            }
        }
        else
        {
            // Clears GearingForAlliance only when its target is this opinion's city, so a thought
            // aimed at another city stays.
            var citythoughts = opinion.ourCity.cProps.cityThoughts;
            if (citythoughts.IsThoughtTriggered(ThoughtTrigger.GearingForAlliance))
            {
                var arg = citythoughts.GetArgumentTarget(ThoughtTrigger.GearingForAlliance);
                if (opinion.theirCity == arg.city) citythoughts.UnTriggerThought(ThoughtTrigger.GearingForAlliance, true);
            }
        }

        // An alliance that is possible sends an envoy unless one is already on the way. The break
        // check runs only when no alliance is possible, and IsAlliancePossible already excludes
        // allied pairs.
        if (values.IsAlliancePossible(opinion))
        {
            if (!opinion.SendingDiplomat)
            {
                opinion.ourCity.cProps.diplomacy.TrySendAllianceEnvoy(opinion);
            }
        }
        else if (values.IsAllianceBreakable(opinion))
        {
            BreakAlliance(opinion);
        }
    }

    // War inclination update
    void UpdateWar(CityOpinion opinion)
    {
        var values = Values.diplomacy;

        // Follows the same rule as the alliance bonus: matching War commandments add and NotWar
        // commandments subtract warChangeWhenCommandment, and the sum is scaled by faith.
        var commandmentBonuses = (
            from c in CommandmentManager.instance.commandments
            select c.CurrentFoundation
            into c
            where (c.action == Verb.War || c.action == Verb.NotWar) && opinion.ourCity.IsApplicable(c.condition) &&
                  opinion.theirCity.IsApplicable(c.target)
            select c.action == Verb.War
                ? values.warChangeWhenCommandment
                : -values.warChangeWhenCommandment
        ).Sum() * thisCity.CurrentFaith01.Value;

        var changeAmount = opinion.GetCurrentFeeling().WarInclinationModifier() + commandmentBonuses;

        // Computed before the clamp, from the raw change and the current feeling.
        bool getWarEvent = (changeAmount > 0 && opinion.GetCurrentFeeling() == CityFeelings.Hate);
        opinion.warInclination = Mathf.Clamp(opinion.warInclination + changeAmount, 0, 100);
        if (getWarEvent)
        {
            // The war threshold includes its minimum, while IsAlliancePossible requires
            // inclination to be strictly above its own minimum.
            if (opinion.warInclination >= values.minWarInclinationNeeded)
            {
                opinion.ourCity.cProps.diplomacy.TryCreateWar(opinion);
            }
            else
            {
                // Feeling war but doesn't think it's time yet:
                opinion.ourCity.cProps.cityThoughts.TriggerThought(ThoughtTrigger.GearingForWar, new Thought.ArgumentTarget(opinion.theirCity));
            }
        }
        else
        {
            var citythoughts = opinion.ourCity.cProps.cityThoughts;
            // Any of these four war thoughts is cleared when it targets this opinion's city and
            // there is no war event this age.
            ThoughtTrigger[] warThoughts = {ThoughtTrigger.GearingForWar, ThoughtTrigger.WantWarButTrusting, ThoughtTrigger.WantWarNotConfident, ThoughtTrigger.WantWarNotEnoughWarriors};
            foreach (var w in warThoughts)
            {
                if (citythoughts.IsThoughtTriggered(w))
                {
                    var arg = citythoughts.GetArgumentTarget(w);
                    if (opinion.theirCity == arg.city)
                        opinion.ourCity.cProps.cityThoughts.UnTriggerThought(w, true);                    
                }
            }
        }
    }
    
    public void BreakAlliance(CityOpinion opinion)
    {
        // The partner's opinion of us is fetched so that both sides can be updated together.
        var partnerOpinion = opinion.theirCity.cityRelations.GetOpinionByCity(thisCity);

        // Both sides must be marked allied; each side's inclination is then halved, for example
        // from 80 to 40, rather than reset.
        if (opinion.areAllied && partnerOpinion.areAllied)
        {
            opinion.areAllied = false;
            opinion.allianceInclination = opinion.allianceInclination / 2;
            partnerOpinion.areAllied = false;
            partnerOpinion.allianceInclination = partnerOpinion.allianceInclination / 2;
            
            // The AllianceEnded event carries only this city.
            EventManager.Invoke(GameEvents.CityEvent.AllianceEnded(thisCity));
            
            AudioClip audioClip = GlobalSFXStore.Store.eventAllianceEnded;
            SFXPlayer.Instance.PlayOneShot(audioClip);
        }
    }

    public void CreateAlliance(City otherCity)
    {
        // Both sides start at the maximum inclination of 100, each city gains 1 Esteem, and the
        // global alliance count goes up by one.
        var opinion = GetOpinionByCity(otherCity);
        var partnerOpinion = otherCity.cityRelations.GetOpinionByCity(thisCity);

        // Should not be able to ally if an alliance already exists, but just in case
        if (!opinion.areAllied && !partnerOpinion.areAllied)
        {
            opinion.areAllied = true;
            partnerOpinion.areAllied = true;
            opinion.allianceInclination = 100f;
            partnerOpinion.allianceInclination = 100f;

            EventManager.Invoke(GameEvents.CityEvent.AllianceStarted(thisCity));
            Statistics.GetInstance().Data.allianceCount++;

            thisCity.ModifyNeed(Need.Esteem, +1f);
            otherCity.ModifyNeed(Need.Esteem, +1f);
            
            AudioClip audioClip = GlobalSFXStore.Store.eventAllianceStarted;
            // A missing clip only logs a warning, and the alliance is still created.
            if (audioClip)
            {
                SFXPlayer.Instance.PlayOneShot(audioClip);
            }
            else
            {
                Debug.LogWarning("Audioclip: eventAllianceStarted is missing");
            }

            if (OnAllianceCreated != null)
            {
                // The static callback receives this city first and the partner second.
                OnAllianceCreated(thisCity, otherCity);
            }
        }
    }

    public CityOpinion GetOpinionByCity(City city)
    {
        // Returns null for a city with no relation; CheckBorderTransgressions relies on this.
        if(opinionsOfOthers.ContainsKey(city))
            return opinionsOfOthers[city];
        return null;
    }


    // Followers from other cities inside our influence lower our opinion of their home city
    public void CheckBorderTransgressions()
    {
        // Each foreign follower counts separately, so three followers from the same unallied city
        // apply three opinion changes and add three times the concern increase in one age.
        var inhabitants = thisCity.influence.followers;
        foreach (var fol in inhabitants)
        {
            // Lives in another city
            if (fol.homeCity != thisCity)
            {
                var concernedCityOpinion = GetOpinionByCity(fol.homeCity);
                // Followers from allied cities, and from cities with no relation, are ignored.
                if (concernedCityOpinion != null && !concernedCityOpinion.areAllied) // If not allied with cities inhabitants
                {
                    ChangeOpinionOfCity(fol.homeCity, OpinionAffectedBy.BorderTransgression);
                    concernedCityOpinion.Concern += Values.diplomacy.concernIncreaseBorderTransgression; // Added concern
                }
            }
        }
    }

    /// <summary>
    /// Returns true on the first opinion at war, and false when there are no opinions.
    /// </summary>
    public bool IsCurrentlyAtWar()
    {
        foreach (var op in opinionsOfOthers.Values)
        {
            if (op.atWar) return true;
        }
        return false;
    }

    public bool IsCurrentlySendingDiplomats()
    {
        foreach (var op in opinionsOfOthers.Values)
        {
            if (op.SendingDiplomat) return true;
        }
        return false;
    }

    /// <summary>
    /// Resets every opinion, including opinions of cities on other islands.
    /// </summary>
    public void ResetAllWarInclinations()
    {
        foreach (var op in opinionsOfOthers.Values)
        {
            op.warInclination = 0;
        }
    }

    /// <summary>
    /// Appends to the list without clearing it first; the caller owns the list.
    /// </summary>
    public void GetAllNonFriendlyCitiesNonAlloc(List<City> result)
    {
        foreach (var op in opinionsOfOthers.Values)
        {
            var feeling = op.GetCurrentFeeling();
            if (!op.areAllied && feeling != CityFeelings.Love && feeling != CityFeelings.Like)
            {
                result.Add(op.theirCity);
            }
        }
    }

    /// <summary>
    /// Allied cities count as friendly whatever the feeling, so an allied city that is disliked
    /// appears here and in GetAllHostileCities.
    /// </summary>
    public void GetAllFriendlyCities(List<City> cityList)
    {
        foreach (var op in opinionsOfOthers.Values)
        {             
            var feeling = op.GetCurrentFeeling();
            if (op.areAllied || feeling == CityFeelings.Love || feeling == CityFeelings.Like)
            {
                cityList.Add(op.theirCity);
            }
        }
    }

    /// <summary>
    /// Unlike GetAllFriendlyCities, this looks only at the feeling and ignores alliance status.
    /// </summary>
    public void GetAllFriendlyOpinions(List<CityOpinion> opinionList)
    {
        foreach (var op in opinionsOfOthers.Values)
        {
            var feeling = op.GetCurrentFeeling();
            if (feeling == CityFeelings.Love || feeling == CityFeelings.Like)
            {
                opinionList.Add(op);
            }
        }
    }

    public void GetAllHostileOpinions(List<CityOpinion> opinionList)
    {
        foreach (var op in opinionsOfOthers.Values)
        {
            var feeling = op.GetCurrentFeeling();
            if (op.atWar || feeling == CityFeelings.Dislike || feeling == CityFeelings.Hate)
            {
                opinionList.Add(op);
            }
        }
    }
    
    public void GetAllHostileCities(List<City> result)
    {
        foreach (var op in opinionsOfOthers.Values)
        {
            var feeling = op.GetCurrentFeeling();
            if (op.atWar || feeling == CityFeelings.Dislike || feeling == CityFeelings.Hate)
            {
                result.Add(op.theirCity);
            }
        }
    }

    /// <summary>
    /// Uses the same test as GetAllHostileCities, but counts the matches instead of collecting
    /// them.
    /// </summary>
    public int GetHostileCityCount()
    {
        int count = 0;
        foreach (var op in opinionsOfOthers.Values)
        {
            var feeling = op.GetCurrentFeeling();
            if (op.atWar || feeling == CityFeelings.Dislike || feeling == CityFeelings.Hate)
            {
                count++;
            }
        }
        return count;
    }

    // Cities we are not at war with and neither hate nor dislike
    public void GetAllNonHostileCities(List<City> cities)
    {
        foreach (var op in opinionsOfOthers.Values)
        {
            var feeling = op.GetCurrentFeeling();
            // The exact complement of the hostile test, so every opinion falls into exactly one of
            // the two sets.
            if (!op.atWar && feeling != CityFeelings.Hate && feeling != CityFeelings.Dislike)
            {
                cities.Add(op.theirCity);
            }
        }
    }

    public void GetAllNonAllies(List<City> cityList)
    {
        foreach (var op in opinionsOfOthers.Values)
        {            
            if (!op.areAllied)
            {
                cityList.Add(op.theirCity);
            }
        }
    }

    /// <summary>
    /// Returns false for a city with no relation.
    /// </summary>
    public bool IsAlliedToCity(City city)
    {
        if (opinionsOfOthers.ContainsKey(city))
            return opinionsOfOthers[city].areAllied;
        return false;
    }
}
