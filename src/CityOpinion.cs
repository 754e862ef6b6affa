using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// What one city (ourCity) thinks of another (theirCity): a numeric opinion mapped onto a feeling
/// by the bounds in DiplomacyValues, the inclinations towards alliance and war, the concern, and
/// the history of what changed the opinion.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class CityOpinion
{
    [ProtoMember(1)]
    public City ourCity;
    [ProtoMember(2)]
    public City theirCity;

    [ProtoMember(3)]
    private float opinion;

    [ProtoMember(4)]
    public float allianceInclination;
    [ProtoMember(5)]
    public float warInclination;
    [ProtoMember(6)]
    public bool areAllied;
    [ProtoMember(7)]
    public bool atWar;

    [ProtoMember(8)]
    private float concern;
    /// <summary>
    /// Ranges from 0 to 100, like the thresholds it is compared with.
    /// </summary>
    public float Concern
    {
        get { return concern; }
        set { concern = Mathf.Clamp(value, 0f, 100f); }
    }

    [ProtoMember(9)]
    public bool canTradeDirectly = true;

    /// <summary>
    /// Sum of every opinion change so far, by what caused it.
    /// </summary>
    [ProtoMember(10)]
    public ProtoWrap.Dictionary<OpinionAffectedBy, float> historicOpinionModifiers = new ProtoWrap.Dictionary<OpinionAffectedBy, float>();

    [ProtoMember(11)]
    private RecentHistory recentHistory = new RecentHistory();

    /// <summary>
    /// Newest first.
    /// </summary>
    public List<RecentHistory.RecentChange> RecentHistoryChanges
    {
        get { return recentHistory._entries; }
    }

    /// <summary>
    /// True while our city's diplomat is on its way to theirCity.
    /// </summary>
    public bool SendingDiplomat
    {
        get
        {
            var diplomat = ourCity.cProps.diplomacy.Diplomat;
            return diplomat.isSome && diplomat.value != null && diplomat.value.OtherCity == theirCity;
        }
    }

    private CityOpinion() { }

    public CityOpinion(City ourCity, City theirCity)
    {
        this.ourCity = ourCity;
        this.theirCity = theirCity;
    }

    public CityFeelings GetCurrentFeeling()
    {
        var values = Values.diplomacy;
        if (opinion >= values.loveMinValue) return CityFeelings.Love;
        if (opinion > values.indifferenceMaxValue) return CityFeelings.Like;
        if (opinion >= values.indifferenceMinValue) return CityFeelings.Indifference;
        if (opinion > values.hateMaxValue) return CityFeelings.Dislike;
        return CityFeelings.Hate;
    }

    /// <summary>
    /// The opinion stays between -100 and 100.
    /// </summary>
    public void ModifyOpinion(float amount)
    {
        opinion = Mathf.Clamp(opinion + amount, -100f, 100f);
    }

    public void OverrideOpinion(float value)
    {
        opinion = Mathf.Clamp(value, -100f, 100f);
    }

    /// <summary>
    /// Applies a one-shot change and records it in the history.
    /// </summary>
    public void AddOpinionChange(float change, OpinionAffectedBy affectedBy)
    {
        ModifyOpinion(change);
        AddToHistoricModifiers(affectedBy, change);
        if (change != 0f)
        {
            OnRecentHistoryChange(change > 0f, affectedBy);
        }
    }

    private void AddToHistoricModifiers(OpinionAffectedBy affectedBy, float change)
    {
        float sum;
        historicOpinionModifiers.TryGetValue(affectedBy, out sum);
        historicOpinionModifiers[affectedBy] = sum + change;
    }

    /// <summary>
    /// Logs the change with the calendar's current cycle and period.
    /// </summary>
    public void OnRecentHistoryChange(bool positive, OpinionAffectedBy type, bool force = false)
    {
        var calendar = CalendarProgressionSystem.instance;
        int cycle = calendar != null ? calendar.CurrentCycle : 1;
        int period = calendar != null ? calendar.CurrentPeriod : 1;
        recentHistory.OnOpinionChange(type, positive, cycle, period, force);
    }

    public void IncreaseAllianceInclination()
    {
        allianceInclination = Mathf.Clamp(allianceInclination + Values.diplomacy.successfulDiplomatAllianceInclinationIncrease, 0f, 100f);
    }

    /// <summary>
    /// How the two cities' traits on this need sit together, once both are revealed: the same
    /// leaning is loved, both neutral liked, one neutral disliked, opposite leanings hated.
    /// </summary>
    public float NeedOpinionModifier(Need need)
    {
        CityTrait ours = ourCity.cProps.cityTraits.GetTraitByNeed(need, true);
        CityTrait theirs = theirCity.cProps.cityTraits.GetTraitByNeed(need, true);
        if (ours == null || theirs == null) return 0f;

        var values = Values.diplomacy;
        if (ours.alignment == theirs.alignment)
        {
            return ours.alignment == TraitAlignment.Neutral ? values.likeDoctrine : values.loveDoctrine;
        }
        if (ours.alignment == TraitAlignment.Neutral || theirs.alignment == TraitAlignment.Neutral)
        {
            return values.dislikeDoctrine;
        }
        return values.hateDoctrine;
    }

    /// <summary>
    /// One-shot changes when a commandment is made whose condition fits our city and whose target
    /// fits theirs.
    /// </summary>
    public void ApplyCommandment(Commandment commandment)
    {
        var foundation = commandment.CurrentFoundation;
        if (!ourCity.IsApplicable(foundation.condition) || !theirCity.IsApplicable(foundation.target)) return;

        var values = Values.diplomacy;
        switch (foundation.action)
        {
            case Verb.Alliance:
                AddOpinionChange(values.opinionForCreateAllianceCommandment, OpinionAffectedBy.CreateAllianceCommandment);
                Concern += values.concernIncreaseWhenAllianceCommandment;
                break;
            case Verb.NotAlliance:
                AddOpinionChange(values.opinionForDestroyAllianceCommandment, OpinionAffectedBy.StopAllianceCommandment);
                break;
            case Verb.War:
                AddOpinionChange(values.opinionForCreateWarCommandment, OpinionAffectedBy.WageWarCommandment);
                Concern += values.concernIncreaseWhenWarCommandment;
                break;
            case Verb.NotWar:
                AddOpinionChange(values.opinionForDestroyWarCommandment, OpinionAffectedBy.StopWarCommandment);
                break;
        }
    }

    /// <summary>
    /// The periodic change over time: each commandment both cities like (or both dislike) raises
    /// the opinion, each one they disagree on lowers it.
    /// </summary>
    public void UpdateOpinionWithCurrentModifiers()
    {
        var values = Values.diplomacy;
        float change = 0f;
        foreach (var commandment in CommandmentManager.instance.commandments)
        {
            var ourState = ourCity.cProps.faith.GetLikedStateOfCommandment(commandment);
            var theirState = theirCity.cProps.faith.GetLikedStateOfCommandment(commandment);
            if (ourState == CityFaith.CommandmentLikeState.Neutral || theirState == CityFaith.CommandmentLikeState.Neutral) continue;

            change += ourState == theirState ? values.sharingCommandmentViews : -values.baseDislikeForDisagreeingOnCommandments;
        }

        if (change != 0f)
        {
            AddOpinionChange(change, OpinionAffectedBy.CommandmentViews);
        }
    }

    /// <summary>
    /// Each age, their war ambition costs opinion for every level of their warfare expertise.
    /// </summary>
    public void AgeUpdate()
    {
        int level = theirCity.cProps.expertise.GetLevel(ExpertiseType.Warfare);
        if (level > 0)
        {
            AddOpinionChange(Values.diplomacy.warAmbition * level, OpinionAffectedBy.WarAmbition);
        }
    }
}
