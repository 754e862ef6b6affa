/*
 * Each LateUpdate copies the camera's forward vector, so the object faces the same way as the
 * camera.
 */
using UnityEngine;

public class Billboarder : MonoBehaviour
{
    private UnityEngine.Camera _camera;

    void Start()
        => _camera = CameraController.instance.Camera;

    void LateUpdate()
        => transform.forward = _camera.transform.forward;
}
