/*
 * One row of the help menu's city list, showing a city's name and its joined viewer count, or "-"
 * when none has joined; Init must supply twitchCities before Set or UpdateItem reads it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchHelpCity : MonoBehaviour
{
    private TwitchJoinCities twitchCities;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text viewerCountText;

    public City city { get; private set; }

    public void Init(TwitchJoinCities twitchCities)
    {
        this.twitchCities = twitchCities;
    }

    public void Set(City city)
    {
        this.city = city;
        UpdateItem();
    }

    public void UpdateItem()
    {
        nameText.text = city.CityName;
        var viewers = twitchCities.GetJoinedViewersCount(city);
        viewerCountText.text = viewers > 0 ? viewers.ToString() : "-";
    }
}
