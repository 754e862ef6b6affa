/*
 * Shows a selected city's trade routes as lines on the map. For each of the city's active deals,
 * this scene singleton either reactivates the line the deal already has or attaches the deal to a
 * line between the two cities, creating one if none exists. Every line created is kept in
 * allRelationLines, so later deals between the same pair join that line instead of spawning
 * another. DisableRelationsLines hides all tracked lines, and RemoveTradeRelation untracks and
 * destroys a deal's line.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawTradeRelationsLine : MonoBehaviour {
    [SerializeField]
    private GameObject relationsLinePrefab;
    [SerializeField]
    private GameObject tradeSpritePrefab;
    [SerializeField]
    private Color myColor;

    public List<RelationsLine> allRelationLines = Memory.New<List<RelationsLine>>(); // Keep track of all in scene relations lines for easy reference.

    public static DrawTradeRelationsLine instance { get; private set; }
    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
      instance = null;
    }

    /// <summary>
    /// A deal that already has a line is only reactivated. A new line is attached only while the
    /// city isn't razed, always with ourCity passed first, so the two resources swap places when
    /// ourCity is city B.
    /// </summary>
    public void DrawRelationsFromCityList(City ourCity)
    {
        List<TradeDeal> activeDeals = ourCity.cProps.trade.activeTradeDeals;

        foreach (TradeDeal tradeDeal in activeDeals)
        {
            if (tradeDeal.tradeRelationsLine != null)
            {
                tradeDeal.tradeRelationsLine.gameObject.SetActive(true);
            }
            else if (!ourCity.isRazed)
            {
                if (ourCity == tradeDeal.tradeCityA)
                {
                    DrawRelation(tradeDeal.tradeCityA, tradeDeal.tradeCityB, tradeDeal.resourceSold, tradeDeal.resourceBought, tradeDeal);
                }
                else if (ourCity == tradeDeal.tradeCityB)
                {
                    DrawRelation(tradeDeal.tradeCityB, tradeDeal.tradeCityA, tradeDeal.resourceBought, tradeDeal.resourceSold, tradeDeal);
                }
            }
        }

        // Any active deal, including one that was only reactivated, sets the first-trade-route
        // tutorial flag.
        if (activeDeals.Count > 0)
        {
          TutorialFlags.Set(TutorialFlags.Flag.FirstTradeRouteShown);
        }
    }

    public void DrawRelation(City myCity, City theirCity, Resource weSellResource, Resource theySellResource, TradeDeal thisTradeDeal)
    {
        RelationsLine thisLine = null;
        int numExistingLines = 0;
        foreach (RelationsLine existingRelationsLine in allRelationLines) // Hmm this is pretty hack. We need to not destroy these and just keep them but handle when cities are removed.
        {
                // Matches the pair in either direction, so a line stored from B to A still serves
                // a deal drawn from A to B.
                if (myCity == existingRelationsLine.city || myCity == existingRelationsLine.otherCity)
                {
                    if (theirCity == existingRelationsLine.city || theirCity == existingRelationsLine.otherCity)
                    {
                        numExistingLines++;
                        // sameSide picks which list gets which resource: when the stored line
                        // starts at the other city, what we sell goes into cityBResources instead.
                        bool sameSide = myCity == existingRelationsLine.city;
                        existingRelationsLine.cityAResources.Add(sameSide ? weSellResource : theySellResource);
                        existingRelationsLine.cityBResources.Add(sameSide ? theySellResource : weSellResource);
                        thisLine = existingRelationsLine;
                        existingRelationsLine.gameObject.SetActive(true);

                        thisTradeDeal.tradeRelationsLine = thisLine;
                        if (!thisLine.tradeDeals.Contains(thisTradeDeal))
                        {
                            thisLine.tradeDeals.Add(thisTradeDeal);
                        }
                    }
                }
        }

        if (numExistingLines > 0)
        {
            UpdateTradeSprites(thisLine);
        }
        else
        {
            // The new line is parented under myCity and placed relative to it rather than keeping
            // its world position.
            GameObject line = GameObject.Instantiate(relationsLinePrefab, myCity.transform, false);
            line.SetActive(true);
            thisLine = line.GetComponent<RelationsLine>();
            thisLine.city = myCity;
            thisLine.otherCity = theirCity;
            thisLine.cityAResources.Add(weSellResource);
            thisLine.cityBResources.Add(theySellResource);
            // These two-point endpoints come from the deal's city A and city B; SetSpline then
            // replaces them with the curved points.
            thisLine.outgoingLine.SetPosition(0, thisTradeDeal.tradeCityA.transform.position);
            thisLine.outgoingLine.SetPosition(1, thisTradeDeal.tradeCityB.transform.position);
            thisLine.inComingLine.SetPosition(0, thisTradeDeal.tradeCityB.transform.position);
            thisLine.inComingLine.SetPosition(1, thisTradeDeal.tradeCityA.transform.position);

            thisTradeDeal.tradeRelationsLine = thisLine;
            allRelationLines.Add(thisLine);
            thisLine.tradeDeals.Add(thisTradeDeal);

            // city and otherCity must already be set here, because the spline is built lazily from
            // their positions on first access.
            thisLine.SetSpline();
            UpdateTradeSprites(thisLine);
        }
    }

    private void UpdateTradeSprites(RelationsLine line)
    {
      line.SetTradeSprites();
      line.SetTradeSpritePosition();
    }

    public void DisableRelationsLines()
    {
        foreach (RelationsLine rl in this.allRelationLines)
        {
            rl.gameObject.SetActive(false);
        }
    }

    public void RemoveTradeRelation(TradeDeal td)
    {
        this.allRelationLines.Remove(td.tradeRelationsLine);
        Destroy(td.tradeRelationsLine.gameObject);
    }
}
