using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Smooth.Pools;

public class DiplomacyRelationsDrawer : MonoBehaviour
{
    [SerializeField] private Toggle toggle;
    public DiplomacyUIController diplomacyUIController;
    public List<DiplomacyRelationsLine> allLines;
    public GameObject diplomacyLinePrefab;
    public float heightAboveGround; //make sure this height is above water step.
    public Color unknownColor;
    public Color indifferentColor;
    public Color likeColor;
    public Color loveColor;
    public Color dislikeColor;
    public Color hateColor;
    public Color allianceColor;
    public Color warColor;

    public Sprite unknownSprite;
    public Sprite indifferentSprite;
    public Sprite likeSprite;
    public Sprite dislikeSprite;
    public Sprite hateSprite;
    public Sprite loveSprite;
    public Sprite warSprite;
    public Sprite allianceSprite;

    public GameObject buttonOnSprite;

    public GameObject cameraNeck;

    bool activated;
    bool isShowing;

    void Awake()
    {
        if (toggle != null)
        {
            toggle.interactable = false;
        }
        else
        {
            // Only the error is logged here. Later methods use the toggle without a null check.
            Debug.LogError("Disposition Button reference missing. Add DispositionButton to Feedback->DiplomacyRelationsDrawer.");
        }
    }

    private void Start()
    {
        Map.current.OnCityCreated += OnCityCreated;
        // This handler is never unsubscribed in OnDestroy, unlike OnCityCreated.
        Map.current.OnCityRaized += DeleteLineOnRaizedCity;
        StartCoroutine(InitialCheck());
    }

    private IEnumerator InitialCheck()
    {
        // This waits one frame at a time until the map reports at least one unrazed city, then
        // checks for a preloaded map that already has two or more.
        while (Map.current.GetUnrazedCityCount() == 0)
        {
            // waiting for map to be loaded
            yield return null;
        }
        // check in case a map was pre-settuped
        CheckActivation();
    }

    private void OnDestroy()
    {
        if (Map.current != null)
        {
            Map.current.OnCityCreated -= OnCityCreated;
        }
    }

    private void OnCityCreated(City city)
    {
        CheckActivation();
    }

    private void CheckActivation()
    {
        int cityCount = Map.current.GetUnrazedCityCount();
        // Lines only make sense between two cities. Once activated, the drawer unsubscribes from
        // creation events, so a later drop back to one city does not deactivate it.
        if (!toggle.interactable && cityCount > 1)
        {
            // only enables itself if a second city is placed
            Activate();
            Map.current.OnCityCreated -= OnCityCreated;
        }
    }

    public void Activate(bool activate = true)
    {
        activated = activate;
        toggle.interactable = activate;
    }

    void Update()
    {
        if (!isShowing)
            return;
        if (diplomacyUIController.gameObject.activeInHierarchy)
        {
            // Lines are redrawn every frame while shown, but only while the tablet window is
            // active in the hierarchy.
            DrawAllRelations();
        }
    }

    public void ShowDiplomacy(bool show)
    {
        // Showing is refused until the drawer has been activated, even when show is true.
        isShowing = activated && show;
        if (isShowing)
        {
            DrawAllRelations();
            diplomacyUIController.ToggleWindow(true);
            buttonOnSprite.SetActive(true);
        }
        else
        {
            DisableDiplomacyView();
            diplomacyUIController.ToggleWindow(false);
            buttonOnSprite.SetActive(false);
        }
        // The toggle is kept in sync with the real state so a manual click cannot leave the view
        // and the toggle disagreeing.
        toggle.isOn = isShowing;  // this prevents manual overrides from breaking the ui.
    }

    public void ToggleShow()
    {
        if (!activated)
            return;
        ShowDiplomacy(!toggle.isOn);
    }

