/*
 * After other updates each frame, raises the object so it stays at least the set distance above
 * the first surface below it on the given layers.
 */
using UnityEngine;
public class LayerDistance : MonoBehaviour
{
    [SerializeField]
    LayerMask layerMask;
    [SerializeField]
    float distance;

	void LateUpdate ()
    {
        var ray = new Ray(transform.position, -Vector3.up);
        RaycastHit hit;
        if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            if(hit.distance < distance)
            {
                transform.position = hit.point + Vector3.up * distance;
            }
        }
	}
}
