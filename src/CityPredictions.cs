using ProtoBuf;
using UnityEngine;

/// <summary>
/// Running averages of the food a city's followers gain and lose each age, over about one calendar
/// period, from which it predicts whether the city is dying of a challenge.
/// </summary>
[ProtoContract]
public class CityPredictions : GameTimeSystem, IAgeUpdate
{
    [ProtoMember(1)]
    private float foodGainedThisAge;
    [ProtoMember(2)]
    private float foodLostThisAge;
    [ProtoMember(3)]
    private float averageFoodGained;
    [ProtoMember(4)]
    private float averageFoodLost;

    public void AddToFoodGained(float amount)
    {
        foodGainedThisAge += amount;
    }

    public void AddToFoodLost(float amount)
    {
        foodLostThisAge += amount;
    }

    public void AgeUpdate()
    {
        // Exponential average whose weight spans one period of ages.
        float weight = 1f / Mathf.Max(1, CalendarProgressionSystem.agesPerPeriod);
        averageFoodGained += (foodGainedThisAge - averageFoodGained) * weight;
        averageFoodLost += (foodLostThisAge - averageFoodLost) * weight;
        foodGainedThisAge = 0f;
        foodLostThisAge = 0f;
    }

    /// <summary>
    /// Starvation: on average more food is lost than gained. Old age: every follower is past
    /// retirement and none has a child to take over.
    /// </summary>
    public bool GetAreDyingOfChallenge(Challenge.ChallengeType type)
    {
        switch (type)
        {
            case Challenge.ChallengeType.Starvation:
                return averageFoodLost > averageFoodGained;
            case Challenge.ChallengeType.OldAge:
                City city = GetComponent<City>();
                if (city.followers.Count == 0) return false;
                foreach (Follower follower in city.followers)
                {
                    if (follower.age < follower.retirementAge || follower.children.Count > 0) return false;
                }
                return true;
            default:
                return false;
        }
    }
}
