/*
 * Stores a follower's six need levels as Float01 values and supports arithmetic, averaging and
 * access by Need. The float constructor and Modify pass raw results through ToFloat01. Get, Set
 * and AsEnumerable map each Need to its field: Fellowship to social, Sustenance to food and
 * Surplus to abundance. FollowerNeeds uses the equality operators to spot an unset record after
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Smooth.Algebraics;
using UI;


[ProtoContract]
public struct Needs
{
    [ProtoMember(1)]
    public Float01 social;

    [ProtoMember(2)]
    public Float01 food;

    [ProtoMember(3)]
    public Float01 offspring;

    [ProtoMember(4)]
    public Float01 safety;

    [ProtoMember(5)]
    public Float01 abundance;

    [ProtoMember(6)]
    public Float01 esteem;


    /// <summary>
    /// Each raw float goes through ToFloat01; the operators below rely on this to turn their
    /// unchecked sums, differences and quotients back into Float01 values.
    /// </summary>
    public Needs(float social, float food, float offspring, float safety, float abundance, float esteem)
    {
        this.social = social.ToFloat01();
        this.food = food.ToFloat01();
        this.offspring = offspring.ToFloat01();
        this.safety = safety.ToFloat01();
        this.abundance = abundance.ToFloat01();
        this.esteem = esteem.ToFloat01();
    }

    /// <summary>
    /// Takes values already in Float01 form and stores them unchanged.
    /// </summary>
    public Needs(Float01 social, Float01 food, Float01 offspring, Float01 safety, Float01 abundance, Float01 esteem)
    {
        this.social = social;
        this.food = food;
        this.offspring = offspring;
        this.safety = safety;
        this.abundance = abundance;
        this.esteem = esteem;
    }

    public static Needs operator +(Needs a, Needs b) =>
        new Needs(a.social.Value + b.social.Value,
            a.food.Value + b.food.Value,
            a.offspring.Value + b.offspring.Value,
            a.safety.Value + b.safety.Value,
            a.abundance.Value + b.abundance.Value,
            a.esteem.Value + b.esteem.Value);

    public static Needs operator -(Needs a, Needs b) =>
        new Needs(a.social.Value - b.social.Value,
            a.food.Value - b.food.Value,
            a.offspring.Value - b.offspring.Value,
            a.safety.Value - b.safety.Value,
            a.abundance.Value - b.abundance.Value,
            a.esteem.Value - b.esteem.Value);

    /// <summary>
    /// Divides every field by f; an f of zero gives infinities, or NaN for zero fields, before
    /// conversion.
    /// </summary>
    public static Needs operator /(Needs a, float f) =>
        new Needs(
            a.social.Value / f,
            a.food.Value / f,
            a.offspring.Value / f,
            a.safety.Value / f,
            a.abundance.Value / f,
            a.esteem.Value / f);

    /// <summary>
    /// Zips the two six-item sequences, which share the same order, and is true only if every pair
    /// of Float01 values compares equal with ==.
    /// </summary>
    public static bool operator ==(Needs a, Needs b) =>
        a.AsEnumerable().Zip(b.AsEnumerable(), (t1, t2) => t1._2 == t2._2).All(b_ => b_);

    public static bool operator !=(Needs a, Needs b) => !(a == b);

    /// <summary>
    /// This order fixes the field pairing used by == and the set of values averaged by Average();
    /// each of the six Need values appears once.
    /// </summary>
    public IEnumerable<Smooth.Algebraics.Tuple<Need, Float01>> AsEnumerable()
    {
        yield return Smooth.Algebraics.Tuple.Create(Need.Fellowship, social);
        yield return Smooth.Algebraics.Tuple.Create(Need.Sustenance, food);
        yield return Smooth.Algebraics.Tuple.Create(Need.Offspring, offspring);
        yield return Smooth.Algebraics.Tuple.Create(Need.Safety, safety);
        yield return Smooth.Algebraics.Tuple.Create(Need.Surplus, abundance);
        yield return Smooth.Algebraics.Tuple.Create(Need.Esteem, esteem);
    }

    /// <summary>
    /// Averages one follower's six levels into a single Float01.
    /// </summary>
    public Float01 Average() => Float01.Average(AsEnumerable().Select(t => t._2));

    public static Needs Average(params Needs[] needs) => Average(needs.AsEnumerable());

    /// <summary>
    /// Averages each field across many records: two records with social 0.4 and 0.8 give social
    /// 0.6. The sequence is enumerated twice, once for Count() and once in the loop. An empty
    /// sequence divides zero by zero and gives NaN before conversion.
    /// </summary>
    public static Needs Average(IEnumerable<Needs> needs)
    {
        var count = needs.Count();
        var socialSum = 0f;
        var foodSum = 0f;
        var offspringSum = 0f;
        var safetySum = 0f;
        var abundanceSum = 0f;
        var esteemSum = 0f;

        foreach (var need in needs)
        {
            socialSum += need.social.Value;
            foodSum += need.food.Value;
            offspringSum += need.offspring.Value;
            safetySum += need.safety.Value;
            abundanceSum += need.abundance.Value;
            esteemSum += need.esteem.Value;
        }

        return new Needs(
            socialSum / count,
            foodSum / count,
            offspringSum / count,
            safetySum / count,
            abundanceSum / count,
            esteemSum / count);
    }

    /// <summary>
    /// Scales the change by the global needsMultiplier before adding it. With a multiplier of 2, a
    /// level of 0.5 and a modifier of 0.1 become 0.7, passed through ToFloat01. Needs is a struct,
    /// so this must be called on a stored field rather than a copy, or the change is lost.
    /// </summary>
    public void Modify(Need need, float modifier)
    {
        modifier *= Values.follower.needsMultiplier;
        Set(need, (Get(need).Value + modifier).ToFloat01());
    }

    /// <summary>
    /// Writes one field; Count, Unassigned or any other need without a mapping goes to
    /// Error.ThrowNotImplementedException.
    /// </summary>
    public void Set(Need need, Float01 value)
    {
        switch (need)
        {
            case Need.Surplus:
                abundance = value;
                break;
            case Need.Esteem:
                esteem = value;
                break;
            case Need.Fellowship:
                social = value;
                break;
            case Need.Offspring:
                offspring = value;
                break;
            case Need.Safety:
                safety = value;
                break;
            case Need.Sustenance:
                food = value;
                break;
            default:
                Error.ThrowNotImplementedException<Float01>(need.ToString());
                break;
        }
    }

    /// <summary>
    /// Uses the same mapping as Set; any Need outside the six falls through to
    /// Error.ThrowNotImplementedException.
    /// </summary>
    public Float01 Get(Need need) =>
        need == Need.Surplus ? abundance :
        need == Need.Esteem ? esteem :
        need == Need.Fellowship ? social :
        need == Need.Offspring ? offspring :
        need == Need.Safety ? safety :
        need == Need.Sustenance ? food :
        Error.ThrowNotImplementedException<Float01>(need.ToString());

    public override string ToString()
    {
        return string.Format("Needs(social: {0}, food: {1}, offspring: {2}, safety: {3}, abundance: {4}, esteem: {5})",
            social.Value,
            food.Value,
            offspring.Value,
            safety.Value,
            abundance.Value,
            esteem.Value);
    }

    /// <summary>
    /// Compares field by field with Float01's default equality comparer; any object that is not a
    /// Needs, including null, gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Needs))
            return false;

        var needs = (Needs) obj;
        return EqualityComparer<Float01>.Default.Equals(social, needs.social) &&
               EqualityComparer<Float01>.Default.Equals(food, needs.food) &&
               EqualityComparer<Float01>.Default.Equals(offspring, needs.offspring) &&
               EqualityComparer<Float01>.Default.Equals(safety, needs.safety) &&
               EqualityComparer<Float01>.Default.Equals(abundance, needs.abundance) &&
               EqualityComparer<Float01>.Default.Equals(esteem, needs.esteem);
    }

    /// <summary>
    /// Mixes each field's hash in with a fixed multiplier, starting from a seed combined with the
    /// struct's base hash.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = 2085965341;
        hashCode = hashCode * -1521134295 + base.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<Float01>.Default.GetHashCode(social);
        hashCode = hashCode * -1521134295 + EqualityComparer<Float01>.Default.GetHashCode(food);
        hashCode = hashCode * -1521134295 + EqualityComparer<Float01>.Default.GetHashCode(offspring);
        hashCode = hashCode * -1521134295 + EqualityComparer<Float01>.Default.GetHashCode(safety);
        hashCode = hashCode * -1521134295 + EqualityComparer<Float01>.Default.GetHashCode(abundance);
        hashCode = hashCode * -1521134295 + EqualityComparer<Float01>.Default.GetHashCode(esteem);
        return hashCode;
    }
}
