/*
 * Fills one city's section of a diplomacy panel: it sets the header to the city name and
 * instantiates one opinion bar for each other city the given city holds an opinion of.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiplomacyCityGroupUI : MonoBehaviour
{
	public CityOpinionButton dispositionBarPrefab;
	public Text cityNameHeader;

	public void Initialize(City city)
	{
		cityNameHeader.text = city.CityName;
		BuildDispositionBars(city);
	}


	private void BuildDispositionBars(City city)
	{
		foreach (CityOpinion opinion in city.cityRelations.opinionsOfOthers.Values)
		{
			CityOpinionButton disposition = Instantiate(dispositionBarPrefab, transform);
			disposition.SetInitialValues(city, opinion.theirCity, opinion);
		}

	}

}
