/*
 * Resolves a DynamicTarget value to a scene GameObject for tutorial steps to focus on. GetTarget
 * works out most targets on every call from live game state (Map.current cities, followers,
 * islands and resources) or from the tablet, city popup, world overview and tech tree UI. The
 * remaining targets are registered from outside through SetTarget, stored in _targets, and
 * returned by GetTarget's default branch. SetTarget and ClearTarget refuse the computed targets
 * and only log. The one instance is exposed through the static instance property, which is set in
 * Awake and cleared in OnDestroy.
 */
using System.Collections.Generic;
using Smooth.Collections;
using UnityEngine;

public class DynamicTargetFinder : MonoBehaviour
{
    [SerializeField]
    private WordArray wordTabletWordArray;

    [SerializeField]
    private VerbArray wordTabletVerbArray;

    [SerializeField]
    private CityPopup cityPopup;

    [SerializeField]
    private TabletGUI tabletGUI;
    
    [SerializeField]
    private WorldOverviewUI worldOverviewUI;
    
    [SerializeField]
    private TechTreeManagerUI techTreeManagerUI;

    /// <summary>
    /// Written only by SetTabletItem and cleared by ClearTarget(LatestTabletItem). SetTarget
    /// rejects LatestTabletItem, so SetTabletItem is the only way to set it.
    /// </summary>
    private TabletItem _latestTabletItem;
    /// <summary>
    /// Cache shared by the four AssociatedTabletItem* cases. UpdateInterpretedTabletItem refreshes
    /// it, and ClearTarget empties it so that the next lookup rescans the tablet.
    /// </summary>
    private TabletItem _interpretedTabletItem;
    /// <summary>
    /// Holds one object per registered target. A later SetTarget for the same key replaces the
    /// earlier object, so GetTarget returns only the most recent one.
    /// </summary>
    private ProtoWrap.Dictionary<DynamicTarget, GameObject> _targets;

    /// <summary>
    /// ChainItem stores this enum in a serialized field, and Unity serializes enums by their
    /// integer value. Inserting or reordering members would shift what already-saved chain items
    /// point at, so new members belong at the end.
    /// </summary>
    public enum DynamicTarget
    {
        Unassigned,
        PredominantBiomeWord,
        BerriesWord,
        ProduceVerb,
        AnyHighlightedHut,
        LatestFreeWill,
        LatestDeadFollowerRemnant,
        LatestSelectedMonument,
        LatestTabletItem,
        FirstWordAssociation,
        LatestWarrior,
        LatestFoundedCity,
        LatestFollowCmd,
        LatestPriest,
        LatestExpertiseBuilding,
        LatestManyBabiesCity,
        FirstIslandAnimal,
        SelectedCity,
        OldFollower,
        AssociatedTabletItemGeneral,
        AssociatedTabletItemEnergy,
        AssociatedTabletItemHistory,
        AssociatedTabletItemCondemn,
        DiplomacyLine,
        WordAssociationCard,
        VerbAssociationCard,
        WordAssociationCardRemove,
        VerbAssociationCardRemove,
        MigrateVerb,
        LatestExpertiseCity,
        AnyHarbourBuilding,
        ConsumeVerb,
        AnyErectedMonument,
        AnyFollower,
        DistributeVerb,
        FirstIslandBerryBush,
        WorldOverviewCityFaith,
        WorldOverviewCityFoodStorage,
        WorldOverviewCityTraits,
        CityPopupTraitPositive,
        CityPopupTraitNegative,
        CityPopupTraitNeutral,
        CityPopupTraitNotAcquired,
        PracticalTeachingButton,
        SuitableTechLine,
        DiplomacyFaceIcon,
        WorldOverviewCityOther,
        FrustrationBalloon,
        UnlockedMonumentInsight,
        AnyFirstIslandMetalOre,
        FollowerWithThought,
        DistrictConstruction,
        HopelessIcon,
        RazedCity,
        DislikeCitiesParent,
        UnlockedOceanWordInsight
    }

    /// <summary>
    /// Points at whichever component ran Awake most recently, and is null after that component is
    /// destroyed.
    /// </summary>
    public static DynamicTargetFinder instance { get; private set; }

    #region UnityMethods

