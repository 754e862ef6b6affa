/*
 * Holds per-game statistics serialized with protobuf-net: play time in minutes, counts of
 * commandments, wars and renames, and records of names, causes of death, techs, needs and food
 * collectors. The numbers in ProtoMember are wire tags, not field order, so existing tags must
 * stay unchanged for saved data to read back.
 */
using System;
using ProtoBuf;

[Serializable]
[ProtoContract]
public class StatisticsData
{
    [ProtoMember(1)] public float minutesPlayed = 0;
    [ProtoMember(2)] public float highFaithMinutes = 0;
    /// <summary>
    /// Tag 5 sits between tags 2 and 3 in the source; the tag, not the position, decides how the
    /// value is stored.
    /// </summary>
    [ProtoMember(5)] public float lowFaithMinutes = 0;
    [ProtoMember(3)] public int commandmentCount = 0;
    [ProtoMember(4)] public int monumentCount = 0;
    [ProtoMember(6)] public int condemnationCount = 0;
    [ProtoMember(7)] public int warCount = 0;
    [ProtoMember(8)] public int allianceCount = 0;
    [ProtoMember(9)] public int numAdviceListnedTo = 0;
    [ProtoMember(10)] public int followerRenamedCount = 0;
    [ProtoMember(11)] public int cityRenamedCount = 0;
    /// <summary>
    /// Strings default to null and enum fields to their zero value until set.
    /// </summary>
    [ProtoMember(12)] public string lastFollowerName;
    [ProtoMember(13)] public string lastCityName;
    [ProtoMember(14)] public CauseOfDeath mostCommonCauseOfDeath;
    [ProtoMember(16)] public Tile.Type startLocation;
    [ProtoMember(17)] public int totalFollowerCount = 0;
    [ProtoMember(18)] public int totalCityCount = 0;
    [ProtoMember(19)] public int cycleCount = 0;
    [ProtoMember(20)] public bool gaveUp = false;
    [ProtoMember(22)] public int numAdvisorVisits = 0;

    // achievements
    [ProtoMember(23)] public int numWars1HalfCycle = 0;
    [ProtoMember(24)] public int numDeathsSameType1HalfCycle = 0;
    [ProtoMember(25)] public CauseOfDeath deathCause1HalfCycle;

    [ProtoMember(26)] public int leastCaredNeedPoints = 0;
    [ProtoMember(27)] public int mostCaredNeedPoints;
    [ProtoMember(28)] public Need leastCaredNeedType;
    [ProtoMember(29)] public Need mostCaredNeedType;
    [ProtoMember(30)] public Need highestFrustration;
    [ProtoMember(31)] public int highestFrustrationPoints = 0;

    [ProtoMember(32)] public int numTechsUnlocked = 0;
    [ProtoMember(33)] public int numTechsInTree;
    [ProtoMember(34)] public AllTechMinors mostFocusedTechMinor;
    [ProtoMember(35)] public int highestMinorTechPoints = 0;

    [ProtoMember(36)] public FoodCollectorType foodCollectorType;
    /// <summary>
    /// Unsigned, so it cannot hold negative amounts.
    /// </summary>
    [ProtoMember(37)] public uint highestFoodCollectorAmount = 0u;

    [ProtoMember(38)] public GamePacing gamePace;
}
