/*
 * Plane helpers: a raycast that yields the hit point as Maybe, and the plane's point closest to
 * the world origin.
 */
using Smooth.Algebraics;
using UnityEngine;

public static class PlaneExtensions {
    public static Maybe<Vector3> Raycast(this Plane plane, Ray ray) {
        float e;
        if (plane.Raycast(ray, out e)) {
            return Maybe.Just(ray.GetPoint(e));
        }
        return Maybe.Nothing;
    }

    public static Vector3 GetOrigin(this Plane plane) {
        // For a unit normal this point satisfies Unity's plane equation dot(normal, p) + distance
        // = 0.
        return -plane.normal * plane.distance;
    }
}
