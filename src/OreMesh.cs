/*
 * Switches child objects of an ore's model on and off to show its overgrowth tier, its remaining
 * resources, the state of its mine building and fire.
 */
using UnityEngine;

public class OreMesh : MonoBehaviour
{
	[SerializeField]
	GameObject slightOvergrowth, moderateOvergrowth, extremeOvergrowth;

	[Space(10)]
	[SerializeField]
	GameObject lowResources, mediumResources, highResources;

	[Space(10)]
	[SerializeField]
	GameObject wholeMineMesh, destroyedMineMesh;

	[Space(10)]
	[SerializeField]
	GameObject fireParticles;

	/// <summary>
	/// At most one overgrowth object is active and None hides them all; unset fields are skipped.
	/// </summary>
	public void SetOvergrowth(Tile.Overgrowth overgrowth)
	{
		if (slightOvergrowth)
			slightOvergrowth.SetActive(overgrowth == Tile.Overgrowth.Slight);

		if (moderateOvergrowth)
			moderateOvergrowth.SetActive(overgrowth == Tile.Overgrowth.Moderate);

		if (extremeOvergrowth)
			extremeOvergrowth.SetActive(overgrowth == Tile.Overgrowth.Extreme);
	}

	/// <summary>
	/// The resource objects follow the same rule, and None hides all three.
	/// </summary>
	public void SetResourceAmount(Ore.ResourceAmount amount)
	{
		if (lowResources)
			lowResources.SetActive(amount == Ore.ResourceAmount.Low);

		if (mediumResources)
			mediumResources.SetActive(amount == Ore.ResourceAmount.Medium);

		if (highResources)
			highResources.SetActive(amount == Ore.ResourceAmount.High);
	}

	/// <summary>
	/// With showEffect false the fire is left unchanged; with showEffect true it is shown only for
	/// a destroyed building.
	/// </summary>
	public void SetMineBuildingState(Mine.MineBuildingState state, bool showEffect)
	{
		switch (state)
		{
			case Mine.MineBuildingState.NoBuilding:
				wholeMineMesh.SetActive(false);
				destroyedMineMesh.SetActive(false);
				if (showEffect)
					ShowFireParticles(false);
				break;
			case Mine.MineBuildingState.WholeBuilding:
				wholeMineMesh.SetActive(true);
				destroyedMineMesh.SetActive(false);
				if (showEffect)
					ShowFireParticles(false);
				break;
			case Mine.MineBuildingState.DestroyedBuilding:
				wholeMineMesh.SetActive(false);
				destroyedMineMesh.SetActive(true);
				if (showEffect)
					ShowFireParticles(true);
				break;
		}
	}

	public void ShowFireParticles(bool show)
	{
		fireParticles.SetActive(show);
	}
}
