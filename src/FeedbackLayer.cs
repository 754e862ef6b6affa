/*
 * A visibility rule for feedback that shows a target only within maxDistance of the camera and not
 * behind it.
 */
using UnityEngine;

public class FeedbackLayer : ScriptableObject {
    public float maxDistance;

    public bool IsVisible(Camera camera, Transform target) {
        var camPos = camera.transform.position;
        var targetPos = target.position;
        var diff = camPos - targetPos;

        // Comparing squared lengths avoids a square root: with maxDistance 100, anything farther
        // than 10000 squared units is hidden. A positive dot product means the target lies behind
        // the camera, while a target on the camera plane counts as visible.
        if (diff.sqrMagnitude > maxDistance * maxDistance ||
           Vector3.Dot(camera.transform.TransformDirection(Vector3.forward), diff) > 0) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the same test to a world position instead of a transform.
    /// </summary>
    public bool IsVisible(Camera camera, Vector3 target) {
        var camPos = camera.transform.position;
        var targetPos = target;
        var diff = camPos - targetPos;

        if (diff.sqrMagnitude > maxDistance * maxDistance ||
           Vector3.Dot(camera.transform.TransformDirection(Vector3.forward), diff) > 0) {
            return false;
        }
        return true;
    }
}
