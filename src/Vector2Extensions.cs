/*
 * Vector2 helpers for lifting a vector onto the XZ plane, stepping toward a target with an arrival
 * flag, and rotating.
 */
using UnityEngine;

public static class Vector2Extensions
{
	public static Vector3 ToFlatV3(this Vector2 v, float y = 0f)
	{
		return new Vector3(v.x, y, v.y);
	}

	/// <summary>
	/// This is a static method, not an extension. A step that reaches the target, or would pass it,
	/// returns target exactly.
	/// </summary>
	public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta, out bool areWeThereYet)
	{
		Vector2 a = target - current;
		float magnitude = a.magnitude;
		if (magnitude <= maxDistanceDelta )
		{
			areWeThereYet = true;
			return target;
		}
		else
		{
			areWeThereYet = false;
			return current + a / magnitude * maxDistanceDelta;
		}
	}

	/// <summary>
	/// Rotates counterclockwise for positive degrees, so (1, 0) rotated by 90 gives about (0, 1).
	/// </summary>
	public static Vector2 Rotate(this Vector2 v, float degrees)
	{
		float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
		float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

		float tx = v.x;
		float ty = v.y;

		v.x = (cos * tx) - (sin * ty);
		v.y = (sin * tx) + (cos * ty);
		return v;
	}
}
