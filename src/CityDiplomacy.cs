/*
 * Runs one city's diplomacy: it rolls for alliance envoys, compares military power to decide on
 * war, and, once a war starts, marks both cities' opinions, takes a war-power snapshot for each,
 * registers the war instance with both and cancels their pending trades. Update prunes finished
 * wars every frame and drops the power snapshot once no war remains. Wars, the snapshot and the
 * diplomat are saved through protobuf members 1 to 3. The heckler is not saved, so it is empty
 * after loading.
 */
using Smooth.Algebraics;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Pools;
using ProtoBuf;


[ProtoContract]
public class CityDiplomacy : MonoBehaviour
{
    private City thisCity;

    [ProtoMember(1, OverwriteList = true)]
    private List<War.Instance> currentWars;
    public bool IsAtWar { get { return currentWars.Count > 0; } }
    public War.Instance GetFirstWarInstance { get { return currentWars.Count > 0 ? currentWars[0] : null; } }

    [ProtoContract]
    public class WarPower
    {
        public float power;
        public float foodBonus;
        public float metalBonus;
        public float expertiseBonus;
    }
    [ProtoMember(2)]
    private WarPower atWarPower;
    public WarPower AtWarPower { get { return atWarPower; } }

    [ProtoMember(3)]
    private SimpleFollower diplomat;
    public Option<SimpleFollower> Diplomat
    {
        get { return Option.Create(diplomat); }
        // Assigning None stores null, which Option.Create turns back into None on the next read.
        set { diplomat = value.isSome ? value.value : null; }
    }

    private Option<SimpleFollower> heckler;
    public bool HecklerIsActive { get { return heckler.isSome; } }

