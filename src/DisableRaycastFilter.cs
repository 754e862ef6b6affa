/*
 * Rejects every raycast location, so UI raycasts never hit this element's graphic.
 */
using UnityEngine;

public class DisableRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return false;
    }
}
