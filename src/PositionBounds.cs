/*
 * Keeps this object inside an axis-aligned box each LateUpdate by clamping its position to the
 * bounds. When rayForY is set, a point that has crossed below the floor or above the roof is first
 * moved back to that plane along the line toward its last position. The floor and roof planes are
 * built once in Start from the bounds, so later edits to bounds move the clamp but not the planes.
 */
using UnityEngine;

public class PositionBounds : MonoBehaviour
{
    public bool rayForY;

    /// <summary>
    /// The boundaries the object must stay within.
    /// </summary>
    public Bounds bounds;

    private Plane floor;

    private Plane roof;

    private Vector3 lastPosition;

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(bounds.center, bounds.size);
    }

    void Start()
    {
        lastPosition = transform.position;
        UpdatePlanes();
    }

    private void UpdatePlanes()
    {
        // The floor faces up through bounds.min and the roof faces down through bounds.max, so
        // GetSide is false only for points outside them.
        floor = new Plane(Vector3.up, bounds.min);
        roof = new Plane(Vector3.down, bounds.max);
    }

    private void ClampPosition(ref Vector3 position)
    {
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;

        position.x = Mathf.Clamp(position.x, min.x, max.x);
        position.y = Mathf.Clamp(position.y, min.y, max.y);
        position.z = Mathf.Clamp(position.z, min.z, max.z);
    }

    void UpdateClamp()
    {   
        // Clamping
        Vector3 position = transform.position;

        ClampPosition(ref position);

        transform.position = position;
    }

    void UpdateRay()
    {
        // Raycasting
        Vector3 position = transform.position;

        if(!floor.GetSide(position))
        {
            // Casting from the outside point toward the previous position hits the crossed plane,
            // so the object stops where its path crossed that plane.
            Vector3 direction = (lastPosition - position).normalized;
            var ray = new Ray(position, direction);
            floor.Raycast(ray, out float enter);

            position = ray.GetPoint(enter);
        }
        else if(!roof.GetSide(position))
        {
            Vector3 direction = (lastPosition - position).normalized;
            var ray = new Ray(position, direction);
            roof.Raycast(ray, out float enter);

            position = ray.GetPoint(enter);
        }

        transform.position = position;
        // lastPosition is only updated here, so it stays at its Start value while rayForY is off.
        lastPosition = transform.position;
    }

    void LateUpdate()
    {
        if(rayForY)
        {
            UpdateRay();
        }
        // Clamping always follows the ray step and also bounds x and z.
        UpdateClamp();
    }
}
