/*
 * Each frame, after other updates have run, pins its object to a fixed height and a fixed world
 * rotation, while keeping the horizontal position set by whatever moved it.
 */
using UnityEngine;

public class MiniMapMarker : MonoBehaviour 
{
    [SerializeField] private float height;
    [SerializeField] private Vector3 rotation;

    private void LateUpdate()
    {
        transform.position = new Vector3(transform.position.x, height, transform.position.z);
        transform.rotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
    }
}
