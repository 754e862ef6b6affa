/*
 * Holds one shared set of tutorial flags for the whole process: game code raises and lowers flags
 * with Set and Clear, tutorial checks ask IsSet, and a save takes a snapshot with GetCopyOfHashset
 * that SetToHashset puts back on load. A flag is only present or absent, so calls need no pairing,
 * and every method works on the same static set.
 */
using System.Collections.Generic;

/// <summary>
/// Facts the tutorial chains wait for (a window is open, something has happened). Game code sets
/// and clears them; the tutorial reads them through FlagRequirements and saves a copy with the
/// game.
/// </summary>
public static class TutorialFlags
{
    /// <summary>
    /// Members take implicit values 0, 1, 2 and so on in the order listed, so inserting one shifts
    /// every later value, while adding one at the end keeps the existing values.
    /// </summary>
    public enum Flag
    {
        ActionChosen,
        AdvisorsShown,
        AssociationClicked,
        AssociationWindowOpen,
        AssociationWindowVerbsShown,
        AssociationWindowWordsShown,
        BerryBushWithered,
        BookOfLearningShown,
        BulletinBoardShown,
        CalendarEverShown,
        CalendarShown,
        CameraControlsShown,
        CantAffordCommandment,
        ChroniclerEverShown,
        ChroniclerShown,
        CityDoctrineShown,
        CityFollowersShown,
        CityIsSelected,
        CityMasteryShown,
        CityNeedsShown,
        CityResourcesShown,
        CmdTabletHistoryOpen,
        CmdTabletOpen,
        CommandmentIsAboutToDie,
        ConditionChosen,
        DiplomacyLinesShown,
        DiplomacyPopupShown,
        DislikePreviewShown,
        DistrictBuildingConstructed,
        DistrictBuildingSelected,
        ExpertiseBuilt,
        ExpertiseCityIsSelected,
        ExpertisePopupShown,
        FirstTradeRouteShown,
        FollowerCannibalized,
        FollowerDiedByAnimal,
        FollowerHasThought,
        FollowerPopupEverShown,
        FollowerPopupShown,
        FollowerSkeletonTargeted,
        FreeWillShown,
        FriendlyAnimalLowPop,
        FrustrationBalloonShows,
        FullscreenWindowIsOpen,
        GlobalFaithShown,
        HasProclaimed,
        HasRenamedCity,
        HasRenamedFollower,
        HopelessnessActive,
        InterpretedCommandment,
        LandDiplomaticRelationExists,
        ManyBabies,
        MonumentSelected,
        MonumentUnlocked,
        OceanWordUnlocked,
        OldFollower,
        OreEverSelected,
        RazedCityExists,
        ShowingAdvice,
        SpeedInfoShown,
        TargetChosen,
        TeachingsShown,
        TwoNeedsPreviewShown,
        UnderworldShown,
        UndiscoveredShown,
        VerbAssociationExists,
        WarStarted,
        WaterUIShown,
        WordAssociationExists,
        WordDiscoveryProgressed,
        WordTabletOpen,
        WordTreeShown,
        WorldOverviewShown,
    }

    /// <summary>
    /// Present means set, with no count kept, so setting a flag twice and clearing it once leaves
    /// it clear.
    /// </summary>
    private static readonly HashSet<Flag> flags = new HashSet<Flag>();

    public static void Set(Flag flag)
    {
        flags.Add(flag);
    }

    public static void Clear(Flag flag)
    {
        flags.Remove(flag);
    }

    public static bool IsSet(Flag flag)
    {
        return flags.Contains(flag);
    }

    public static void ClearAll()
    {
        flags.Clear();
    }

    /// <summary>
    /// Builds a new set, so the caller's copy no longer follows later Set and Clear calls, and
    /// changing the copy does not reach the live flags.
    /// </summary>
    public static HashSet<Flag> GetCopyOfHashset()
    {
        return new HashSet<Flag>(flags);
    }

    /// <summary>
    /// Replaces the set flags with the given ones.
    /// </summary>
    public static void SetToHashset(HashSet<Flag> newFlags)
    {
        // Clearing first leaves unset every flag missing from newFlags; a null argument makes
        // UnionWith throw after this, leaving no flag set.
        flags.Clear();
        flags.UnionWith(newFlags);
    }
}
