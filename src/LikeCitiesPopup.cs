using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the cities of one group of the like preview (liked, indifferent or disliked), one button
/// per city, at the position of the group's count.
/// </summary>
public class LikeCitiesPopup : MonoBehaviour
{
    [SerializeField]
    private TargetCityButton targetCityButtonPrefab;

    private readonly List<TargetCityButton> cityButtons = new List<TargetCityButton>();

    public bool IsOpen { get { return gameObject.activeSelf; } }

    public void SetAndShow(Vector3 position, List<City> cities)
    {
        transform.position = position;

        foreach (TargetCityButton cityButton in cityButtons)
        {
            Destroy(cityButton.gameObject);
        }
        cityButtons.Clear();

        foreach (City city in cities)
        {
            TargetCityButton cityButton = Instantiate(targetCityButtonPrefab, transform);
            cityButton.SetTargetCity(city);
            cityButtons.Add(cityButton);
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
