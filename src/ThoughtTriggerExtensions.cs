public static class ThoughtTriggerExtensions
{
    /// <summary>
    /// The thoughts that are triggered with an argument (a follower, city or resource), whose
    /// text therefore has a place for it.
    /// </summary>
    public static bool NeedsArgument(this ThoughtTrigger trigger)
    {
        switch (trigger)
        {
            case ThoughtTrigger.SadNeighbourDeathLion:
            case ThoughtTrigger.SadNeighbourDeathHyena:
            case ThoughtTrigger.SadNeighbourDeathHippo:
            case ThoughtTrigger.SadNeighbourDeathCannibalized:
            case ThoughtTrigger.SadNeighbourDeathMurdered:
            case ThoughtTrigger.SadNeighbourDeathStarved:
            case ThoughtTrigger.SadNeighbourDeathWar:
            case ThoughtTrigger.GearingForWar:
            case ThoughtTrigger.WantWarButTrusting:
            case ThoughtTrigger.WantWarNotEnoughWarriors:
            case ThoughtTrigger.WantWarNotConfident:
            case ThoughtTrigger.GearingForAlliance:
            case ThoughtTrigger.WantTradeNoPartner:
                return true;
            default:
                return false;
        }
    }
}
