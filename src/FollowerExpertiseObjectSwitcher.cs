/*
 * Swaps between a standard object and an expertise object on a follower, depending on whether the
 * follower's home city has any level in one expertise type. Awake finds the city through the
 * parent FollowerAnimation. OnEnable subscribes to the city's requirement-met event and refreshes
 * at once; OnDisable unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowerExpertiseObjectSwitcher : MonoBehaviour
{
    [SerializeField] private ExpertiseType associatedExpertise = ExpertiseType.None;
    [SerializeField] private GameObject standardObject;
    [SerializeField] private GameObject expertiseObject;
    private CityProperties city;

    private void Awake()
    {
        FollowerAnimation anim = GetComponentInParent<FollowerAnimation>();
        // Without a FollowerAnimation there is no way to find a city, so the component removes
        // itself.
        if (!anim)
        {
            Debug.LogWarning(this + " destroyed because of no FollowerAnimation in parent object");
            Destroy(this);
            return;
        }

        city = FindCity(anim);
    }

    private static CityProperties FindCity(FollowerAnimation animation)
    {
        // follower
        Follower f = animation.FindFollower();
        if (f)
            return f.homeCity.cProps;

        // simple follower
        SimpleFollower sf = animation.FindSimpleFollower();
        if (sf)
            return sf.GetCity().cProps;

        return null;
    }

    private void OnEnable()
    {
        if (city)
            city.expertise.onRequirementMet.AddListener(UpdateObjects);

        // Refreshes immediately, since the city may already have the expertise before any event
        // fires.
        UpdateObjects(associatedExpertise);
    }

    private void OnDisable()
    {
        if (city)
            city.expertise.onRequirementMet.RemoveListener(UpdateObjects);
    }

    private void UpdateObjects(ExpertiseType type)
    {
        if (associatedExpertise == type)
        {
            // Events for other expertise types are ignored. A level above zero shows the expertise
            // object and hides the standard one.
            bool state = (CurrentExpertise() > 0);

            if (standardObject != null)
                standardObject.SetActive(!state);

            if (expertiseObject != null)
                expertiseObject.SetActive(state);
        }
    }

    private int CurrentExpertise()
    {
        if (city)
            return city.expertise.GetLevel(associatedExpertise);

        return 0;
    }
}
