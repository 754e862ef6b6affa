/*
 * Vector3 helpers for flattening onto the XZ plane, stepping toward a target, clamping length or
 * height, and negating components. Vector3 is a struct, so each method works on a copy and leaves
 * the caller's vector unchanged.
 */
using UnityEngine;

public static class Vector3Extensions
{
    public static Vector3 ToFlat(this Vector3 vec, float y = 0f)
    {
        return new Vector3(vec.x, y, vec.z);
    }

	public static Vector2 ToFlatV2(this Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}

    // Implement our own MoveTowards function so that it can
    // let us know when we are there
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta, out bool areWeThereYet, out float overflow)
    {
        // overflow is the unused part of the step. A target 3 units away with a step of 5 is
        // reached with overflow 2.
        Vector3 a = target - current;
        float magnitude = a.magnitude;
        if (magnitude <= maxDistanceDelta)
        {
            areWeThereYet = true;
            overflow = maxDistanceDelta - magnitude;
            return target;
        }
        else
        {
            areWeThereYet = false;
            overflow = 0f;
            a.Normalize();
            return current + a * maxDistanceDelta;
        }
    }

	public static Vector3 MoveTowards(this Vector3 source, Vector3 target, float maxDistanceDelta)
	{
		// Forwards to Unity's Vector3.MoveTowards, which reports no arrival flag or overflow.
		return Vector3.MoveTowards (source, target, maxDistanceDelta);
	}

	public static Vector3 ClampMagnitude(this Vector3 source, MinMaxFloat range)
	{
		return source.ClampMagnitude (range.min, range.max);
	}

	public static Vector3 ClampMagnitude(this Vector3 source, float min, float max)
	{
		// A vector shorter than min is stretched, so length 0.5 with min 1 becomes length 1. A
		// zero vector stays zero, since its normalized form is zero.
		float magnitude = source.magnitude;

		if (magnitude < min)
			return source.normalized * min;
		else if (magnitude > max)
			return source.normalized * max;
		else
			return source;
	}

	public static Vector3 ClampY(this Vector3 source, float min, float max)
	{
		return new Vector3(source.x, source.y.Clamp(min, max), source.z);
	}

	public static Vector3 Flip(this Vector3 source)
	{
		return -source;
	}

	public static Vector3 FlipX(this Vector3 source)
	{
		source.x = -source.x;
		return source;
	}

	public static Vector3 FlipY(this Vector3 source)
	{
		source.y = -source.y;
		return source;
	}

	public static Vector3 FlipZ(this Vector3 source)
	{
		source.z = -source.z;
		return source;
	}
}
