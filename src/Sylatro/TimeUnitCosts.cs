/*
 * Path cost is the number of points in the path, and distance cost is the distance itself, one
 * unit each.
 */
using System.Collections.Generic;

namespace Sylatro
{
    public static class TimeUnitCosts
    {
        private const int PATH_COST_PER_POINT = 1;

        public static int GetCostForPath(ICollection<Point> path)
        {
            return path.Count;
        }

        public static int GetCostForDistance(int distance)
        {
            return distance;
        }
    }
}