    private void Awake()
    {
        thisCity = GetComponent<City>();
        if(currentWars == null)
        {
            currentWars = new List<War.Instance>();
        }
    }

    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        if(currentWars == null)
        {
            currentWars = new List<War.Instance>();
        }
    }

    private void Update()
    {
        CleanWarList();
        if(!IsAtWar)
        {
            atWarPower = null;
        }
    }

    private void CleanWarList()
    {
        for(int i = 0; i < currentWars.Count; i++)
        {
            War.Instance war = currentWars[i];
            if(war.IsWarOver)
            {
                // Decrementing i after removal makes the next iteration re-check the element that
                // shifted into this slot.
                currentWars.RemoveAt(i--);
            }
        }
    }

    public void TrySendAllianceEnvoy(CityOpinion opinion)
    {
        // Envoys only travel between cities on the same island, and only when the random
        // inclination roll passes.
        if(thisCity.island != opinion.theirCity.island || !IsSendingDiplomatAllowed(opinion))
        {
            return;
        }

        SpawnDiplomat(opinion.theirCity, true);
    }

    /// <summary>
    /// Changes both the city's opinion of the other city and the other city's opinion of this city.
    /// </summary>
    public void BreakAlliance(CityOpinion opinion)
    {
        // Only their opinion of us takes the opinion penalty and the BrokenAlliance history entry;
        // our opinion loses just the alliance flag and inclination.
        CityOpinion theirOpinionOfUs = opinion.theirCity.cityRelations.GetOpinionByCity(opinion.ourCity);
        opinion.areAllied = false;
        theirOpinionOfUs.areAllied = false;

        opinion.allianceInclination = 0f;
        theirOpinionOfUs.allianceInclination = 0f;

        theirOpinionOfUs.ModifyOpinion(Values.diplomacy.opinionForBrokenAlliance);
        theirOpinionOfUs.OnRecentHistoryChange(false, OpinionAffectedBy.BrokenAlliance, false);
    }

    public void TryCreateWar(CityOpinion opinion)
    {
        City theirCity = opinion.theirCity;
        bool ignoreWar = thisCity.TraitBonuses.DontStartWars;
        if(ignoreWar)
        {
            // The thought still fires for trusting cities, but the shared condition below then
            // always returns without a war.
            thisCity.cProps.cityThoughts.TriggerThought(ThoughtTrigger.WantWarButTrusting, new Thought.ArgumentTarget(opinion.theirCity));
        }
        if(ignoreWar 
            || thisCity.island != theirCity.island 
            || theirCity.cityRelations.IsCurrentlyAtWar()
            || opinion.Concern <= Values.diplomacy.minimumConcernToAllianceOrWar
            || thisCity.WarriorCount == 0
            || theirCity.WarriorCount == 0)
        {
            return;
        }

        float ourPower = War.CalculateMilitaryPower(thisCity, true);
        float theirPower = War.CalculateMilitaryPower(theirCity, true);

        // Example: ourPower 40 against theirPower 90 exceeds 90/3 = 30, so war starts on a coin
        // flip above 0.5; ourPower 20 is below 30, so only the not-confident thought fires.
        if(ourPower > theirPower)
        {
            CreateWar(opinion);
        }
        else if(ourPower > theirPower / 3f)
        {
            float numberChosen = UnityEngine.Random.value;
            if(numberChosen > 0.5f)
            {
                CreateWar(opinion);
            }
            else
            {
                thisCity.cProps.cityThoughts.TriggerThought(ThoughtTrigger.WantWarNotConfident, new Thought.ArgumentTarget(opinion.theirCity));
            }
        }
        else 
        {
            thisCity.cProps.cityThoughts.TriggerThought(ThoughtTrigger.WantWarNotConfident, new Thought.ArgumentTarget(opinion.theirCity));
        }
    }

    private bool IsSendingDiplomatAllowed(CityOpinion opinion)
    {
        // Roll in 0 to 100 against allianceInclination, so an inclination of 25 passes about a
        // quarter of the time; no envoy is sent while either city already has diplomats out.
        float randomInclinationCheck = UnityEngine.Random.Range(0f, 100f);
        bool attemptToTryDiplomacy = randomInclinationCheck <= opinion.allianceInclination
            && !opinion.areAllied
            && !thisCity.cityRelations.IsCurrentlySendingDiplomats()
            && !opinion.theirCity.cityRelations.IsCurrentlySendingDiplomats();
        return attemptToTryDiplomacy;
    }

    private void CreateWar(CityOpinion opinion)
    {
        // Rechecks warrior counts because SpawnDiplomat and other callers may reach here without
        // going through TryCreateWar's checks.
        if(thisCity.WarriorCount == 0)
        {
            thisCity.cProps.cityThoughts.TriggerThought(ThoughtTrigger.WantWarNotEnoughWarriors, new Thought.ArgumentTarget(opinion.theirCity));
        }
        if(thisCity.WarriorCount == 0 || opinion.theirCity.WarriorCount == 0)
        {
            UnityEngine.Debug.LogWarningFormat("Cannot create war between {0} and {1}. One or more cities do not have warriors.", thisCity.CityName, opinion.theirCity.CityName);
            return;
        }

        // sum up total history of all opinions of a thing
        Dictionary<ReasonForWar, float> warReasons = DictionaryPool<ReasonForWar, float>.Instance.Borrow();
        foreach(var historyValue in opinion.historicOpinionModifiers) // value == opinion modified, key == what opinion modifed by
        {
            ReasonForWar reasonForWar = WarReasonFromAffectedBy(historyValue.Key);
            if(warReasons.ContainsKey(reasonForWar))
            {
                warReasons[reasonForWar] += historyValue.Value;
            }
            else 
            {
                warReasons.Add(reasonForWar, historyValue.Value);
            }
        }

        // find the war reason with the lowest opinion total
        ReasonForWar maxReason = ReasonForWar.Count;
        // Starting at zero means only reasons with a negative total can be chosen; the most
        // negative one wins. Example: BorderControl -5, Hate -12, Religion 3 gives Hate. If no
        // total is negative, Count remains and falls back to Hate below.
        float maxReasonAmount = 0f;
        foreach(var warReason in warReasons)
        {
            float reasonAmount = warReason.Value;
            if(reasonAmount < maxReasonAmount)
            {
                maxReasonAmount = reasonAmount;
                maxReason = warReason.Key;
            }
        }
        if(maxReason == ReasonForWar.Count)
        {
            maxReason = ReasonForWar.Hate;
        }
        
        CityOpinion theirOpinionOfUs = opinion.theirCity.cityRelations.GetOpinionByCity(thisCity);
        opinion.atWar = true;
        theirOpinionOfUs.atWar = true;

        // Each side takes its snapshot before the war is created; if either city already has one
        // from an earlier war, that snapshot is kept.
        TryGenerateAtWarPower();
        opinion.theirCity.cProps.diplomacy.TryGenerateAtWarPower();

        War.Instance warInstance = Map.current.war.CreateAndAttack(thisCity, opinion.theirCity, maxReason);
        // The instance is added to both cities' lists only when CreateAndAttack returns one, but
        // both opinions stay marked at war either way.
        if(warInstance != null)
        {
            AddWarInstance(warInstance);
            opinion.theirCity.cProps.diplomacy.AddWarInstance(warInstance);
        }
        DictionaryPool<ReasonForWar, float>.Instance.Release(warReasons);

        thisCity.cProps.trade.AbortPossibleTradesOnWar(opinion.theirCity);
        opinion.theirCity.cProps.trade.AbortPossibleTradesOnWar(thisCity);
    }

    public void TryGenerateAtWarPower()
    {
        // Only the first call per war period builds the snapshot; it is rebuilt only after Update
        // has cleared it.
        if(atWarPower != null)
        {
            return;
        }

        atWarPower = new WarPower();
        atWarPower.power = War.GetWarStrength(thisCity);
        atWarPower.foodBonus = War.GetWarStrengthBonusFood(thisCity);
        atWarPower.metalBonus = War.GetWarStrengthBonusMetal(thisCity);
        atWarPower.expertiseBonus = War.GetWarStrengthBonusExpertise(thisCity);;
    }

    public void AddWarInstance(War.Instance instance)
    {
        currentWars.Add(instance);
    }

    private ReasonForWar WarReasonFromAffectedBy(OpinionAffectedBy affectedBy)
    {
        // Several opinion causes share a reason; any cause not listed counts as Hate.
        switch(affectedBy)
        {
            case OpinionAffectedBy.BorderTransgression:
                return ReasonForWar.BorderControl;
            case OpinionAffectedBy.BrokenAlliance:
            case OpinionAffectedBy.WagedWarOnUs:
                return ReasonForWar.Hate;
            case OpinionAffectedBy.CreateAllianceCommandment:
                return ReasonForWar.HelpingAllies;
            case OpinionAffectedBy.CommandmentViews:
            case OpinionAffectedBy.WageWarCommandment:
            case OpinionAffectedBy.StopWarCommandment:
                return ReasonForWar.Religion;
            case OpinionAffectedBy.WagedWarOnAllies:
                return ReasonForWar.HelpingAllies;
            case OpinionAffectedBy.WarAmbition:
                return ReasonForWar.Ambition;
            case OpinionAffectedBy.Heckling:
                return ReasonForWar.Heckling;
            default:
                return ReasonForWar.Hate;
        }
    }

    public void SpawnDiplomat(City theirCity, bool alliance, float percentIncrease = 0f)
    {
        Tile ourTile = thisCity.centerTile;
        Tile theirTile = theirCity.centerTile;
        Island island = thisCity.island;
        List<Point> path = ListPool<Point>.Instance.Borrow();
        island.FindPath(ourTile, theirTile, path, false);

        // With no path between the centres, nothing is spawned.
        if(path.Count == 0)
        {
            return;
        }

        // Both diplomats are placed near the target city, 11 and 8 steps from the end of the path,
        // but never before its midpoint. Example: 30 points gives indices 19 and 22; 10 points
        // gives 5 for both, so the two share a tile.
        int firstDiplomatIndex = Mathf.Max(path.Count - 11, path.Count / 2);
        int secondDiplomatIndex = Mathf.Max(path.Count - 8, path.Count / 2);

        Point firstPoint = path[firstDiplomatIndex];
        Point secondPoint = path[secondDiplomatIndex];
        // Both points are read from the path before the pooled list goes back to the pool.
        ListPool<Point>.Instance.Release(path);

        Tile firstTile = island.GetTile(firstPoint);
        Tile secondTile = island.GetTile(secondPoint);

        SimpleFollowerCreator.instance.CreateDiplomatFollowers(Map.current, island, thisCity, theirCity, firstTile, secondTile, true, alliance, percentIncrease);
    }

    public void SendHeckler(City otherCity)
    {
        // Replaces any current heckler reference; ResetHeckler clears it so HecklerIsActive turns
        // false.
        heckler = Option.Create(SimpleFollowerCreator.instance.CreateHecklerFollower(thisCity.map, thisCity.island, thisCity, otherCity));
    }

    public void ResetHeckler()
    {
        heckler = Option<SimpleFollower>.None;
    }

    public void CancelParticipatingWars(bool weDied)
    {
        // Finished wars may still be in the list until the next Update prunes them, so they are
        // cancelled too.
        foreach(var war in currentWars)
        {
            war.Cancel(thisCity, weDied);
        }
    }
}
