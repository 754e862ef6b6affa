/*
 * Reads edge cells of a List2D grid into a list the caller supplies, and adds whole-grid iteration
 * and center lookup. Cells are indexed grid[x, y], with x = 0 on the left, x = Width - 1 on the
 * right, y = 0 on top and y = Height - 1 on the bottom. Each border getter reserves capacity and
 * appends without clearing, so earlier contents of result stay in front.
 */
using System.Collections.Generic;

public static class List2DExtension {
    /// <summary>
    /// start and count select a run of rows in column 0. For example, start 2 and count 3 append
    /// grid[0,2], grid[0,3] and grid[0,4].
    /// </summary>
    public static void GetLeftBorder<T>(this List2D<T> grid, List<T> result, int start, int count) {
        result.Reserve(count);
        var max = start + count;
        for (int i = start; i < max; ++i) {
            result.Add(grid[0, i]);
        }
    }

    public static void GetLeftBorder<T>(this List2D<T> grid, List<T> result) {
        grid.GetLeftBorder(result, 0, grid.Height);
    }

    public static void GetRightBorder<T>(this List2D<T> grid, List<T> result, int start, int count) {
        result.Reserve(count);
        // The right border is the last column.
        var x   = grid.Width - 1;
        var max = start + count;
        for (int i = start; i < max; ++i) {
            result.Add(grid[x, i]);
        }
    }

    public static void GetRightBorder<T>(this List2D<T> grid, List<T> result) {
        grid.GetRightBorder(result, 0, grid.Height);
    }


    public static void GetTopBorder<T>(this List2D<T> grid, List<T> result, int start, int count) {
        result.Reserve(count);
        var max = start + count;
        for (int i = start; i < max; ++i) {
            result.Add(grid[i, 0]);
        }
    }

    public static void GetTopBorder<T>(this List2D<T> grid, List<T> result) {
        grid.GetTopBorder(result, 0, grid.Width);
    }


    public static void GetBottomBorder<T>(this List2D<T> grid, List<T> result, int start, int count) {
        result.Reserve(count);
        var max = start + count;
        // The bottom border is the last row.
        var y   = grid.Height - 1;
        for (int i = start; i < max; ++i) {
            result.Add(grid[i, y]);
        }
    }

    public static void GetBottomBorder<T>(this List2D<T> grid, List<T> result) {
        grid.GetBottomBorder(result, 0, grid.Width);
    }


    /// <summary>
    /// Visits cells by flat index 0..Count-1 through List2D's single-index indexer.
    /// </summary>
    public static void ForEach<T>(this List2D<T> list, System.Action<T> action) {
        int c = list.Count;
        for (int i = 0; i < c; ++i) {
            action(list[i]);
        }
    }

    /// <summary>
    /// Integer division picks the middle cell and leans to the higher index for even sizes, so a
    /// 4x5 grid gives [2, 2].
    /// </summary>
    public static T Center<T>(this List2D<T> list) {
        return list[list.Width / 2, list.Height / 2];
    }
}
