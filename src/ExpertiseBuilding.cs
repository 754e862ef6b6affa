/*
 * Runs a city's expertise building through tiers paid for in metal. A BuildingProject from
 * CreateProject or SetProject carries the metal debt for the current tier, discounted by the
 * city's Construction expertise level. When the project completes, OnBuildingTierFinished clears
 * costs, advances the visible model, notifies listeners through onTierFinished, and after the
 * first tier removes the construction site spawned while that tier was unpaid. Update polls the
 * city's level in this expertise type each frame and plays a notification and sound when it rises.
 * SetTier sets the models and tier directly without a project.
 */
using System;
using UnityEngine;

using Smooth.Algebraics;
using Smooth.Collections;
using Smooth.Slinq;
using ProtoBuf;

public class ExpertiseBuilding : SelectableObject
{
    /// <summary>
    /// Awake replaces the serialized prefab reference with an instance parented to this building.
    /// </summary>
    [SerializeField] private TweenedNotification tweenNotification;

    public ExpertiseType expertiseType;

    [SerializeField] private GameObject[] modelTiers;

    /// <summary>
    /// Amount of metal required for each building tier. Size must be same as modelTiers.
    /// </summary>
    [SerializeField] [Tooltip("Amount of metal required for each building tier. Size must be same as modelTiers.")]
    private int[] tierCosts;

    private int currentTier;
    private int expertiseLevel;
    private BuildingProject project;
    private AudioSource audioSource;

    /// <summary>
    /// Starts as an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public System.Action<ExpertiseType> onTierFinished = (ExpertiseType type) => { };

    public int CurrentTier => currentTier;
    public City City { get; private set; }

