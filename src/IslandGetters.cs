/*
 * Extension methods on Island that gather tiles from its 2D grid into caller-supplied collections
 * or lazy sequences: neighborhoods, rectangles, circles, rings, lines, sampled grids and dotted
 * outlines, plus searches for a spot to place a city. Horizontally the grid is read in pairs of
 * columns, so the shape methods round a center down to an even column, step two columns per unit
 * of radius and take both columns of each pair. Most collectors append without clearing the target
 * and skip null grid cells, and when the target is a List they first call Reserve with an expected
 * size. The city searches walk rings of dotted circles outward from a start tile and test each
 * candidate and its FilledCircle. They return that circle as an unevaluated sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Smooth.Algebraics;
using Smooth.Pools;
using UnityEngine;

public static class IslandGetters
{
  /// <summary>
  /// Appends every tile in the flat tiles list whose height is above WorldHeight.Str and whose type
  /// equals the requested one, in list order, without clearing result.
  /// </summary>
  public static void GetMapTiles(this Island island, List<Tile> result, Tile.Type type)
  {
    var tiles = island.tiles;
    for (int i = 0, i_max = tiles.Count; i < i_max; ++i) {
      var tile = tiles [i];
      if (tile.height > WorldHeight.Str && tile.type == type) {
        result.Add (tile);
      }
    }
  }

  /// <remarks>
  /// 
  /// Should return 12 neighbors
  /// (or 10 for tiles on edges of the map)
  ///
  /// For example for the center tile the neighbors will be
  ///  XXXXX
  /// XXOXXX
  ///  XXXXX
  /// </remarks>
  public static void GetNeighbors(this Island island, ICollection<Tile> neighbors, int x, int y)
  {
    // Neighbors on the same row are the two columns on each side. For each adjacent row the span
    // depends on parity. For even x=4, y=5 the result is columns 2,3,5,6 on row 5, columns 3..7 on
    // row 6 and columns 2..4 on row 4. For odd x=5 it is 3,4,6,7 on row 5, columns 2..6 on row 4
    // and 5..7 on row 6. Off-grid and null cells are skipped, and anything already in neighbors is
    // kept.
    var tiles2D = island.tiles2D;
    int width = tiles2D.Width;
    int height = tiles2D.Height;

    // Only a List gets a Reserve call; other ICollection types are filled as they are.
    var neighborsList = neighbors as List<Tile>;
    if (neighborsList != null)
      neighborsList.Reserve(12);

    if (x + 1 < width) {
      AddIfNotNull (neighbors, tiles2D [x + 1, y]);
      if (x + 2 < width) {
        AddIfNotNull (neighbors, tiles2D [x + 2, y]);
      }
    }

    if (x - 1 >= 0) {
      AddIfNotNull (neighbors, tiles2D [x - 1, y]);
      if (x - 2 >= 0) {
        AddIfNotNull (neighbors, tiles2D [x - 2, y]);
      }
    }

    // The parity of x picks which adjacent row gets the wide five-column span: row y+1 for even x,
    // row y-1 for odd x; the other row gets three columns.
    if ((x & 1) == 0) {
      // y -> y+1

      if (y + 1 < height) {
        AddIfNotNull (neighbors, tiles2D [x, y + 1]);
        if (x + 1 < width) {
          AddIfNotNull (neighbors, tiles2D [x + 1, y + 1]);

          if (x + 2 < width) {
            AddIfNotNull (neighbors, tiles2D [x + 2, y + 1]);

            if (x + 3 < width) {
              AddIfNotNull (neighbors, tiles2D [x + 3, y + 1]);
            }
          }
        }

        if (x - 1 >= 0) {
          AddIfNotNull (neighbors, tiles2D [x - 1, y + 1]);
        }
      }

      if (y - 1 >= 0) {
        AddIfNotNull (neighbors, tiles2D [x, y - 1]);
        if (x - 1 >= 0) {
          AddIfNotNull (neighbors, tiles2D [x - 1, y - 1]);

          if (x - 2 >= 0) {
            AddIfNotNull (neighbors, tiles2D [x - 2, y - 1]);
          }
        }
      }
    } else {
      // y -> y-1

      if (y - 1 >= 0) {
        AddIfNotNull (neighbors, tiles2D [x, y - 1]);
        if (x - 1 >= 0) {
          AddIfNotNull (neighbors, tiles2D [x - 1, y - 1]);

          if (x - 2 >= 0) {
            AddIfNotNull (neighbors, tiles2D [x - 2, y - 1]);

            if (x - 3 >= 0) {
              AddIfNotNull (neighbors, tiles2D [x - 3, y - 1]);
            }
          }
        }

        if (x + 1 < width) {
          AddIfNotNull (neighbors, tiles2D [x + 1, y - 1]);
        }
      }

      if (y + 1 < height) {
        AddIfNotNull (neighbors, tiles2D [x, y + 1]);
        if (x + 1 < width) {
          AddIfNotNull (neighbors, tiles2D [x + 1, y + 1]);

          if (x + 2 < width) {
            AddIfNotNull (neighbors, tiles2D [x + 2, y + 1]);
          }
        }
      }
    }
  }

  /// <summary>
  /// Expands the neighborhood to size rings by recursing from each direct neighbor with one ring
  /// less. size 1 gives the direct neighbors. size 2 also adds their neighbors, which can include
  /// the start tile, since same-row neighbors are mutual. size 0 or less adds nothing. Tiles
  /// already in neighbors are not added again, but the Contains check scans the collection on every
  /// insert, and shared tiles are recursed from repeatedly.
  /// </summary>
  public static void GetNeighbors(this Island island, ICollection<Tile> neighbors, int x, int y, int size)
  {
    // size is decremented in place so the remaining depth passes straight into the recursive call
    // below.
    if ((size = size - 1) < 0)
      return;

    // A pooled list holds the direct neighbors, so the loop reads a fixed snapshot while neighbors
    // grows through recursion; the list goes back to the pool at the end.
    var subNeighbors = ListPool<Tile>.Instance.Borrow();

    island.GetNeighbors(subNeighbors, x, y);

    var subNeighborsLength = subNeighbors.Count;
    for (int i = 0; i < subNeighborsLength; ++i) {
      var t = subNeighbors[i];
      if (!neighbors.Contains(t))
        neighbors.Add(t);

      if (size > 0)
        island.GetNeighbors(neighbors, t.x, t.y, size);
    }


    ListPool<Tile>.Instance.Release(subNeighbors);
  }

  /// <summary>
  /// Also get neighbor tiles on land (right, left, top)
  /// </summary>
  public static void GetCloseNeighbors(this Island island, ICollection<Tile> neighbors, int x, int y)
  {
    // Up to three tiles: both same-row horizontal neighbors and one diagonal, (x+1, y+1) for even
    // x or (x-1, y-1) for odd x, so the two columns of a pair reach in opposite directions.
    // Off-grid and null cells are left out, and TileIsNeighboringSea relies on that count.
    var tiles = island.tiles2D;
    int width = tiles.Width;
    int height = tiles.Height;

    var neighborsList = neighbors as List<Tile>;
    if (neighborsList != null)
      neighborsList.Reserve(3);

    if (x + 1 < width) {
      AddIfNotNull (neighbors, tiles [x + 1, y]);
    }

    if (x - 1 >= 0) {
      AddIfNotNull (neighbors, tiles [x - 1, y]);
    }

    if ((x & 1) == 0) {
      // y -> y+1

      if (y + 1 < height && x + 1 < width) {
        AddIfNotNull (neighbors, tiles [x + 1, y + 1]);
      }
    } else {
      // y -> y-1

      if (y - 1 >= 0 && x - 1 >= 0) {
        AddIfNotNull (neighbors, tiles [x - 1, y - 1]);
      }
    }
  }

  public static void GetFilledRectangle(this Island island, ICollection<Tile> result, int left, int top, int width, int height)
  {
    var tiles = island.tiles2D;
    // right and bottom are computed from the unclamped left and top, so a rectangle starting off
    // the grid is cut rather than shifted: left=-3 with width=5 gives right=2 and, after clamping,
    // columns 0 and 1.
    var right = Mathf.Min (left + width, tiles.Width);
    var bottom = Mathf.Min (top + height, tiles.Height);
    left = Mathf.Max (0, left);
    top = Mathf.Max (0, top);

    var resultCount = result as List<Tile>;
    if (resultCount != null)
      resultCount.Reserve ((right - left) * (bottom - top));

    // Rows are scanned top to bottom and columns left to right; null cells are skipped, and tiles
    // are not checked against what result already holds.
    for (int cy = top; cy < bottom; ++cy) {
      for (int cx = left; cx < right; ++cx) {
        var tile = tiles [cx, cy];
        if (tile != null)
          result.Add (tile);
      }
    }
  }

  public static void GetFilledCircle(this Island island, ICollection<Tile> result, int centerX, int centerY, int radius)
  {
    var tiles = island.tiles2D;
    // Rounding down to even puts the center on the first column of its pair (7 becomes 6); each
    // offset dx then covers columns centerX+2dx and centerX+2dx+1.
    centerX &= (~1); // center is only on even tiles

    var radiusSqr = radius * radius;

    var resultCount = result as List<Tile>;
    if (resultCount != null)
      resultCount.Reserve (radiusSqr * 8);

    // Every integer offset (dx, dy) with dx²+dy² ≤ radius² marks one pair of tiles. radius 1
    // selects (0,0), (±1,0) and (0,±1), so up to 10 tiles, and radius 0 still yields the center
    // pair. Each pair is visited once, so no tile repeats within a call.
    for (int dy = -radius; dy <= radius; ++dy) {
      for (int dx = -radius; dx <= radius; ++dx) {
        int cx = centerX + dx * 2, cy = centerY + dy;
        if (dx * dx + dy * dy <= radiusSqr && cy >= 0 && cy < tiles.Height) {
          if (cx >= 0 && cx < tiles.Width) {
            AddIfNotNull (result, tiles [cx, cy]);
          }
          if (cx + 1 >= 0 && cx + 1 < tiles.Width) {
            AddIfNotNull (result, tiles [cx + 1, cy]);
          }
        }
      }
    }
  }

  /// <summary>
  /// Lazy form of GetFilledCircle that starts from a tile, with the same offsets and order. Nothing
  /// is read until the sequence is enumerated, and each enumeration rereads tiles2D, so it shows
  /// the grid as it is at that moment.
  /// </summary>
  public static IEnumerable<Tile> FilledCircle(this Island island, Tile center, int radius)
  {
    int centerX = center.x;
    int centerY = center.y;
    List2D<Tile> tiles2D = island.tiles2D;

    centerX &= (~1); // center is only on even tiles

    int radius2 = radius * radius;

    for (int y = -radius; y <= radius; ++y) {
      for (int x = -radius; x <= radius; ++x) {
        int nx = centerX + x * 2,
        ny = centerY + y;
        if (x * x + y * y <= radius2 && ny >= 0 && ny < tiles2D.Height) {
          if (nx >= 0 && nx < tiles2D.Width) {
            var t = tiles2D [nx, ny];
            if (t != null)
              yield return t;
          }

          if (nx + 1 >= 0 && nx + 1 < tiles2D.Width) {
            var t = tiles2D [nx + 1, ny];
            if (t != null)
              yield return t;
          }
        }
      }
    }
  }

  /// <remarks>
  /// Result
  /// <code>
  ///  XXXXX
  /// XXOXXX
  ///  XXXXX
  /// </code>
  /// </remarks>
  public static void GetCircle(this Island island, ICollection<Tile> result, int centerX, int centerY, int radius)
  {
    // radius 0 yields nothing here, whereas GetFilledCircle still returns the center pair.
    if (radius == 0)
      return;

    var resultCount = result as List<Tile>;
    if (resultCount != null)
      resultCount.Reserve (radius * 12);

    centerX &= (~1); // center is only on even tiles

    // -----
    int x = radius;
    int y = 0;

    int radiusError = 0;

    // The four axis points are added first because the loop below only plots points after y has
    // been incremented, so always with y ≥ 1.
    AddUniqueIfWithin (island, result, centerX - radius * 2, centerY); // left center
    AddUniqueIfWithin (island, result, centerX - radius * 2 + 1, centerY); // left center
    AddUniqueIfWithin (island, result, centerX + radius * 2, centerY); // right center
    AddUniqueIfWithin (island, result, centerX + radius * 2 + 1, centerY); // right center
    AddUniqueIfWithin (island, result, centerX, centerY - radius); // top center
    AddUniqueIfWithin (island, result, centerX + 1, centerY - radius); // top center
    AddUniqueIfWithin (island, result, centerX, centerY + radius); // bottom center
    AddUniqueIfWithin (island, result, centerX + 1, centerY + radius); // bottom center
    // -----

    while (x > y) {
      // Both x and y move one step; if the error then goes negative, x is restored and the error
      // is credited with x. For radius 3, the first pass gives x=2, y=1 and error -1, so x returns
      // to 3 with error 1 and plots (3,1) and (1,3). The second pass gives x=2, y=2 and error 1,
      // plotting (2,2), and then x > y fails.
      radiusError -= (--x) - (++y);
      if (radiusError < 0)
        radiusError += x++;

      // Each (x, y) is mirrored into eight octants, each as a column pair. Where x equals y the
      // mirrors coincide, and AddUniqueIfWithin drops those repeats and any off-grid points.
      AddUniqueIfWithin (island, result, centerX - x * 2, centerY - y);
      AddUniqueIfWithin (island, result, centerX - x * 2 + 1, centerY - y);
      AddUniqueIfWithin (island, result, centerX - y * 2, centerY - x);
      AddUniqueIfWithin (island, result, centerX - y * 2 + 1, centerY - x);
      AddUniqueIfWithin (island, result, centerX + y * 2, centerY - x);
      AddUniqueIfWithin (island, result, centerX + y * 2 + 1, centerY - x);
      AddUniqueIfWithin (island, result, centerX + x * 2, centerY - y);
      AddUniqueIfWithin (island, result, centerX + x * 2 + 1, centerY - y);

      AddUniqueIfWithin (island, result, centerX - x * 2, centerY + y);
      AddUniqueIfWithin (island, result, centerX - x * 2 + 1, centerY + y);
      AddUniqueIfWithin (island, result, centerX - y * 2, centerY + x);
      AddUniqueIfWithin (island, result, centerX - y * 2 + 1, centerY + x);
      AddUniqueIfWithin (island, result, centerX + y * 2, centerY + x);
      AddUniqueIfWithin (island, result, centerX + y * 2 + 1, centerY + x);
      AddUniqueIfWithin (island, result, centerX + x * 2, centerY + y);
      AddUniqueIfWithin (island, result, centerX + x * 2 + 1, centerY + y);
    }
  }

  /// <remarks>
  /// Result
  /// <code>
  ///  XXXXX
  /// XXOXXX
  ///  XXXXX
  /// </code>
  /// </remarks>
  public static void GetDonut(this Island island, ICollection<Tile> result, int centerX, int centerY, int minRadius, int maxRadius)
  {
    var tiles = island.tiles2D;
    centerX &= (~1); // center is only on even tiles

    // A ring keeps at least one unit of width: min 2 with max 2 becomes max 3, covering offsets
    // with squared distance from 4 to 9.
    maxRadius = Mathf.Max (minRadius + 1, maxRadius);

    var maxRadiusSqr = maxRadius * maxRadius;
    var minRadiusSqr = minRadius * minRadius;

    var resultCount = result as List<Tile>;
    if (resultCount != null)
      resultCount.Reserve (maxRadiusSqr * 8);

    for (int dy = -maxRadius; dy <= maxRadius; ++dy) {
      for (int dx = -maxRadius; dx <= maxRadius; ++dx) {
        int cx = centerX + dx * 2, cy = centerY + dy;
        int distSqr = dx * dx + dy * dy;
        // Same pair layout and scan as GetFilledCircle plus a lower bound on squared distance;
        // tiles are not deduplicated.
        if (distSqr <= maxRadiusSqr && distSqr >= minRadiusSqr && cy >= 0 && cy < tiles.Height) {
          if (cx >= 0 && cx < tiles.Width) {
            AddIfNotNull (result, tiles [cx, cy]);
          }
          if (cx + 1 >= 0 && cx + 1 < tiles.Width) {
            AddIfNotNull (result, tiles [cx + 1, cy]);
          }
        }
      }
    }
  }

  public static void GetLine(this Island island, ICollection<Tile> result, int x1, int y1, int x2, int y2)
  {
    var tiles = island.tiles2D;

    // Endpoints are clamped onto the grid, and x is rounded down to the even column of its pair (9
    // becomes 8).
    x1 = Mathf.Clamp (x1, 0, tiles.Width - 1) & (~1);
    x2 = Mathf.Clamp (x2, 0, tiles.Width - 1) & (~1);
    y1 = Mathf.Clamp (y1, 0, tiles.Height - 1);
    y2 = Mathf.Clamp (y2, 0, tiles.Height - 1);

    // Bresenham's line algorithm

    int dX = Mathf.Abs (x2 - x1);
    int dY = Mathf.Abs (y2 - y1);

    var resultCount = result as List<Tile>;
    if (resultCount != null)
      resultCount.Reserve (dX + dY);

    // When the vertical span exceeds the horizontal one, the coordinates are swapped so that the
    // loop advances along the longer axis one unit per step. The second swap orders the endpoints
    // so the loop counts upward.
    bool isSteep = dY > dX;
    // Rotated by 90 deg if we're getting too steep
    if (isSteep) {
      MathfExt.Swap (ref x1, ref y1);
      MathfExt.Swap (ref x2, ref y2);
    }
    if (x1 > x2) {
      MathfExt.Swap (ref x1, ref x2);
      MathfExt.Swap (ref y1, ref y2);
    }

    dX = x2 - x1;
    dY = Mathf.Abs (y2 - y1);

    int err = 0, ystep = y1 < y2 ? 1 : -1,
    ytemp = y1;

    // In the shallow case x1 is even, so the first step x1+1 rounds back to x1 and includes the
    // start pair. Stepping single columns visits every pair twice, and AddUniqueIfNotNull drops
    // the second visit. In the steep case the roles are swapped, so tiles are indexed as [y, x]
    // with ytemp tracking the original column.
    for (int x = x1 + 1; x <= x2; ++x) {
      if (isSteep) {
        int y = ytemp & (~1);
        AddUniqueIfNotNull (result, tiles [y, x]);
        AddUniqueIfNotNull (result, tiles [y + 1, x]);
      } else { 
        int tx = x & (~1);
        AddUniqueIfNotNull (result, tiles [tx, ytemp]);
        AddUniqueIfNotNull (result, tiles [tx + 1, ytemp]);
      }

      // err accumulates the minor-axis span each step, and ytemp moves one unit once 2·err reaches
      // dX. For dX=4 and dY=2 the minor coordinate advances on the first and third steps.
      err += dY;
      if (2 * err >= dX) {
        ytemp += ystep;
        err -= dX;
      }
    }
  }

  /// <summary>
  /// Skips null cells without checking for duplicates.
  /// </summary>
  static void AddIfNotNull<T>(ICollection<T> collection, T item)
  {
    if (item != null)
      collection.Add (item);
  }

  /// <summary>
  /// When the collection is a List, Contains makes every add scan it.
  /// </summary>
  static void AddUniqueIfNotNull<T>(ICollection<T> collection, T item)
  {
    if (item != null && !collection.Contains (item))
      collection.Add (item);
  }

  static void AddUniqueIfWithin(Island island, ICollection<Tile> result, int x, int y)
  {
    // Bounds are checked before indexing, so off-grid mirror points from GetCircle are ignored.
    if (island.tiles2D.IsInBounds(x, y)) {
      Tile tile = island.tiles2D [x, y];
      if(tile != null && !result.Contains (tile))
        result.Add (tile);
    }
  }

  /// <summary>
  /// The result depends only on the list size. When the list comes from GetCloseNeighbors, fewer
  /// than three tiles means at least one of the three close positions was off the grid or empty.
  /// </summary>
  public static bool TileIsNeighboringSea(this Island island, Tile tile, List<Tile> neighbors)
  {
    return neighbors.Count < 3;
  }

  public static bool TileIsNeighboringSea(this Island island, Tile tile)
  {
    // Borrows a pooled list, fills it with the close neighbors, and returns it to the pool before
    // the answer is returned.
    var neighbors = ListPool<Tile>.Instance.Borrow();
    island.GetCloseNeighbors (neighbors, tile.x, tile.y);
    var result = island.TileIsNeighboringSea (tile, neighbors);
    ListPool<Tile>.Instance.Release (neighbors);
    return result;
  }

  public static void GetAdjacentOtherTileType(this Island island, ICollection<Tile> result, Tile tile, Tile.Type type1, Tile.Type type2)
  {
    var neighbors = ListPool<Tile>.Instance.Borrow ();
    // Neighbors are read from tile.island two rings deep, which can include tile itself. Tiles of
    // type1 or type2 are dropped and all others are appended to result.
    tile.island.GetNeighbors (neighbors, tile.x, tile.y, 2);
    for (int i = 0; i < neighbors.Count; i++) {
      var t = neighbors [i];
      if (t.type != type1 && t.type != type2) {
        result.Add (t);
      }
    }
    ListPool<Tile>.Instance.Release (neighbors);
  }

  public static void GetCloseAdjacentOtherTileType(this Island island, ICollection<Tile> result, Tile tile, Tile.Type type1, Tile.Type type2)
  {
    var neighbors = ListPool<Tile>.Instance.Borrow ();
    // Same type filter as GetAdjacentOtherTileType, but over at most three close neighbors.
    tile.island.GetCloseNeighbors (neighbors, tile.x, tile.y);
    for (int i = 0; i < neighbors.Count; i++) {
      var t = neighbors [i];
      if (t.type != type1 && t.type != type2) {
        result.Add (t);
      }
    }
    ListPool<Tile>.Instance.Release (neighbors);
  }

  public static void GetFilteredCircleFromDonut(this Island island,
    List<Tile> result,
    out Tile resultCenter,
    Tile centerTile,
    System.Predicate<Tile> filteredTiles,
    int minRadius,
    int maxRadius,
    int resultCircleRadius)
  {
    // Holds the candidate centers for the current round. A failed round ends with this list empty,
    // because the inner loop only stops without a center once every candidate is removed, so the
    // next GetDonut call starts fresh.
    var donutBorderTiles = ListPool<Tile>.Instance.Borrow ();

    // Try to find a spot for circle
    // if failed to do so try again but bigger radiuses
    resultCenter = null;
    // At most five rounds, each moving the ring outward by its width: min 3, max 5 becomes 5..7,
    // 7..9, 9..11 and 11..13. If every round fails, resultCenter stays null.
    for (int shrinkRepetitions = 0; resultCenter == null && shrinkRepetitions < 5; ++shrinkRepetitions) {
      island.GetDonut (donutBorderTiles, centerTile.x, centerTile.y, minRadius, maxRadius);

      // filter out unwanted tiles
      for (int i = 0; i < donutBorderTiles.Count; ++i) {
        // The predicate returns true for unwanted tiles; i steps back after RemoveAt so that the
        // tile shifted into slot i is still tested.
        if (filteredTiles(donutBorderTiles[i])) {
          donutBorderTiles.RemoveAt (i);
          i--;
        }
      }

      // Until we find a proper spot for city (we haven't checked all donut tiles
      // or we already found a proper circle) choose one of donut tiles
      // as a circle center
      resultCenter = null;
      while (resultCenter == null && donutBorderTiles.Count > 0) {
        // Choose random donut tile as circle center
        var circleCenterIndex = Random.Range (0, donutBorderTiles.Count);
        // A candidate is accepted only if no tile of its filled circle matches the predicate. A
        // rejected candidate is removed and result is cleared, so an accepted circle is not mixed
        // with rejected ones. Because result is not cleared before the first try, tiles already in
        // it are also checked.
        var currentCenter = donutBorderTiles[circleCenterIndex];

        // Get circle around the donut tile
        island.GetFilledCircle (result, currentCenter.x, currentCenter.y, resultCircleRadius);

        // check if circle is valid
        for (int i = 0; i < result.Count; ++i) {
          var t = result [i];
          if (filteredTiles(t)) {
            currentCenter = null;

            // circleCenterIndex is still valid here because the list has not changed since the
            // index was drawn.
            donutBorderTiles.RemoveAt (circleCenterIndex);
            result.Clear ();
            break;
          }
        }

        resultCenter = currentCenter;
      }

      if (resultCenter == null) {
        // Move the donut outwards by its width and search once more
        var add = maxRadius - minRadius;
        maxRadius += add;
        minRadius += add;
      }
    }

    ListPool<Tile>.Instance.Release (donutBorderTiles);
  }

  /// <remarks>
  /// should only be called once or twice
  /// </remarks>
  public static IEnumerable<Tile> TileInterval(this Island island, Vector2 interval)
  {
    // Intervals are truncated to ints and counts use integer division, so sampling stops before a
    // partial last step: widthCount 100 with interval 30 gives columns 0, 30 and 60. An interval
    // below 1 truncates to 0, and the division then throws.
    var xInterval = (int) interval.x;
    var yInterval = (int) interval.y;
    var xCount = island.widthCount / xInterval;
    var yCount = island.heightCount / yInterval;

    for (int y = 0; y < yCount; ++y) {
      for (int x = 0; x < xCount; ++x) {
        var tile = island.tiles2D [x * xInterval, y * yInterval];
        if (tile != null)
          yield return tile;
      }
    }
  }

  /// <remarks>
  /// should only be called once or twice
  /// </remarks>
  public static void TileInterval(this Island island, Vector2 interval, System.Action<Tile> action)
  {
    // Same sampling as the iterator overload, but it runs eagerly and passes each non-null tile to
    // action.
    var xInterval = (int)interval.x;
    var yInterval = (int)interval.y;
    var xCount = island.widthCount / xInterval;
    var yCount = island.heightCount / yInterval;

    for (int y = 0; y < yCount; ++y) {
      for (int x = 0; x < xCount; ++x) {
        var tile = island.tiles2D[x * xInterval, y * yInterval];
        if (tile != null) {
          action(tile);
        }
      }
    }
  }

  public static IEnumerable<Tile> DottedSquare(this Island island, Tile origin, int size, int interval)
  {
    // The horizontal interval is twice the vertical one, so interval 2 steps every 4 columns and
    // every 2 rows.
    return island.DottedRectangle(origin, size, size, interval*2, interval);
  }

  public static IEnumerable<Tile> DottedRectangle(this Island island, Tile origin, int width, int height, int xInterval, int yInterval)
  {
    var tiles = island.tiles2D;

    // Bounds reach width and height steps from origin on each side: origin (10, 10) with width 1
    // and xInterval 2 gives columns 8 to 12.
    var xMin = origin.x - width * xInterval;
    var xMax = origin.x + width * xInterval;
    var yMin = origin.y - height * yInterval;
    var yMax = origin.y + height * yInterval;


    // The outline runs along row yMin, column xMax, row yMax in reverse and then column xMin in
    // reverse. Two edges reach each corner, so corners are yielded twice, and SafeGet drops
    // off-grid points.
    for (int x = xMin; x <= xMax; x += xInterval) {
      var t = tiles.SafeGet (x, yMin);
      if (t != null)
        yield return t;
    }

    for (int y = yMin; y <= yMax; y += yInterval) {
      var t = tiles.SafeGet (xMax, y);
      if (t != null)
        yield return t;
    }

    for (int x = xMax; x >= xMin; x -= xInterval) {
      var t = tiles.SafeGet (x, yMax);
      if (t != null)
        yield return t;
    }

    for (int y = yMax; y >= yMin; y -= yInterval) {
      var t = tiles.SafeGet (xMin, y);
      if (t != null)
        yield return t;
    }
  } 

  public static IEnumerable<Tile> DottedCircle_(this Island island, Tile origin, int circleRadius, int dotCount)
  {
    // The angle step is rounded to a whole number, so the dots need not close the circle: dotCount
    // 7 gives 51 per step, and the last dot sits at 306. Each point is Vector2.up rotated and
    // scaled by circleRadius, then truncated toward zero, and the horizontal offset is doubled.
    var angleInterval = Mathf.RoundToInt (360f / dotCount);
    for (int n = 0; n < dotCount; ++n) {
      var v = Vector2.up.Rotate (n * angleInterval) * circleRadius;
      var tile = island.tiles2D.SafeGet (origin.x + (int)v.x*2, origin.y + (int)v.y);
      if(tile != null) yield return tile;
    }
  }

  public static IEnumerable<Tile> DottedCircle(this Island island, Tile origin, int circleRadius, int dotCount)
  {
    var angleInterval = Mathf.RoundToInt (360f / dotCount);
    for (int n = 0; n < dotCount; ++n) {
      var v = Vector2.up.Rotate (n * angleInterval) * circleRadius;
      var tile = island.tiles2D.SafeGet (origin.x + (int)v.x*2, origin.y + (int)v.y);
			// Same dots as DottedCircle_, but a tile is yielded only if its isleIndex equals that
			// of origin.
			if (tile != null && origin.isleIndex == tile.isleIndex)
				yield return tile;
    }
  }

  public static Option<Tuple<Tile, IEnumerable<Tile>>> FindCityLocation(this Island island)
  {
    // Rings n = 2 to 10 use radius 9n and 6n dots, so radii 18 to 90 with 12 to 60 dots around the
    // middle tile. SelectMany and FirstOrDefault are lazy, so rings are generated only until the
    // first candidate passes. To pass, a candidate must be a valid location on main land, be
    // farther than tilesBetweenCities from every city center, and have every tile of its
    // cityBoundariesCircle valid.
    var centerIslandTile = island.tiles2D[island.widthCount / 2, island.heightCount / 2];
    // to avoid nested iterators for better readability the code is pretty simple:
    // - iterate over expanding donuts but in a spiral pattern so that we first check tiles closer to center
    // - check if any circle around donuts tiles is valid
    // XXXXX    X  X
    // X   X     XX
    // XXXXX
    var cityCenter = Enumerable.Range (2, 9)
      .SelectMany (n => island.DottedCircle (centerIslandTile, n * 9, n * 6))
      .FirstOrDefault (t => t != null &&
          TileExtensions.IsValidCityLocation(t) &&
          t.OnMainLand &&
          island.cities.All(c => TileHelpers.RealDistance(c.centerTile, t) > Values.map.tilesBetweenCities) &&
          island.FilledCircle (t, Values.map.cityBoundariesCircle).All (TileExtensions.IsValidCityLocation));
    // The returned circle is the lazy FilledCircle sequence, so each enumeration rereads the grid.
    if (cityCenter != null)
      return Option.Some(Tuple.Create(cityCenter, island.FilledCircle (cityCenter, Values.map.cityBoundariesCircle)));
    return Option<Tuple<Tile, IEnumerable<Tile>>>.None;
  }

  public static Maybe<Tuple<Tile, IEnumerable<Tile>>> FindAnyCityLocation(this Island island)
  {
    var centerIslandTile = island.tiles2D[island.widthCount / 2, island.heightCount / 2];
    // Rings n = 0 to 19 use radius 10n and 4n dots; n = 0 contributes nothing because it has no
    // dots. A candidate only needs every tile of its boundary circle to be valid, with no
    // main-land or city-spacing test.
    var cityCenter = Enumerable.Range(0, 20)
      .SelectMany(n => island.DottedCircle(centerIslandTile, n * 10, n * 4))
      .FirstOrDefault(t => island.FilledCircle(t, Values.map.cityBoundariesCircle).All(TileExtensions.IsValidCityLocation));
    if (cityCenter != null)
      return Maybe.Just(Tuple.Create(cityCenter, island.FilledCircle(cityCenter, Values.map.cityBoundariesCircle)));
    return Maybe.Nothing;
  }

	public static Maybe<Tuple<Tile, IEnumerable<Tile>>> FindCityLocation(this Island island, Tile start, Word target, IEnumerable<Word> restrictions)
	{
		// Same rings and checks as the parameterless search, centered on start. Each candidate
		// reached is marked with a black debug ray lasting 200 seconds, and only the rings
		// actually searched are drawn.
		var cityCenter = Enumerable.Range (2, 9)
			.SelectMany (n => island.DottedCircle (start, n * 9, n * 6))
			.Do(t => Debug.DrawRay(t.point, Vector3.up * 4, Color.black, 200))
			.FirstOrDefault (t =>
				t != null &&
				TileExtensions.IsValidCityLocation(t) &&
				t.OnMainLand &&
				island.cities.All(c => TileHelpers.RealDistance(c.centerTile, t) > Values.map.tilesBetweenCities) &&
				island.FilledCircle (t, Values.map.cityBoundariesCircle).All (TileExtensions.IsValidCityLocation));
		if (cityCenter != null)
			return Maybe.Just(Tuple.Create(cityCenter, island.FilledCircle (cityCenter, Values.map.cityBoundariesCircle)));
		return Maybe.Nothing;
	}

  /// <summary>
  /// Returns default(T), null for tiles, outside the grid. Inside it, the row-major index y·Width+x
  /// is read, so (3, 2) on width 100 reads 203.
  /// </summary>
  static T SafeGet<T>(this List2D<T> source, int x, int y)
  {
    return x < 0 || x >= source.Width || y < 0 || y >= source.Height ? default(T) : source[y * source.Width + x];
  }
}