    private void Awake()
    {
        instance = this;
        // Created in Awake, so SetTarget, ClearTarget, ResetAllCityPopupTraits and GetTarget's
        // default branch all depend on Awake having run.
        _targets = new ProtoWrap.Dictionary<DynamicTarget, GameObject>();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Computed targets are looked up again on every call and are not cached, except for the
    /// interpreted tablet item. The result can change between frames, and the random picks can
    /// change between calls. Every branch returns null when nothing qualifies, so callers must
    /// handle null.
    /// </summary>
    public GameObject GetTarget(DynamicTarget target)
    {
        switch (target)
        {
            case DynamicTarget.LatestFoundedCity:
                var cities = Map.current.cities;
                // Scans from the end of the list and returns the last city that is not razed. For
                // example, with cities [A, B, C(razed)] it skips C and returns B.
                for (var i = cities.Count - 1; i >= 0; i--)
                {
                    var city = cities[i];
                    if (!city.isRazed)
                    {
                        return city.gameObject;
                    }
                }
                return null;

            case DynamicTarget.PredominantBiomeWord:
                // Only the first non-razed city counts. Its prominent biome word is returned even
                // if the tablet lookup finds nothing for it.
                foreach (var firstCity in Map.current.cities)
                {
                    if (!firstCity.isRazed)
                    {
                        return wordTabletWordArray.GetGameObjectByWordFromSorted(firstCity.GetProminentBiome());
                    }
                }
                return null;

            case DynamicTarget.BerriesWord:
                return wordTabletWordArray.GetGameObjectByWordFromSorted(Word.Berries);

            case DynamicTarget.ProduceVerb:
                return wordTabletVerbArray.GetGameObjectByVerb(Verb.Produce);

            case DynamicTarget.ConsumeVerb:
                return wordTabletVerbArray.GetGameObjectByVerb(Verb.Consume);

            case DynamicTarget.DistributeVerb:
                return wordTabletVerbArray.GetGameObjectByVerb(Verb.Distribute);

            case DynamicTarget.MigrateVerb:
                return wordTabletVerbArray.GetGameObjectByVerb(Verb.Migrate);

            case DynamicTarget.AnyHighlightedHut:
                Follower selectedFollower = null;
                foreach (var city in Map.current.cities)
                {
                    // The break below leaves only this inner loop. The selectedFollower check
                    // after it stops the outer loop, so the first follower whose home hut is
                    // highlighted wins.
                    foreach (var follower in city.followers)
                    {
                        if (follower.homeHut.IsHighlighted)
                        {
                            selectedFollower = follower;
                            break;
                        }
                    }

                    if (selectedFollower != null)
                    {
                        break;
                    }
                }

                if (selectedFollower == null)
                {
                    return null;
                }

                return selectedFollower.homeHut.gameObject;

            case DynamicTarget.LatestTabletItem:
                return _latestTabletItem != null ? _latestTabletItem.generalFocus.gameObject : null;

            case DynamicTarget.FirstIslandAnimal:
                // The list is borrowed from a pool and must go back through Release below. That is
                // why the chosen animal is copied out before the list is released.
                List<Animal> animals = Smooth.Pools.ListPool<Animal>.Instance.Borrow();
                var firstIsland = World.GetInstance().islands[0];
                // Collects every animal on the first island whose type is one of the AnimalType
                // values cast from 0 through 4. Animals of other types are never considered.
                for (var i = 0; i < 5; i++)
                {
                    var type = (AnimalType)i;
                    Map.current.AddAnimalsOfTypeTo(type, animals, h => h.island == firstIsland, null);
                }
                Animal chosenAnimal = null;
                // When the island has no matching animals, Random is not called and the result
                // stays null.
                if (animals.Count > 0)
                {
                    chosenAnimal = animals.Random().value;
                }
                // The list must not be read after this call, because the pool may hand it out
                // again.
                Smooth.Pools.ListPool<Animal>.Instance.Release(animals);
                return chosenAnimal != null ? chosenAnimal.gameObject : null;

            case DynamicTarget.FirstIslandBerryBush:
                // Uses the same borrow-and-release pattern as the animal case. Bushes are filtered
                // by the island of their centre tile, and one is picked at random.
                List<BerryBush> bIslandBushes = Smooth.Pools.ListPool<BerryBush>.Instance.Borrow();
                var island = World.GetInstance().islands[0];
                foreach (var bush in Map.current.berryBushes)
                {
                    if (bush.centerTile.island != island)
                    {
                        continue;
                    }
                    bIslandBushes.Add(bush);
                }

                BerryBush chosenBush = null;
                if (bIslandBushes.Count > 0)
                {
                    chosenBush = bIslandBushes.Random().value;
                }
                Smooth.Pools.ListPool<BerryBush>.Instance.Release(bIslandBushes);
                return chosenBush != null ? chosenBush.gameObject : null;

            case DynamicTarget.SelectedCity:
                // Returns the city currently shown in the city popup, or null when the popup holds
                // no city.
                return cityPopup.city != null ? cityPopup.city.gameObject : null;

            case DynamicTarget.AssociatedTabletItemGeneral:
                // Each of the four associated cases refreshes the shared cache first, then returns
                // a different focus child of the same tablet item.
                UpdateInterpretedTabletItem();
                return _interpretedTabletItem == null ? null : _interpretedTabletItem.generalFocus.gameObject;

            case DynamicTarget.AssociatedTabletItemEnergy:
                UpdateInterpretedTabletItem();
                return _interpretedTabletItem == null ? null : _interpretedTabletItem.energyBarFocus.gameObject;

            case DynamicTarget.AssociatedTabletItemHistory:
                UpdateInterpretedTabletItem();
                return _interpretedTabletItem == null ? null : _interpretedTabletItem.historyFocus.gameObject;

            case DynamicTarget.AssociatedTabletItemCondemn:
                UpdateInterpretedTabletItem();
                return _interpretedTabletItem == null ? null : _interpretedTabletItem.condemnFocus.gameObject;

            case DynamicTarget.AnyHarbourBuilding:
                City harbourCity = null;
                var cities1 = Map.current.cities;
                // Searches from the end, like LatestFoundedCity, so the last non-razed city that
                // has a harbour supplies its central harbour building.
                for (var i = cities1.Count - 1; i >= 0; i--)
                {
                    var city = cities1[i];
                    if (!city.isRazed && city.HasHarbor)
                    {
                        harbourCity = city;
                        break;
                    }
                }
                return harbourCity == null ? null : harbourCity.harbour.centerHarborBuilding.gameObject;

            case DynamicTarget.WorldOverviewCityFaith:
                // The four world overview cases always use the first city row of the overview.
                // They return null while the overview lists no cities.
                List<CityInfoUI> faithCities = worldOverviewUI.CityInfoUIs;
                if (faithCities.Count > 0)
                    return faithCities[0].tutorialFocusFaith;
                else
                    return null;

            case DynamicTarget.WorldOverviewCityFoodStorage:
                List<CityInfoUI> foodCities = worldOverviewUI.CityInfoUIs;
                if (foodCities.Count > 0)
                    return foodCities[0].tutorialFocusFoodStorage;
                else
                    return null;

            case DynamicTarget.WorldOverviewCityTraits:
                List<CityInfoUI> traitCities = worldOverviewUI.CityInfoUIs;
                if (traitCities.Count > 0)
                    return traitCities[0].tutorialFocusTraits;
                else
                    return null;

            case DynamicTarget.WorldOverviewCityOther:
                List<CityInfoUI> otherCities = worldOverviewUI.CityInfoUIs;
                if (otherCities.Count > 0)
                    return otherCities[0].tutorialFocusOther;
                else
                    return null;

            case DynamicTarget.OldFollower:
                // Returns the first living follower, in city order, to which the Old word applies.
                // Dead followers are skipped even if the word applies to them.
                foreach (var city in Map.current.cities)
                {
                    foreach (var follower in city.followers)
                    {
                        if (follower.IsAlive && follower.IsApplicable(Word.Old))
                        {
                            return follower.tutorialFocus.gameObject;
                        }
                    }
                }
                return null;

            case DynamicTarget.AnyFollower:
                foreach (var city in Map.current.cities)
                {
                    foreach (var follower in city.followers)
                    {
                        if (follower.IsAlive)
                        {
                            return follower.tutorialFocus.gameObject;
                        }
                    }
                }
                return null;

            case DynamicTarget.UnlockedMonumentInsight:
                // The tech tree UI is asked for a tech entry matching the predicate. Here that
                // means an unlocked tech whose bonus is a monument. A null result means no such
                // entry exists.
                TechUI monumentTech = techTreeManagerUI.GetTechUIMeetingCondition(t => t.bonus.IsMonument() && t.IsUnlocked);
                return monumentTech == null ? null : monumentTech.gameObject;

            case DynamicTarget.UnlockedOceanWordInsight:
                TechUI oceanWordTech = techTreeManagerUI.GetTechUIMeetingCondition(t => t.word == Word.Ocean && t.IsUnlocked);
                return oceanWordTech == null ? null : oceanWordTech.gameObject;

            case DynamicTarget.AnyErectedMonument:
                // Razed cities are skipped, so only a monument that is erected in a city still
                // standing can be returned.
                foreach (var city in Map.current.cities)
                {
                    if (!city.isRazed && city.cProps.monument.IsErected)
                    {
                        return city.cProps.monument.MonumentObject.gameObject;
                    }
                }
                return null;

            case DynamicTarget.AnyFirstIslandMetalOre:
                // The first island is taken from Map.current.world, and the first ore whose centre
                // tile lies on it is returned.
                var firstIsland1 = Map.current.world.islands[0];
                foreach (var ore in Map.current.metalOres)
                {
                    if (ore.centerTile.island == firstIsland1)
                    {
                        return ore.gameObject;
                    }
                }
                return null;

            case DynamicTarget.FollowerWithThought:
                foreach (var city in Map.current.cities)
                {
                    foreach (var follower in city.followers)
                    {
                        if (follower.currentThoughtStrings.Count > 0)
                        {
                            return follower.tutorialFocus.gameObject;
                        }
                    }
                }
                return null;

            case DynamicTarget.DistrictConstruction:
                // Returns the first city that has a hut construction site. Unlike several other
                // cases, this one does not check isRazed.
                foreach (var city in Map.current.cities)
                {
                    if (city.hutConstructionSite != null)
                    {
                        return city.hutConstructionSite.gameObject;
                    }
                }
                return null;

            case DynamicTarget.RazedCity:
                // Returns the first razed city in list order, or null while no city has been
                // razed.
                foreach (var city in Map.current.cities)
                {
                    if (city.isRazed)
                    {
                        return city.gameObject;
                    }
                }
                return null;

            default:
                // Targets not computed above are read from _targets. A target never registered, or
                // since cleared, yields null.
                if (_targets.ContainsKey(target))
                {
                    return _targets[target];
                }

                return null;
        }
    }

    /// <summary>
    /// This is the only way to supply LatestTabletItem. Passing null makes that target resolve to
    /// null.
    /// </summary>
    public void SetTabletItem(TabletItem tabletItem)
    {
        _latestTabletItem = tabletItem;
    }

    private void UpdateInterpretedTabletItem()
    {
        // The cached item is kept while its commandment is still interpreted. Otherwise the tablet
        // items are rescanned in order and the first interpreted one is taken. If none qualifies,
        // the cache stays null.
        if (_interpretedTabletItem != null && _interpretedTabletItem.currentCommandment.HasBeenInterpreted)
        {
            return;
        }

        _interpretedTabletItem = null;
        foreach (var tabletItem in tabletGUI.items)
        {
            if (tabletItem.currentCommandment.HasBeenInterpreted)
            {
                _interpretedTabletItem = tabletItem;
                break;
            }
        }
    }
    
    /// <summary>
    /// Unregisters all four city popup trait targets, so GetTarget returns null for them until
    /// SetTarget registers them again. A missing key is simply skipped.
    /// </summary>
    public void ResetAllCityPopupTraits()
    {
        if (_targets.ContainsKey(DynamicTarget.CityPopupTraitPositive))
        {
            _targets.Remove(DynamicTarget.CityPopupTraitPositive);
        }
        if (_targets.ContainsKey(DynamicTarget.CityPopupTraitNegative))
        {
            _targets.Remove(DynamicTarget.CityPopupTraitNegative);
        }
        if (_targets.ContainsKey(DynamicTarget.CityPopupTraitNeutral))
        {
            _targets.Remove(DynamicTarget.CityPopupTraitNeutral);
        }
        if (_targets.ContainsKey(DynamicTarget.CityPopupTraitNotAcquired))
        {
            _targets.Remove(DynamicTarget.CityPopupTraitNotAcquired);
        }
    }

    public void SetTarget(DynamicTarget target, GameObject go)
    {
        switch (target)
        {
            // These targets are computed inside GetTarget, so storing an object for them would
            // have no effect. The call only logs a warning and stores nothing.
            case DynamicTarget.FirstIslandAnimal:
            case DynamicTarget.LatestFoundedCity:
            case DynamicTarget.PredominantBiomeWord:
            case DynamicTarget.FirstIslandBerryBush:
            case DynamicTarget.BerriesWord:
            case DynamicTarget.ProduceVerb:
            case DynamicTarget.AnyHighlightedHut:
            case DynamicTarget.LatestTabletItem:
            case DynamicTarget.SelectedCity:
            case DynamicTarget.AssociatedTabletItemGeneral:
            case DynamicTarget.AssociatedTabletItemEnergy:
            case DynamicTarget.AssociatedTabletItemCondemn:
            case DynamicTarget.WorldOverviewCityFaith:
            case DynamicTarget.WorldOverviewCityFoodStorage:
            case DynamicTarget.WorldOverviewCityTraits:
            case DynamicTarget.OldFollower:
            case DynamicTarget.MigrateVerb:
            case DynamicTarget.AnyHarbourBuilding:
            case DynamicTarget.ConsumeVerb:
            case DynamicTarget.AnyErectedMonument:
            case DynamicTarget.AnyFollower:
            case DynamicTarget.DistributeVerb:
            case DynamicTarget.WorldOverviewCityOther:
            case DynamicTarget.UnlockedMonumentInsight:
            case DynamicTarget.AnyFirstIslandMetalOre:
            case DynamicTarget.FollowerWithThought:
            case DynamicTarget.DistrictConstruction:
            case DynamicTarget.RazedCity:
            case DynamicTarget.UnlockedOceanWordInsight:
                Debug.LogWarningFormat("Target cannot be set using the SetTarget method: {0}", target);
                break;
            // Stored like any other registered target. Besides storing the object, this target
            // also updates the ExpertiseCityIsSelected tutorial flag from a comparison with the
            // city popup's city.
            case DynamicTarget.LatestExpertiseCity:
                if (!_targets.ContainsKey(target))
                {
                    _targets.Add(target, go);
                }
                else
                {
                    _targets[target] = go;
                }

                if (cityPopup.city == go)
                {
                    TutorialFlags.Set(TutorialFlags.Flag.ExpertiseCityIsSelected);
                }
                else
                {
                    TutorialFlags.Clear(TutorialFlags.Flag.ExpertiseCityIsSelected);
                }
                break;
            // Adds the target or overwrites it, so calling this twice with different objects keeps
            // only the second.
            default:
                if (!_targets.ContainsKey(target))
                {
                    _targets.Add(target, go);
                }
                else
                {
                    _targets[target] = go;
                }

                break;
        }
    }

    public void ClearTarget(DynamicTarget target)
    {
        switch (target)
        {
            // Drops the reference supplied through SetTabletItem, so LatestTabletItem resolves to
            // null until SetTabletItem is called again.
            case DynamicTarget.LatestTabletItem:
                if (_latestTabletItem != null)
                {
                    _latestTabletItem = null;
                }

                break;
            // Clearing any of the four associated targets empties the shared cache, which forces a
            // fresh scan on the next GetTarget.
            case DynamicTarget.AssociatedTabletItemGeneral:
            case DynamicTarget.AssociatedTabletItemEnergy:
            case DynamicTarget.AssociatedTabletItemHistory:
            case DynamicTarget.AssociatedTabletItemCondemn:
                if (_interpretedTabletItem != null)
                {
                    _interpretedTabletItem = null;
                }

                break;
            // Computed targets have nothing to clear, so the call only logs an error.
            case DynamicTarget.FirstIslandAnimal:
            case DynamicTarget.LatestFoundedCity:
            case DynamicTarget.PredominantBiomeWord:
            case DynamicTarget.FirstIslandBerryBush:
            case DynamicTarget.BerriesWord:
            case DynamicTarget.ProduceVerb:
            case DynamicTarget.AnyHighlightedHut:
            case DynamicTarget.SelectedCity:
            case DynamicTarget.WorldOverviewCityFaith:
            case DynamicTarget.WorldOverviewCityFoodStorage:
            case DynamicTarget.WorldOverviewCityTraits:
            case DynamicTarget.OldFollower:
            case DynamicTarget.MigrateVerb:
            case DynamicTarget.AnyHarbourBuilding:
            case DynamicTarget.ConsumeVerb:
            case DynamicTarget.AnyErectedMonument:
            case DynamicTarget.AnyFollower:
            case DynamicTarget.DistributeVerb:
            case DynamicTarget.WorldOverviewCityOther:
            case DynamicTarget.UnlockedMonumentInsight:
            case DynamicTarget.AnyFirstIslandMetalOre:
            case DynamicTarget.FollowerWithThought:
            case DynamicTarget.DistrictConstruction:
            case DynamicTarget.RazedCity:
            case DynamicTarget.UnlockedOceanWordInsight:
                Debug.LogErrorFormat("Target cannot be cleared: {0}", target);
                break;
            default:
                // Removes a registered target. Clearing a target that was never set changes
                // nothing.
                if (_targets.ContainsKey(target))
                {
                    _targets.Remove(target);
                }

                break;
        }
    }

    #endregion
}
