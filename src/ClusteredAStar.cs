using System.Collections.Generic;

using Priority_Queue;

using UnityEngine;

/// <summary>
/// A* over an island's cost grid for the paths the straight SimplePath cannot find. Tiles are
/// clustered in column pairs (the two triangles of a grid cell): a tile's neighbours are its own
/// pair and the pairs on each side, one row up and down, as in AStar, and the costs, step weights
/// and heuristic are AStar's too. Unlike AStar it keeps no neighbour table and makes a node only
/// for the cells a search reaches, so it suits grids as large as an island's.
/// </summary>
public class ClusteredAStar
{
    const float HeuristicScale = 1.05f;

    class Node : FastPriorityQueueNode
    {
        public int index;
        public int parent;
        public float gCost;
    }

    readonly List2D<int> costs;
    readonly Node[] nodes;
    // A cell belongs to the current search when its stamp equals searchStamp, which saves clearing
    // the arrays before every search.
    readonly int[] openStamp;
    readonly int[] closedStamp;
    int searchStamp;
    readonly FastPriorityQueue<Node> openList;

    public ClusteredAStar(List2D<int> costs)
    {
        this.costs = costs;
        nodes = new Node[costs.Count];
        openStamp = new int[costs.Count];
        closedStamp = new int[costs.Count];
        openList = new FastPriorityQueue<Node>(costs.Count);
    }

    /// <summary>
    /// Appends the path from start to goal, both included, to result; appends nothing when there
    /// is none. Costs are read at search time, so changed tile costs are taken into account.
    /// </summary>
    public void FindPath(Point start, Point goal, List<Point> result)
    {
        if (!costs.IsInBounds(start.x, start.y) || !costs.IsInBounds(goal.x, goal.y))
            return;
        if (costs[start.x, start.y] < 0 || costs[goal.x, goal.y] < 0)
            return;

        searchStamp++;
        openList.Clear();

        int width = costs.Width;
        int height = costs.Height;
        int startIndex = start.y * width + start.x;
        int goalIndex = goal.y * width + goal.x;

        var startNode = GetNode(startIndex);
        startNode.parent = -1;
        startNode.gCost = 0f;
        openStamp[startIndex] = searchStamp;
        openList.Enqueue(startNode, 0f);

        while (openList.Count > 0)
        {
            var node = openList.Dequeue();
            if (node.index == goalIndex)
            {
                BuildPath(node, width, result);
                return;
            }
            closedStamp[node.index] = searchStamp;

            int px = node.index % width;
            int py = node.index / width;
            int minX = Mathf.Max(0, (px & ~1) - 2);
            int maxX = Mathf.Min((px & ~1) + 4, width);
            int minY = Mathf.Max(0, py - 1);
            int maxY = Mathf.Min(py + 2, height);

            for (int y = minY; y < maxY; y++)
            {
                for (int x = minX; x < maxX; x++)
                {
                    int index = y * width + x;
                    if (index == node.index || closedStamp[index] == searchStamp)
                        continue;
                    int cost = costs[index];
                    if (cost < 0)
                        continue;

                    // A step to the other triangle of the same cell costs 1.5, any other step 1.
                    float gCost = node.gCost + cost + (y == py && (x & ~1) == (px & ~1) ? 1.5f : 1f);
                    int hx = goal.x - x;
                    int hy = goal.y - y;
                    float weight = (gCost + hx * hx + hy * hy) * HeuristicScale;

                    var child = GetNode(index);
                    if (openStamp[index] == searchStamp && openList.Contains(child))
                    {
                        if (gCost < child.gCost)
                        {
                            child.parent = node.index;
                            child.gCost = gCost;
                            openList.UpdatePriority(child, weight);
                        }
                    }
                    else if (openStamp[index] != searchStamp)
                    {
                        openStamp[index] = searchStamp;
                        child.parent = node.index;
                        child.gCost = gCost;
                        openList.Enqueue(child, weight);
                    }
                }
            }
        }
    }

    Node GetNode(int index)
    {
        var node = nodes[index];
        if (node == null)
        {
            node = new Node { index = index };
            nodes[index] = node;
        }
        return node;
    }

    void BuildPath(Node goal, int width, List<Point> result)
    {
        int first = result.Count;
        for (int index = goal.index; index >= 0; index = nodes[index].parent)
        {
            result.Add(new Point(index % width, index / width));
        }
        result.Reverse(first, result.Count - first);
    }
}