    public void DrawAllRelations()
    {
        // Each direction is drawn separately, so every pair of cities can have two half-lines, one
        // for each city's opinion.
        foreach (City city in Map.current.cities)
        {
            foreach (KeyValuePair<City, CityOpinion> item in city.cityRelations.opinionsOfOthers)
            {
                if (IsRelationsLineAllowed(city, item.Value.theirCity))
                {
                    DrawCityRelations(city, item.Value.theirCity);
                }
            }
        }
    }

    /// <summary>
    /// Call this callback when a city is raized.
    /// </summary>
    void DeleteLineOnRaizedCity(City city)
    {
        // After RemoveAt the index is stepped back, so the element that moves into slot i is not
        // skipped.
        for (int i = 0; i < allLines.Count; i++)
        {
            var line = allLines[i];

            // null check
            if (line == null)
            {
                allLines.RemoveAt(i);
                i--;
            }
            // line is defined, but one of the cities is razed
            else if (line.ourCity.isRazed || line.theirCity.isRazed)
            {
                if (line.gameObject)
                    Destroy(line.gameObject);
                allLines.RemoveAt(i);
                i--;
            }
        }
    }

    public void DisableDiplomacyView()
    {
        for (int i = 0; i < allLines.Count; i++)
        {
            var line = allLines[i];

            // null check
            if (line == null)
            {
                allLines.RemoveAt(i);
                i--;
            }
            // line is defined, but one of the cities is razed
            else if (line.ourCity.isRazed || line.theirCity.isRazed)
            {
                if (line.gameObject)
                    Destroy(line.gameObject);
                allLines.RemoveAt(i);
                i--;
            }
            // all is good, disable line
            else
            {
                // Valid lines are only hidden, not destroyed, so DrawCityRelations can reactivate
                // and reuse them.
                line.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rules for when a diplomacy line "is allowed". This determines if a certain diplomacy line
    /// should be considered "on the UI".
    /// These rules set that a line is allowed when:
    ///     - neither city is razed
    ///     - both cities are in the same island, or in different ones but both have a harbor.
    /// </summary>
    bool IsRelationsLineAllowed(City city, City otherCity)
    {
        // Razed cities never get lines. Cities on different islands need a harbor on both sides.
        return !city.isRazed && !otherCity.isRazed &&
        (city.island == otherCity.island || (city.HasHarbor && otherCity.HasHarbor));
    }

    void DrawCityRelations(City thisCity, City otherCity)
    {
        // The pooled list is borrowed only when there is something to remove, because removing
        // from allLines inside the foreach would throw.
        List<DiplomacyRelationsLine> nullLines = null;

        // Cleanup destroyed or null references
        foreach (DiplomacyRelationsLine line in allLines)
        {
            // if the line is a valid reference, activate the gameObject inside it
            if (line != null && line.ourCity != null && line.theirCity != null)
            {
                // This reactivates every valid line each time any single relation is drawn, not
                // only the line for this pair.
                if (!line.theirCity.isRazed && !line.ourCity.isRazed)
                    line.gameObject.SetActive(true);
            }
            // if its null we also need to remove it from here...
            else
            {
                // only initialize the list if a desctruction needs to happen
                if (nullLines == null)
                    nullLines = ListPool<DiplomacyRelationsLine>.Instance.Borrow();
                // save the line to be deleted after the foreach loop
                nullLines.Add(line);
            }
        }

        // clean up any lines that were determined to be null
        if (nullLines != null)
        {
            foreach (var line in nullLines)
            {
                allLines.Remove(line);
                if (line != null)
                    Destroy(line.gameObject);
            }
            // release the list
            ListPool<DiplomacyRelationsLine>.Instance.Release(nullLines);
        }

        foreach (DiplomacyRelationsLine line in allLines)
        {
            if (line.ourCity == thisCity && line.theirCity == otherCity)
            {
                // An existing line keeps its stored renderer positions, so a city that moves after
                // creation leaves its line where it was.
                UpdateLine(line, line.ourCity, line.theirCity, line.thisLineRenderer.GetPosition(0), line.thisLineRenderer.GetPosition(1));
                return;
            }
        }

        // only draw a line if neither city is razed
        if (!thisCity.isRazed && !otherCity.isRazed)
            DrawLine(thisCity, otherCity);
    }

    void DrawLine(City origin, City towards)
    {
        // The line is parented to the origin city, so it is destroyed together with that city's
        // object.
        GameObject newRelations = Instantiate(diplomacyLinePrefab, origin.centerTile.point, Quaternion.identity, origin.transform);
        DiplomacyRelationsLine thisline = newRelations.GetComponent<DiplomacyRelationsLine>();

        // Each new line overwrites the tutorial targets, so they always point at the most recently
        // created line.
        DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.DiplomacyLine, thisline.thisLineEndIcon);

        DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.DiplomacyFaceIcon, thisline.thisLinesIcon.gameObject);

        thisline.ourCity = origin;
        thisline.theirCity = towards;

        thisline.ourPosition = origin.centerTile.point;
        thisline.theirPosition = towards.centerTile.point;

        Vector3 distancePerVertexation = thisline.ourPosition - thisline.theirPosition; // pos1 - pos2 = distance
        thisline.thisLineRenderer.positionCount = 2;

        Vector3 lineStartPos = thisline.ourPosition;
        // The line stops just short of halfway, because it is cut at 1/2.1 of the distance. With
        // cities 21 units apart the line is 10 units long, leaving a gap at the midpoint between
        // the two opposing half-lines.
        Vector3 lineEndPos = thisline.ourPosition - distancePerVertexation / 2.1f;
        thisline.thisLineRenderer.SetPosition(0, new Vector3(lineStartPos.x, lineStartPos.y + heightAboveGround, lineStartPos.z));
        thisline.thisLineRenderer.SetPosition(1, new Vector3(lineEndPos.x, lineEndPos.y + heightAboveGround, lineEndPos.z));

        UpdateLine(thisline, origin, towards, lineStartPos, lineEndPos);
        allLines.Add(thisline);
    }

    void UpdateLine(DiplomacyRelationsLine line, City origin, City towards, Vector3 pos1, Vector3 pos2)
    {
        if (origin.isRazed || towards.isRazed)
        {
            line.gameObject.SetActive(false);
            return;
        }

        SetLineRendererGraphics(line, origin, towards, pos1, pos2);
    }

    void SetLineRendererGraphics(DiplomacyRelationsLine line, City origin, City towards, Vector3 pos1, Vector3 pos2)
    {
        CityOpinion opinion = origin.cityRelations.GetOpinionByCity(towards);

        CityFeelings feeling = opinion.GetCurrentFeeling();

        // Black stays only if a feeling has no case below, and in that case the sprite is also
        // left unchanged.
        Color cityColor = Color.black;
        switch (feeling)
        {
            case CityFeelings.Indifference: // Indifference
                line.SetSprite(indifferentSprite);
                cityColor = indifferentColor;
                break;
            case CityFeelings.Like: // Friendly
                line.SetSprite(likeSprite);
                cityColor = likeColor;
                break;
            case CityFeelings.Love: // Loving
                line.SetSprite(loveSprite);
                cityColor = loveColor;
                break;
            case CityFeelings.Dislike:
                line.SetSprite(dislikeSprite);
                cityColor = dislikeColor;
                break;
            case CityFeelings.Hate:
                line.SetSprite(hateSprite);
                cityColor = hateColor;
                break;
        }

        // War and alliance recolour the line but keep the feeling sprite. War wins if both are
        // set, the reverse of the popup's order.
        if (opinion.atWar)
        {
            cityColor = warColor;
        }
        else if (opinion.areAllied)
        {
            cityColor = allianceColor;
        }

        line.thisLineRenderer.startColor = cityColor;
        line.thisLineRenderer.endColor = cityColor;

        line.SetProgress(pos1, pos2, 0f);

        line.SetLineEndIcon(pos1, pos2, towards.centerTile.point, cityColor, line.thisLineRenderer);
    }
}
