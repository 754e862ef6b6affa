/*
 * Draws a two-way trade route between two cities as a pair of line renderers along one cubic
 * Bezier arc, with resource icons on each direction. The arc is built lazily from the two cities'
 * positions and lifted in the middle by a height that grows with distance. SetSpline samples it
 * into both renderers, one from start to end and one back. SetTradeSprites turns icons on from
 * tradeDeals, and SetTradeSpritePosition then spaces the active ones along the arc, so city and
 * otherCity must be set before any of these run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Algebraics;
using System.Linq;

public class RelationsLine : MonoBehaviour {
    public City city;
    public City otherCity;
    Material mat;
    [System.NonSerialized]
    private BezierSpline _spline;
    /// <summary>
    /// Samples per renderer, taken at t = ix / 14, so t runs 0, 1/14, … 1.
    /// </summary>
    const int numPoints = 15;

    public TradeSprite outGoingTradeSprite;
    public TradeSprite inComingTradeSprite;
    public LineRenderer outgoingLine;    
    /// <summary>
    /// What city sells along this line; cityBResources holds what otherCity sells. Both are filled
    /// by DrawTradeRelationsLine.
    /// </summary>
    public List<Resource> cityAResources;
    public LineRenderer inComingLine;    
    public List<Resource> cityBResources;

    #region GameObjects

    public GameObject foodSpriteGO;
    public GameObject metalSpriteGO;
    public GameObject gemsSpriteGO;
    public GameObject goldSpriteGO;
    public GameObject obsidianSpriteGO;
    public GameObject wealthSpriteGO;
    public GameObject outfoodSpriteGO;
    public GameObject outmetalSpriteGO;
    public GameObject outgemsSpriteGO;
    public GameObject outgoldSpriteGO;
    public GameObject outobsidianSpriteGO;
    public GameObject outwealthSpriteGO;

    #endregion

    public List<TradeDeal> tradeDeals = new List<TradeDeal>();

    public void SetSpline()
    {
        this.outgoingLine.positionCount = numPoints;
        this.inComingLine.positionCount = numPoints;

        for (int ix = 0; ix < numPoints; ix++)
        {
            Vector3 pos = this.spline.GetPoint(ix/((float)(numPoints - 1)));
            Vector3 posOpposite = this.spline.GetPoint((numPoints - ix)/((float)(numPoints - 1)));
            this.outgoingLine.SetPosition(ix, new Vector3(pos.x, pos.y, pos.z));
            this.inComingLine.SetPosition(ix, new Vector3(posOpposite.x, posOpposite.y, posOpposite.z));
        }

        // The reversed sampling is offset by one step (ix 0 reads t = 15/14 and ix 14 reads t =
        // 1/14). These two lines pin the incoming line's ends to the outgoing line's last and
        // first points.
        this.inComingLine.SetPosition(0, this.outgoingLine.GetPosition(this.outgoingLine.positionCount -1));
        this.inComingLine.SetPosition(this.inComingLine.positionCount - 1, this.outgoingLine.GetPosition(0));

        // Scales the arrow texture by 1 / width along the line, so a width multiplier of 0.5 tiles
        // it twice as often and the arrows keep their shape.
        this.outgoingLine.material.SetTextureScale("_ArrowTexture", new Vector2(1f / this.outgoingLine.widthMultiplier, 1f));
        this.inComingLine.material.SetTextureScale("_ArrowTexture", new Vector2(1f / this.inComingLine.widthMultiplier, 1f));
    }

    /// <summary>
    /// Hides all twelve icons first, then turns on one per side of each deal; a resource that
    /// appears in several deals simply stays on.
    /// </summary>
    public void SetTradeSprites()
    {
        foreach (var spritePair in this.AllResourceSprites)
        {
            spritePair._2.SetActive(false);
        }

        foreach (TradeDeal tradeDeal in this.tradeDeals)
        {
            // When this line's city is the deal's city A, the bought resource is shown as incoming
            // and the sold one as outgoing; otherwise the two swap.
            bool incoming = tradeDeal.tradeCityA == this.city;

            SetSpriteActive(incoming, tradeDeal.resourceBought, true);
            SetSpriteActive(!incoming, tradeDeal.resourceSold, true);
        }
    }

    public void SetTradeSpritePosition()
    {
        // Gap between neighbouring icons in spline progress: 0.3 / 4.5 ≈ 0.067.
        float spacing = 0.3f / 4.5f;

        // Each active icon is paired with a running index, which sets its slot along the arc.
        foreach (var pair in ActiveIncomingSprites.Zip(0.Sequence()))
        {
            GameObject go;
            var resourceGoPair = pair._1;
            go = resourceGoPair._2;
            int index = pair._2;

            // Incoming icons start at 0.6 and step toward the far end: index 2 sits at 0.6 + 2 *
            // 0.067 ≈ 0.733.
            var progress = (3 / 5f) + spacing * index;
            Vector3 position = this.spline.GetPoint(progress);
            go.GetComponent<TradeSprite>().SetProgress(this.inComingLine, position);
        }

        foreach (var pair in ActiveOutgoingSprites.Zip(0.Sequence()))
        {
            GameObject go;
            var resourceGoPair = pair._1;
            go = resourceGoPair._2;
            int index = pair._2;

            // Outgoing icons start at 0.4 and step back toward the start: index 2 sits at about
            // 0.267.
            var progress = (2 / 5f) - spacing * index;
            Vector3 position = this.spline.GetPoint(progress);
            go.GetComponent<TradeSprite>().SetProgress(this.outgoingLine, position);
        }
    }

  private void SetOutgoingSpriteActive(Resource resource, bool active)
  {
    this.SetSpriteActive(false, resource, active);
  }

  private void SetIncomingSpriteActive(Resource resource, bool active)
  {
    this.SetSpriteActive(true, resource, active);
  }

  /// <summary>
  /// Looks up the resource in the six-entry table for one direction and sets every matching icon.
  /// </summary>
  private void SetSpriteActive(bool incoming, Resource resource, bool active)
  {
    var sprites = incoming ? this.IncomingSpritesAsEnumerable : this.OutgoingSpritesAsEnumerable;

    foreach (var resPair in sprites)
    {
      if (resPair._1 == resource)
      {
        resPair._2.SetActive(active);
      }
    }
  }

    private bool GetSpriteActive(bool incoming , Resource resource)
    {
      var sprites = incoming ? this.IncomingSpritesAsEnumerable : this.OutgoingSpritesAsEnumerable;

      foreach (var resPair in sprites)
      {
        if (resPair._1 == resource)
        {
          return resPair._2.activeSelf;
        }
      }

      return false;
    }

    /// <summary>
    /// Arc height from the distance between the cities: distance / 13 * 2, clamped to 2..18. So 39
    /// units gives 6, any distance up to 13 gives 2, and anything beyond 117 gives 18.
    /// </summary>
    private static float GenerateHeight(Vector3 length)
    {
        float gHeight = length.magnitude;
        gHeight /= 13f; // from 0 - 13,24 (Roskilde-Kullerup) it is 0 - 1
        gHeight *= 2f; // from 0 - 1 it is 0 - 2
        return Mathf.Clamp(gHeight, 2f, 18f);
    }

    /// <summary>
    /// Lazily yields only the incoming icons whose own active flag is on; activeSelf ignores
    /// whether their parents are active.
    /// </summary>
    public System.Collections.Generic.IEnumerable<Tuple<Resource, GameObject>> ActiveIncomingSprites
    {
      get
      {
        foreach (var pair in this.IncomingSpritesAsEnumerable)
        {
          if (pair._2.activeSelf)
          {
            yield return pair;
          }
        }
      }
    }

    public System.Collections.Generic.IEnumerable<Tuple<Resource, GameObject>> ActiveOutgoingSprites
    {
      get
      {
        foreach (var pair in this.OutgoingSpritesAsEnumerable)
        {
          if (pair._2.activeSelf)
          {
            yield return pair;
          }
        }
      }
    }

    /// <summary>
    /// Fixed resource-to-icon table, searched in this order. A resource not listed here never gets
    /// an icon.
    /// </summary>
    public System.Collections.Generic.IEnumerable<Tuple<Resource, GameObject>> IncomingSpritesAsEnumerable
    {
      get
      {
        yield return Tuple.Create<Resource, GameObject>(Resource.Food, this.foodSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Metal, this.metalSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Gems, this.gemsSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Gold, this.goldSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Obsidian, this.obsidianSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Wealth, this.wealthSpriteGO);
      }
    }

    public System.Collections.Generic.IEnumerable<Tuple<Resource, GameObject>> OutgoingSpritesAsEnumerable
    {
      get
      {
        yield return Tuple.Create<Resource, GameObject>(Resource.Food, this.outfoodSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Metal, this.outmetalSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Gems, this.outgemsSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Gold, this.outgoldSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Obsidian, this.outobsidianSpriteGO);
        yield return Tuple.Create<Resource, GameObject>(Resource.Wealth, this.outwealthSpriteGO);
      }
    }

    public System.Collections.Generic.IEnumerable<Tuple<Resource, GameObject>> AllResourceSprites
    {
      get
      {
        // Incoming pairs first, then outgoing: twelve in all.
        return this.IncomingSpritesAsEnumerable.Concat(this.OutgoingSpritesAsEnumerable);
      }
    }

    /// <summary>
    /// Built once, on the first access where both cities are set, and null before that. Afterwards
    /// the cached curve is returned even if the cities move.
    /// </summary>
    public BezierSpline spline
    {
        get
        {
            if (this._spline == null && this.city && this.otherCity)
            {
                Vector3 start = new Vector3(this.city.transform.position.x, this.city.transform.position.y, this.city.transform.position.z);
                Vector3 end = new Vector3(this.otherCity.transform.position.x, this.otherCity.transform.position.y, this.otherCity.transform.position.z);
                Vector3 endToStart = start - end;
                // Control points sit a quarter of the way in from each end: cities at x 0 and 8
                // give control x values 2 and 6.
                this._spline = new BezierSpline(Memory.NewArray<Vector3>(
                    start,							// Pt 0
                    start - endToStart / 4f,		// Pt 1
                    end + (endToStart / 4f),		// Pt 2
                    end)
                );

                float height = GenerateHeight(endToStart);
                // Only the two inner control points are raised, so the curve bows upward while
                // both ends stay at the cities.
                this._spline.positions[1].y = this._spline.positions[1].y + height;
                this._spline.positions[2].y = this._spline.positions[2].y + height;
            }
            return this._spline;
        }
    }
}
