using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Intersection tests of plain 2D shapes.
/// </summary>
public static class Collision
{
	/// <summary>
	/// Adds the points where the segment from a to b crosses the circle, and tells whether there
	/// are any.
	/// </summary>
	public static bool CircleLine(Vector2 a, Vector2 b, Vector2 center, float radius, List<Vector2> intersections)
	{
		Vector2 d = b - a;
		Vector2 f = a - center;
		float qa = Vector2.Dot(d, d);
		float qb = 2f * Vector2.Dot(f, d);
		float qc = Vector2.Dot(f, f) - radius * radius;
		float discriminant = qb * qb - 4f * qa * qc;
		if (qa == 0f || discriminant < 0f)
		{
			return false;
		}
		float root = Mathf.Sqrt(discriminant);
		int before = intersections.Count;
		foreach (float t in new[] { (-qb - root) / (2f * qa), (-qb + root) / (2f * qa) })
		{
			if (t >= 0f && t <= 1f)
			{
				intersections.Add(a + d * t);
			}
		}
		return intersections.Count > before;
	}
}
