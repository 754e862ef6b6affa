using System;
using System.Collections.Generic;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;
using Random = UnityEngine.Random;

public static class SeaPaths
{
	public static void GeneratePath(IEnumerable<Island> islands, Island islandA, Vector2 pointA, Island islandB, Vector2 pointB, IList<Vector2> path, float moveMultiplier, int iterations)
	{
		path.Add(pointA);
		path.Add(pointB);

		var intersections = ListPool<Vector2>.Instance.Borrow();
		for (var k = 0; k < iterations; k++)
		{
			foreach (var island in islands)
			{
				if (island == islandA || island == islandB)
					continue;
				var pos = island.transform.localPosition.ToFlatV2();
				var size = island.size;

				var j = 0;
				for (var i = 1; i < path.Count; i++)
				{
					if (path.Count > 10000)
					{
						#if DEBUG
						Debug.Log("Too long path");
						#endif
						break;
					}

					var a = path[j];
					var b = path[i];

					intersections.Clear();
					if (Collision.CircleLine(a, b, pos, size * moveMultiplier, intersections))
					{
						var avg = Vector2.zero;
						var count = 0;
						foreach (var point in intersections)
						{
							avg += point;
							count++;
						}
						avg /= count;

						var v = (avg - pos).normalized * size * moveMultiplier;
						path.Insert(i, pos + v);
						break;
					}

					j++;
				}
			}

			
		}
		ListPool<Vector2>.Instance.Release(intersections);
	}
}