    public BuildingProject BuildingProject => project;
    public Tile centerTile { get; private set; }

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        tweenNotification = Instantiate<TweenedNotification>(tweenNotification, transform);
        tweenNotification.transform.localScale = new Vector3(3, 3, 3);
    }

    private void OnDestroy()
    {
        if (project != null)
            project.onProjectComplete -= OnBuildingTierFinished;
    }

    public void AddProjectCost()
    {
        // The modifier is level times the discount: a cost of 100 at level 2 with a discount of
        // 0.1 gives 100 × 0.8 = 80. The later int cast truncates fractions, so 84.5 becomes 84.
        float resourceCost = tierCosts[currentTier];
        float modifier = City.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionExpResourceDiscount;
        float discountedCost = resourceCost * (1 - modifier);

        // Metal is added only when no metal debt is outstanding, so repeated calls do not stack;
        // with no project, nothing is added.
        if (project != null && project.GetDebtByResource(Resource.Metal) == 0)
            project.AddResourceCost(Resource.Metal, (int)discountedCost);
    }

    /// <summary>
    /// Must run before the first Update, which reads City each frame.
    /// </summary>
    public void Initialize(Tile centerTile, City city)
    {
        this.centerTile = centerTile;
        City = city;
        EventManager.Invoke(GameEvents.BuildEvent.Build(GameEvents.BuildEvent.BuildType.ExpertiseBuilding));

        if (City.cProps.expertise.HasAcquiredBothExpertise)
            EventManager.Invoke(GameEvents.CityEvent.OnTwoExpertise(City));
    }

    public void CreateProject()
    {
        if (project == null)
        {
            SetProject(Memory.New<BuildingProject>(), true);
        }
    }

    /// <summary>
    /// With addCost, a fresh project gets its metal cost. If it is already complete, the tier
    /// finishes at once without subscribing; otherwise the method subscribes and spawns the site.
    /// Without addCost, an existing project is subscribed as is, and a site is spawned only if it
    /// is unfinished.
    /// </summary>
    public void SetProject(BuildingProject project, bool addCost)
    {
        if (project == null)
            return;

        this.project = project;
        if (addCost)
        {
            AddProjectCost();

            if (project.IsComplete)
            {
                OnBuildingTierFinished();
            }
            else
            {
                project.onProjectComplete += OnBuildingTierFinished;
                SpawnConstructionSite();
            }
        }
        else
        {
            project.onProjectComplete += OnBuildingTierFinished;
            if (!project.IsComplete)
            {
                SpawnConstructionSite();
            }
        }
    }

    public int GetProjectProgress()
    {
        // Metal paid so far: a tier cost of 100 with a debt of 30 gives 70. This requires a
        // non-null project.
        return tierCosts[currentTier] - project.GetDebtByResource(Resource.Metal);
    }

    public int GetCurrentTierCost()
    {
        return tierCosts[currentTier];
    }

    private void OnBuildingTierFinished()
    {
        DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.LatestExpertiseBuilding, gameObject);
        DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.LatestExpertiseCity, City.gameObject);
        TutorialFlags.Set(TutorialFlags.Flag.ExpertiseBuilt);

        // SwitchModelTier increments currentTier, so the checks below see the new value; 1 means
        // the first tier has just finished.
        project.ClearAllCosts();
        SwitchModelTier();
        onTierFinished(expertiseType);

        // Get rid of the construction site and play special effects.
        if (currentTier == 1)
        {
            if (project.constructionSite != null)
                Destroy(project.constructionSite.gameObject);
            project.constructionSite = null;

            // Play sound effect.
            PlayAudio();
        }
        else if(CurrentTier == 3)
        {            
            // After the third tier the project is dropped and the city's expertise data is
            // refreshed from this building.
            project = null;
            City.cProps.expertise.UpdateData(this);
            
        }
    }

    /// <summary>
    /// Tier N shows model N-1, so SetTier(0) hides every model and SetTier(2) shows modelTiers[1].
    /// </summary>
    public void SetTier(int tier)
    {
        //deactivate all previously active models
        foreach (GameObject go in modelTiers) 
        {
            go.SetActive(false);
        }

        if (tier > 0)
        {            
            modelTiers[tier - 1].SetActive(true); 
        }

        // Syncing expertiseLevel keeps the next Update from announcing a level that was only
        // restored.
        expertiseLevel = currentTier = tier;
    }

    private void SwitchModelTier()
    {
        // Model index currentTier shows the tier being finished, matching SetTier's tier-1
        // indexing.
        modelTiers[currentTier].SetActive(true);
        if (currentTier > 0)
            modelTiers[currentTier - 1].SetActive(false);

        // At the last model the handler unsubscribes, so later completions cannot push currentTier
        // past modelTiers.
        if(currentTier == modelTiers.Length - 1)
        {
            // Final tier has been reached, unhook increasing tier.
            project.onProjectComplete -= OnBuildingTierFinished;
        }
        currentTier++;
    }

    private void SpawnConstructionSite()
    {
        // Keeps a single site per project.
        if (project.constructionSite != null)
            return;

        ConstructionSite constructionSite = PrefabHelper.Spawn<ConstructionSite>(Map.current.constructionSitePrefab, Map.current.constructionSiteFolder);
        project.constructionSite = constructionSite;
        constructionSite.Initialize(centerTile, ConstructionSite.Type.Expertise, Option.Create(City));
        
        constructionSite.AddDefaultDecorationTiles(City.island);
        // Decorate raises this 5 to 10 decorations, capped by the tiles found in the radius.
        constructionSite.Decorate(5);
    }

    private void PlayAudio()
    {
        if (audioSource != null)
        {
            AudioClip clip = null;

            switch (expertiseType)
            {
                case ExpertiseType.Construction:
                    clip = GlobalSFXStore.Store.constructionBuilt;
                    break;
                case ExpertiseType.Granary:
                    clip = GlobalSFXStore.Store.granaryBuilt;
                    break;
                case ExpertiseType.Diplomacy:
                    clip = GlobalSFXStore.Store.diplomacyBuilt;
                    break;
                case ExpertiseType.Trading:
                    clip = GlobalSFXStore.Store.tradingBuilt;
                    break;
                case ExpertiseType.Warfare:
                    clip = GlobalSFXStore.Store.warfareBuilt;
                    break;
                case ExpertiseType.Mining:
                    clip = GlobalSFXStore.Store.miningBuilt;
                    break;
                default:
                    break;
            }

            if (clip != null)
            {
                audioSource.PlayOneShot(clip);
            }
        }
    }

    private void Update()
    {
        int expertiseLevel = City.cProps.expertise.GetLevel(expertiseType);
        // A gain fires only when the level rises and the new level is above 1. Because
        // expertiseLevel is updated every frame, each rise is announced once.
        if (expertiseLevel > this.expertiseLevel && expertiseLevel > 1)
        {
            tweenNotification.Show(NotificationType.Expertise, Prefix.Add, false, 1.5f, "Expertise Level", true,1f);

            AudioClip clip = GlobalSFXStore.Store.expertiseGained;
            if (clip != null)
            {
                audioSource.PlayOneShot(clip);
            }
        }
        this.expertiseLevel = expertiseLevel;
    }

    private void OnValidate()
    {
        // An editor-only hook that keeps tierCosts the same length as modelTiers; Array.Resize
        // zero-fills new slots and drops surplus ones.
        if (tierCosts.Length != modelTiers.Length)
        {
            Array.Resize(ref tierCosts, modelTiers.Length);
        }
    }

    public override void Select()
    {
        if (City.isRazed)
            return;//Cities will appear in winmenu but need to just close as expertise buildings are not accesible (to avoid errors when selecting them)

        CityCreator.GetInstance().feedbackControls.ClearSelection();
        base.Select();
        SelectPopup.instance.Open(this, SelectPopup.Mode.ExpertiseBuilding);
    }
}
