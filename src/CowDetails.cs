/*
 * Shows one trade-resource detail object on a cow model and remembers which resource it shows. It
 * also plays a moo when enabled and asks the remnant manager for a remnant on death. The detail
 * objects are mutually exclusive because a reset hides every one, expertise included, before the
 * chosen one is shown.
 */
using UnityEngine;

public class CowDetails : MonoBehaviour
{
    public GameObject foodDetail;
    public GameObject metalDetail;
    public GameObject gemsDetail;
    public GameObject goldDetail;
    public GameObject obsidianDetail;
    public GameObject wealthDetail;
	public GameObject expertiseDetail;
    private Resource currentResource;
    public Resource CurrentResource { get { return currentResource; } }

    void OnEnable()
    {
        // Requires an AnimalSound component on the same object.
        GetComponent<AnimalSound>().WatusiMoo();
    }

	public void OnDeath()
    {
        RemnantManager.Instance.SpawnWatusiRemnant(GetComponent<FollowerAnimation>());
    }

	public void SetCowTradeDetail(Resource res)
    {
        currentResource = res;
        DeActivateAllObjects();
        // A resource without a case here leaves every detail hidden, though currentResource still
        // records it.
        switch (res)
        {
            case Resource.Food:
                {
                    foodDetail.SetActive(true);
                    break;
                }
            case Resource.Metal:
                {
                    metalDetail.SetActive(true);
                    break;
                }
            case Resource.Gems:
                {
                    gemsDetail.SetActive(true);
                    break;
                }
            case Resource.Gold:
                {
                    goldDetail.SetActive(true);
                    break;
                }
            case Resource.Obsidian:
                {
                    obsidianDetail.SetActive(true);
                    break;
                }
            case Resource.Wealth:
                {
                    wealthDetail.SetActive(true);
                    break;
                }



        }
    }

	public void EnableExpertiseDetail()
    {
		// Call this after SetCowTradeDetail, since that method hides the expertise detail again.
		expertiseDetail.SetActive(true);
    }

    void DeActivateAllObjects()
    {
        foodDetail.SetActive(false);
        metalDetail.SetActive(false);
        gemsDetail.SetActive(false);
        goldDetail.SetActive(false);
        obsidianDetail.SetActive(false);
        wealthDetail.SetActive(false);
		expertiseDetail.SetActive(false);
    }

}
