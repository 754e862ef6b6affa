/*
 * Keeps a static handle to this city UI controller and, each frame while its list of
 * follower-count texts is empty, collects the Text components of objects tagged CityUI.
 * MatchCitiesAndTexts then writes one city's follower count into all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CityUIController : MonoBehaviour
{
    public static CityUIController instance { get; private set; }

    public List<Text> followerNumberTexts;
    public List<CityFollowerText> followerTexts;
    public City selectedCity;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    void Update ()
    {
        // If no object carries the tag, the search repeats every frame until one appears.
        if (followerNumberTexts.Count == 0)
            FindCityText();
    }

    void FindCityText()
    {
        GameObject[] cityUIs = GameObject.FindGameObjectsWithTag("CityUI");
        for (int i = 0; i < cityUIs.Length; i++)
        {
            Text text = cityUIs[i].GetComponent<Text>();
            followerNumberTexts.Add(text);
        }
    }

    public void MatchCitiesAndTexts(City city)
    {
        for(int i = 0; i < followerNumberTexts.Count; i++)
        {
            followerNumberTexts[i].text = city.followers.Count.ToString();
        }

    }
}

public class CityFollowerText
{
    private Text textObject;
    private City thisCity;
}
