/*
 * Previews how cities would react to a commandment foundation. Each non-razed city on the current
 * map is sorted into a liked, neutral or disliked list, every non-empty group shows its count, and
 * the panel moves to a preset point chosen by how many groups are visible. Clicking a count label
 * opens a popup listing that group's cities, and the stored lists stay as they are until the next
 * UpdateCities. When disliked cities exist it also sets a tutorial flag and registers the disliked
 * group as a dynamic tutorial target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LikePreview : MonoBehaviour
{
    [SerializeField] private LikeCitiesPopup citiesPopup;
    [SerializeField] private Transform boundTransform;

    [SerializeField] private GameObject likeParent;
    [SerializeField] private GameObject indifferentParent;
    [SerializeField] private GameObject dislikeParent;

    [SerializeField] private Text likeCountText;
    [SerializeField] private Text indifferentCountText;
    [SerializeField] private Text dislikeCountText;

    [SerializeField] private RectTransform[] points;

    /// <summary>
    /// Refilled by every UpdateCities and passed to the popup by the Toggle methods.
    /// </summary>
    private List<City> likeCities = new List<City>();
    private List<City> indifferentCities = new List<City>();
    private List<City> dislikeCities = new List<City>();

    public void Show(bool show = true) {
        gameObject.SetActive(show);
    }

    public void Hide() {
        Show(false);
    }

    private void OnEnable() {
        // Each time the preview appears, any city list left open from before is closed.
        HideCitiesList();
    }

    private void OnDisable()
    {
        // Clearing here keeps the dislike tutorial flag from outliving the visible preview.
        TutorialFlags.Clear(TutorialFlags.Flag.DislikePreviewShown);
    }

    public void UpdateCities(CommandmentFoundation foundation)
    {
        likeCities.Clear();
        indifferentCities.Clear();
        dislikeCities.Clear();

        List<City> cities = Map.current.cities;

        foreach (var city in cities)
        {
            // Null entries and razed cities are left out of every group and count.
            if (city == null || city.isRazed) { continue; }

            // A judgement other than the three handled states puts the city in no list.
            switch (city.cProps.cityTraits.JudgeCommandmentFoundation(foundation))
            {
                case CityFaith.CommandmentLikeState.Liked:
                    likeCities.Add(city);
                    break;
                case CityFaith.CommandmentLikeState.Neutral:
                    indifferentCities.Add(city);
                    break;
                case CityFaith.CommandmentLikeState.Disliked:
                    dislikeCities.Add(city);
                    break;
            }
        }


        // Counts the visible groups, 0 to 3, to pick the layout point below.
        int numHighlights = 0;

        bool dislikedCitiesExist = dislikeCities.Count > 0;
        dislikeParent.SetActive(dislikedCitiesExist);

        // Each non-empty group is moved to the front in turn, so the final order is liked,
        // neutral, disliked. Empty groups keep their old text and are hidden.
        if (dislikedCitiesExist)
        {
            dislikeParent.transform.SetAsFirstSibling();
            dislikeCountText.text = dislikeCities.Count.ToString();
            numHighlights++;

            TutorialFlags.Set(TutorialFlags.Flag.DislikePreviewShown);
            DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.DislikeCitiesParent, dislikeParent);
        }
        else
        {
            TutorialFlags.Clear(TutorialFlags.Flag.DislikePreviewShown);
        }

        bool indifferentCitiesExist = indifferentCities.Count > 0;
        indifferentParent.SetActive(indifferentCitiesExist);

        if (indifferentCitiesExist)
        {
            indifferentParent.transform.SetAsFirstSibling();
            indifferentCountText.text = indifferentCities.Count.ToString();
            numHighlights++;
        }

        bool likedCitiesExist = likeCities.Count > 0;
        likeParent.SetActive(likedCitiesExist);

        if (likedCitiesExist)
        {
            likeParent.transform.SetAsFirstSibling();
            likeCountText.text = likeCities.Count.ToString();
            numHighlights++;
        }


        // With only liked and disliked groups, numHighlights is 2 and the panel takes points[1];
        // points needs one entry per possible group count.
        GetComponent<RectTransform>().anchoredPosition = points[numHighlights - 1].anchoredPosition;

        Show(true);
    }


    public void ToggleLikeCitiesList()
    {
        // Whichever list is open, any Toggle call just closes the popup, so switching groups takes
        // two clicks.
        if (citiesPopup.IsOpen)
            HideCitiesList();
        else
            ShowCitiesList(likeCountText.transform.position, likeCities);
    }

    public void ToggleIndifferentCitiesList()
    {
        if (citiesPopup.IsOpen)
            HideCitiesList();
        else
            ShowCitiesList(indifferentCountText.transform.position, indifferentCities);
    }

    public void ToggleDislikeCitiesList()
    {
        if (citiesPopup.IsOpen)
            HideCitiesList();
        else
            ShowCitiesList(dislikeCountText.transform.position, dislikeCities);
    }

    private void ShowCitiesList(Vector3 position, List<City> list)
    {
        // The popup is anchored at the clicked count label's world position.
        citiesPopup.SetAndShow(position, list);
    }
    public void HideCitiesList()
    {
        citiesPopup.Hide();
    }
}
