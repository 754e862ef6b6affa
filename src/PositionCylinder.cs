using UnityEngine;

/// <summary>
/// Keeps this transform inside a vertical cylinder around center: the horizontal distance is capped
/// at radius and y is kept within center.y plus or minus height.
/// </summary>
public class PositionCylinder : MonoBehaviour
{
    [SerializeField]
    private bool rayForY;

    /// <summary>
    /// The radius in which to constrain the following towards.
    /// </summary>
    [SerializeField]
    private float radius;
    /// <summary>
    /// The height to contrain the y location to.
    /// </summary>
    public float height;
    /// <summary>
    /// Center of the cylinder to constrain the following towards.
    /// The y location of this is the actual material height of the cylinder.
    /// Aka, the material will be centered here respective to height.
    /// </summary>
    public Vector3 center;

    private Plane floor;

    private Plane roof;

    private Vector3 lastPosition;

    /// <summary>
    /// Whether or not to constrain the object's position.
    /// </summary>
    [System.NonSerialized]
    public bool isOn = true;
    
    void Start()
    {
        lastPosition = transform.position;
        UpdatePlanes();
    }

    private void UpdatePlanes()
    {
        // Plane distances are signed: the floor is y = center.y - height, and the roof is y =
        // center.y + height.
        floor = new Plane(Vector3.up, -center.y + height);
        roof = new Plane(Vector3.down, center.y + height);
    }

    private void ClampPosition(ref Vector3 position)
    {
        // The center is lifted to the object's own y, so distance measures only horizontal offset
        // and the radius check ignores height.
        Vector3 centerConstant = new Vector3(center.x, position.y, center.z);
        
        Vector3 distance = position - centerConstant;

        float mag = distance.magnitude;
        // At exactly the center, mag is 0 and the division gives NaN, but the value is only used
        // when mag > radius.
        distance /= mag;

        if(mag > radius)
        {
            // Example: with center at the origin, radius 5 and position (6, 2, 8), mag is 10 and
            // the result is (3, 2, 4).
            position = centerConstant + distance * radius;
        }

        position.y = Mathf.Clamp(position.y, center.y - height, center.y + height);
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

        // Same ray step as in PositionBounds: a point outside the floor or roof plane is moved
        // back toward the previous frame's position.
        if(!floor.GetSide(position))
        {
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
        lastPosition = position;
    }

    void LateUpdate()
    {
        // When turned off, both the ray step and the clamp are skipped, and lastPosition is not
        // updated.
        if(!isOn)
        {
            return;
        }

        if(rayForY)
        {
            UpdateRay();
        }
        UpdateClamp();
    }
}
