/*
 * Finds a path on a grid of integer step costs, where a negative cost marks a cell as impassable.
 * The constructor builds one node per cell and each node's neighbor list once. Every search reuses
 * those nodes, the open queue and the closed set, and writes parent, gCost and fCost directly onto
 * the nodes, so searches must not overlap. FindPath runs FindGoal and, if the goal is reached,
 * BuildPath follows parent links from the goal back to the start to fill the caller's list.
 * FindPathDebug reads the open and closed sets that the last search left behind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Priority_Queue;

using UnityEngine;
using Smooth.Pools;


// This avoids allocating memory for every node each call to FindPath by reusing a precomputed node grid.
//
// Also, this uses a faster priority queue which avoids bubbling down the entire tree each pop operations.
public class AStar {
	List2D<AStar.Node> nodes;
	// Dictionary of precomputed neighbors for node lookups.
	Dictionary<AStar.Node, List<AStar.Node>> neighborMap;
	// Shared data structures for use in FindPath.
	List2D<int> costs;
	FastPriorityQueue<Node> openList;
	HashSet<Node> closeList;

	const int ExpectedMaxPathLength = 20;
	const float HeuristicScale = 1.05f;

	public AStar(List2D<int> costs) {
		this.costs = costs;
		this.nodes = GenerateNodeGrid(costs.Width, costs.Height);
		this.neighborMap = GenerateNeighborMap(nodes);
		// The queue is sized to the number of cells. A node is only enqueued when it is neither
		// open nor closed, so each node sits in the queue at most once and the queue never runs
		// past its capacity.
		this.openList = new FastPriorityQueue<AStar.Node>(nodes.Count);
		this.closeList = Memory.New<HashSet<Node>>();
	}

	static int GetCost(List2D<int> costs, AStar.Node node) {
		Point p = node.point;
		return costs[p.x, p.y];
	}
	/// <summary>
	/// Returns 0 both when no path exists, leaving the result unchanged, and when start equals
	/// goal, where the result gains the single start point; callers tell these apart by the list.
	/// Path points are appended after any existing entries rather than replacing them.
	/// </summary>
	public float FindPath(Point start, Point goal, List<Point> result) {
		AStar.Node startNode = nodes[start.x, start.y];
		AStar.Node goalNode = nodes[goal.x, goal.y];
		float goalCost = 0.0f;
		if(FindGoal(startNode, goalNode, neighborMap)) {
			goalCost = BuildPath(goalNode, result);
		}
		return goalCost;
	}
	public void FindPathDebug(Point start, Point goal, List<Point> result, out List<Point> visited, out List<Point> considered) {
		// The search has to run first, because only the search fills the closed and open sets, and
		// they keep that state until the next search clears them.
		FindPath(start, goal, result);
		visited = Memory.New<List<Point>>();
		foreach(AStar.Node node in closeList) {
			visited.Add(node.point);
		}
		considered = Memory.New<List<Point>>();
		foreach(AStar.Node node in openList) {
			considered.Add(node.point);
		}
	}
	bool FindGoal(AStar.Node startNode, AStar.Node goalNode, Dictionary<AStar.Node, List<AStar.Node>> neighborMap) {
		openList.Clear();
		closeList.Clear();
		if(GetCost(costs, startNode) < 0 || GetCost(costs, goalNode) < 0) {
			return false;
		}

		// Clearing the start's parent ends the chain that BuildPath walks. Every other node
		// reached in this search gets its parent set when it is queued, so stale links from
		// earlier searches are never followed.
		startNode.parent = null;
		startNode.gCost = startNode.fCost = 0;
		openList.Enqueue(startNode, startNode.fCost);
		Point goalPoint = goalNode.point;
		while(openList.Count > 0) {
			AStar.Node node = openList.Dequeue();
			Point nodePoint = node.point;
			// Check for goal state here are opposed to after Neighbors lookup since goal shouldn't be impassible.
			if(nodePoint.x == goalPoint.x && nodePoint.y == goalPoint.y) {
				return true;
			}
			closeList.Add(node);
			List<AStar.Node> neighbors = neighborMap[node];
			int neighborsCount = neighbors.Count;
			for(int i = 0; i < neighborsCount; i++) {
				AStar.Node childNode = neighbors[i];
				Point childPoint = childNode.point;
				int childCost = GetCost(costs, childNode);
				// Closed nodes are never reopened, even if a cheaper route to them turns up later.
				if(childCost < 0 || closeList.Contains(childNode)) {
					continue;
				}
				// Compute gCost and heuristic weight
				float gCost = node.gCost + childCost;
				// Steps within the same row and column pair cost 1.5, all others cost 1.
				if(childPoint.y == nodePoint.y && ((childPoint.x & ~1) == (nodePoint.x & ~1))) {
					// Example: a step from x=4 to x=5 on the same row masks both to 4, so it adds
					// 1.5. A step from x=5 to x=6 masks them to 4 and 6, so it adds 1.0, as does
					// any step that changes row.
					gCost += 1.5f;
				} else {
					gCost += 1.0f;
				}
				int x = (goalPoint.x - childPoint.x);
				int y = (goalPoint.y - childPoint.y);
				// The heuristic is the squared distance to the goal, and the scale then multiplies
				// gCost as well. For example, gCost 3 with the goal 2 columns and 1 row away gives
				// (3 + 4 + 1) * 1.05 = 8.4. Squared distance grows faster than step costs, so the
				// search favors nearing the goal and the path found is not guaranteed to be the
				// cheapest.
				float weight = gCost + x * x + y * y;
				weight *= HeuristicScale;
				// Compute search bookkeeping...
				if(openList.Contains(childNode)) {
					// An already open node only takes the new parent when the route through the
					// current node is cheaper.
					if(gCost < childNode.gCost) {
						childNode.parent = node;
						childNode.gCost = gCost;
						childNode.fCost = weight;
						openList.UpdatePriority(childNode, childNode.fCost);
					}
				} else {
					childNode.parent = node;
					childNode.gCost = gCost;
					childNode.fCost = weight;
					openList.Enqueue(childNode, childNode.fCost);
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Counts the chain first, appends that many placeholder points, then writes from the back, so
	/// the start lands first and the goal last among the new entries. Each step adds at least 1 to
	/// gCost, so the maximum taken is the goal's gCost.
	/// </summary>
	static float BuildPath(AStar.Node goal, List<Point> result) {
		int capacity = 0;
		for(AStar.Node n = goal; n != null; n = n.parent) {
			capacity++;
		}

		result.Reserve(capacity);
		for(int i = 0; i < capacity; i++) {
			result.Add(default(Point));
		}

		float cost = 0.0f;
		int last = result.Count;
		int index = 0;
		for(AStar.Node n = goal; n != null; n = n.parent) {
			cost = Mathf.Max(cost, n.gCost);
			result[last - ++index] = n.point;
		}
		return cost;
	}
	static List2D<AStar.Node> GenerateNodeGrid(int width, int height) {
		List2D<AStar.Node> nodes = new List2D<AStar.Node>(width, height);
		for(int y = 0; y < height; y++) {
			for(int x = 0; x < width; x++) {
				AStar.Node node = new AStar.Node() {
					point = new Point() {
						x = x,
						y = y
					}
				};
				nodes[x, y] = node;
			}
		}
		return nodes;
	}
	static Dictionary<AStar.Node, List<AStar.Node>> GenerateNeighborMap(List2D<AStar.Node> nodes) {
		int width = nodes.Width;
		int height = nodes.Height;
		int count = nodes.Count;
		Dictionary<AStar.Node, List<AStar.Node>> neighborMap = new Dictionary<AStar.Node, List<AStar.Node>>(count);
		for(int y = 0; y < height; y++) {
			for(int x = 0; x < width; x++) {
				// Three rows by six columns is the largest neighbor window, so the list never
				// needs to grow.
				List<AStar.Node> neighbors = Memory.NewList<AStar.Node>(3 * 6);
				GetNeighbors(neighbors, nodes, x, y);
				neighborMap.Add(nodes[x, y], neighbors);
			}
		}
		return neighborMap;
	}
	// Hard-coded neighbors: the column pair and one pair on each side, one row above and below.
	static void GetNeighbors(List<Node> list, List2D<Node> nodes, int pointX, int pointY) {
		// The window spans the node's even-aligned column pair plus one pair on each side (six
		// columns) and the rows above and below. maxX is computed before minX is clamped, so a
		// window at the left edge only loses columns: pointX=1 gives minX=-2 and maxX=4, which
		// becomes columns 0 to 3. On a wide grid, pointX=5 and pointY=0 give columns 2 to 7 and
		// rows 0 to 1, or 11 neighbors once the node itself is skipped.
		int minX = (pointX & ~1) - 2;
		int minY = pointY - 1;
		int maxX = Mathf.Min(minX + 6, nodes.Width);
		int maxY = Mathf.Min(minY + 3, nodes.Height);
		minX = Mathf.Max(0, minX);
		minY = Mathf.Max(0, minY);
		for(int y = minY; y < maxY; y++) {
			for(int x = minX; x < maxX; x++) {
				if(x == pointX && y == pointY) {
					continue;
				}
				list.Add(nodes[x, y]);
			}
		}
	}
	/// <summary>
	/// Node derives from FastPriorityQueueNode so that FastPriorityQueue can hold it and update its
	/// priority in place.
	/// </summary>
	[DebuggerDisplay("Node ({point.x},{point.y})")]
	class Node : FastPriorityQueueNode {
		public Point point;
		public Node parent;
		public float gCost;
		public float fCost;
	}
}
