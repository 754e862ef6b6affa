/*
 * Labels a city button with the city's name. The City setter stores the city on the button and
 * reads it back for the name. CountFormat holds a replaceable formatter that defaults to plain
 * ToString.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CityFollowerCountUI : MonoBehaviour
{
    public Text cityName;
    public TargetCityButton cityButton;

    private Func<int, string> countFormat = n => n.ToString();

    public Func<int, string> CountFormat {
        get { return countFormat; }
        set { countFormat = value; }
    }

    public City City {
        get { return cityButton.GetTargetCity(); }
        set {
            cityButton.SetTargetCity(value);
            cityName.text = City.CityName;
        }
    }

    public void UpdateText() {
        cityName.text = City.CityName;
    }
}
