/*
 * Moves the object along the forward direction of a reference transform by the zoom axis each
 * frame. It does nothing while switched off or while the pointer is over an element that blocks
 * zoom.
 */
using UnityEngine;

[AddComponentMenu("Camera/Zoom")]
public class ZoomCamera : MonoBehaviour
{
    [System.NonSerialized]
    public bool isOn = true;

    public float zoomSpeed = 5;

    [SerializeField]
    [Tooltip("Zoom in the direction of this transform")]
    Transform rotationReference;

    void Awake()
    {
        if (!rotationReference)
        {
            // Without a reference, the object zooms along its own forward direction.
            rotationReference = transform;
        }
    }

    void Update()
    {
        MouseFunctionBlocker blocker = PointerChecker.GetComponentFromPointerOver<MouseFunctionBlocker>(true);
        if (!isOn || (blocker != null && blocker.blocksZoom))
        {
            return;
        }

        float amount = cInput.GetAxis("CameraZoom") * Options.ZoomSpeed * Time.fixedDeltaTime;

        // Fixed delta time scales the movement twice; for example, with 0.02 and a zoomSpeed of 5,
        // the lerp factor is 0.1, so the object moves one tenth of the amount.
        var delta = rotationReference.rotation * Vector3.forward * Mathf.Lerp(0, amount, Time.fixedDeltaTime * zoomSpeed);
        transform.position += delta;
    }
}
