/*
 * Shows how far a building project has paid each of four resources. For each resource, the meter's
 * parent object is hidden when the project costs none of it. Otherwise the meter fills by the paid
 * fraction and is tinted along a low→mid→high colour ramp. UpdateToBuildingProject refreshes all
 * four meters, and Clear hides them all.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildProjectMeters : MonoBehaviour {
	[SerializeField] GameObject 	metalParent;
	[SerializeField] GameObject 	gemsParent;
	[SerializeField] GameObject 	goldParent;
	[SerializeField] GameObject 	obsidianParent;
	[SerializeField] Image			metalMeter;
	[SerializeField] Image			gemsMeter;
	[SerializeField] Image			goldMeter;
	[SerializeField] Image			obsidianMeter;
	[SerializeField] Color 			lowColor;
	[SerializeField] Color 			midColor;
	[SerializeField] Color 			highColor;
	[SerializeField] AnimationCurve colorLerpCurve = new AnimationCurve();

	public void UpdateToBuildingProject(BuildingProject project) {
		UpdateResource(project, Resource.Metal, metalParent, metalMeter);
		UpdateResource(project, Resource.Gems, gemsParent, gemsMeter);
		UpdateResource(project, Resource.Gold, goldParent, goldMeter);
		UpdateResource(project, Resource.Obsidian, obsidianParent, obsidianMeter);
	}

	void UpdateResource(BuildingProject project, Resource resource, GameObject parent, Image fillMeter) {
		// An unassigned parent skips this resource entirely, leaving its meter and colour as they
		// were; fillMeter itself is not checked.
		if (parent == null) { return; }
		var totalCost = project.GetCostByResource(resource);
		var resourceRequired = totalCost > 0;
		parent.SetActive(resourceRequired);
		if (resourceRequired) {
			var debt = project.GetDebtByResource(resource);
			var paid = totalCost - debt;
			// Example: cost 10 with debt 4 gives paid 6 and fill 0.6; the clamp keeps a debt above
			// the cost or below zero inside 0..1.
			var progressPercent = Mathf.Clamp((float)paid / (float)totalCost, 0, 1);
			fillMeter.fillAmount = progressPercent;
			// Below half paid, the colour blends low→mid by paid/halfCost. At half or more, it
			// blends mid→high by (paid-halfCost)/halfCost. Example: cost 10, paid 6 gives halfCost
			// 5 and a mid→high value of 0.2 before the curve reshapes it.
			var lerpingFromLow = progressPercent < 0.5f;
			var lerpA = lerpingFromLow ? lowColor : midColor;
			var lerpB = lerpingFromLow ? midColor : highColor;
			// Float halving: an odd cost such as 5 gives halfCost 2.5, so the second-half value stays within 1.
			// A cost of 1 gives halfCost 0.5, so the division stays finite.
			var halfCost = totalCost/2f;
			var interpolationValue = lerpingFromLow ? (float)paid/(float)halfCost : (float)(paid-halfCost)/(float)halfCost;
			fillMeter.color = Color.Lerp(lerpA, lerpB, colorLerpCurve.Evaluate(interpolationValue));
		}
	}

	public void Clear() {
		if (metalParent != null) { metalParent.SetActive(false); }
		if (gemsParent != null) { gemsParent.SetActive(false); }
		if (goldParent != null) { goldParent.SetActive(false); }
		if (obsidianParent != null) { obsidianParent.SetActive(false); }
	}
}
