/*
 * Pitches a camera about its local X axis by a delta, clamped so the final pitch stays inside the
 * given angle limits.
 */
using UnityEngine;

public static class CameraExtensions
{
    public static void ModifyPitch(this Camera source,
                                   float pitch,
                                   float minAngle,
                                   float maxAngle)
    {
        var currentPitch = Mathf.DeltaAngle(0f, source.transform.localEulerAngles.x);
        // For example, a local X of 350° reads as -10°; with limits -30 to 30 the delta is clamped
        // to the range -20 to 40.
        var clampedPitch = Mathf.Clamp(pitch,
                                       minAngle - currentPitch,
                                       maxAngle - currentPitch);

        source.transform.Rotate(Vector3.right, clampedPitch, Space.Self);
    }
}
