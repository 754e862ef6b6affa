/*
 * A selectable monument whose look grows through tiers, with each tier shown by one object in
 * tierObjects. CurrentTier is -1 while the monument is hidden and 0 to 2 once it is shown; SetTier
 * switches the active object and plays the appear sound. Either Initialize (for a new monument) or
 * OnDeserialized (for a loaded one) must run first. Both bind the CityMonument and BuildingAudio
 * that Select and OnDestroy use, and both subscribe the festival ambience that OnDestroy removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MonumentObject : SelectableObject
{
    public CityMonument CityMonument { get; private set; }

    public BuildingAnimation buildingAnimation;

    public int monumentTypeIndex;

    [SerializeField] private GameObject[] tierObjects;

    public int CurrentTier { get; private set; }
    /// <summary>
    /// Tier 2 is the last tier AdvanceTier can reach.
    /// </summary>
    public bool IsFullyBuilt => CurrentTier == 2;
    public bool IsShown => CurrentTier >= 0;

    public List<ResourceRequirement> resourceReqTier2 = Memory.New<List<ResourceRequirement>>();
    public List<ResourceRequirement> resourceReqTier3 = Memory.New<List<ResourceRequirement>>();

    public BuildingAudio BuildingAudio { get; private set; }

    [Serializable]
    public class ResourceRequirement
    {
        public Resource resourceType;
        public int amount;
    }

    void OnDestroy()
    {
        this.CityMonument.Festival.OnValueChanged -= this.BuildingAudio.ToggleFestivalAmbience;
    }

    public void Initialize(CityMonument cityMonument)
    {
        this.CityMonument = cityMonument;
        this.BuildingAudio = this.GetComponent<BuildingAudio>();

        // -1 means nothing is shown, so all tier objects are switched off to match.
        this.CurrentTier = -1;

        foreach(var monumentObj in tierObjects)
        {
            monumentObj.SetActive(false);
        }
        
        // Only gems, obsidian and gold are accepted; any other type gets a warning, and the
        // requirement is kept.
        foreach(var resourceReq in resourceReqTier2)
        {
            if(!IsValidResource(resourceReq.resourceType))
            {
                Debug.LogWarningFormat(this, "Monument object has an invalid resource type in tier 2: {0}", resourceReq.resourceType); ;
            }
        }

        foreach(var resourceReq in resourceReqTier3)
        {
            if(!IsValidResource(resourceReq.resourceType))
            {
                Debug.LogWarningFormat(this, "Monument object has an invalid resource type in tier 3: {0}", resourceReq.resourceType); ;
            }
        }

        this.CityMonument.Festival.OnValueChanged += this.BuildingAudio.ToggleFestivalAmbience;
    }

    public void OnDeserialized(CityMonument cityMonument, int currentTier)
    {
        this.CityMonument = cityMonument;
        this.BuildingAudio = this.GetComponent<BuildingAudio>();

        this.CurrentTier = -1;

        foreach(var monumentObj in tierObjects)
        {
            monumentObj.SetActive(false);
        }

        // CurrentTier was just reset to -1, so any saved tier from 0 up differs and is applied,
        // playing the appear sound; a saved -1 changes nothing.
        SetTier(currentTier);

        this.CityMonument.Festival.OnValueChanged += this.BuildingAudio.ToggleFestivalAmbience;
    }

    public void AdvanceTier()
    {
        if (IsFullyBuilt)
        {
            Debug.LogWarning("Attempted to advance tier of monument but it is already fully built");
            return;
        }

        SetTier(CurrentTier + 1);
    }

    /// <summary>
    /// Does nothing when the tier is unchanged. Otherwise only the object at tierIndex is
    /// activated; an index outside the array, such as -1, hides them all.
    /// </summary>
    public void SetTier(int tierIndex)
    {
        if (CurrentTier != tierIndex)
        {
            for (int i = 0; i < tierObjects.Length; i++)
            {
                GameObject obj = tierObjects[i];
                bool isTierActive = (i == tierIndex);
                obj.SetActive(isTierActive);
            }

            CurrentTier = tierIndex;

            if(this.BuildingAudio != null)
            {
                this.BuildingAudio.PlayMonumentAppear(this.CurrentTier);
            }
        }
    }

    private bool IsValidResource(Resource type)
    {
        return type == Resource.Gems || type == Resource.Obsidian || type == Resource.Gold;
    }

    public override void Select()
    {
        // Only an erected monument in a city that is not razed can be selected; the previous
        // selection is cleared before this one opens its popup.
        if (!this.CityMonument.city.isRazed && this.CityMonument.IsErected)
        {
            CityCreator.GetInstance().feedbackControls.ClearSelection();
            base.Select();

            SelectPopup.instance.Open(this, SelectPopup.Mode.Monument);
        }
    }

    public void FreeObjectFromCity()
    {
        // Unparenting means the monument no longer moves with, or is destroyed along with, the
        // city's object.
        this.transform.parent = null;
    }
}
