/*
 * Moves and turns the object from the camera key bindings, using unscaled time. Opposite keys
 * cancel each other out.
 */
using UnityEngine;

[AddComponentMenu("Camera/WASD")]
public class WASDCamera : MonoBehaviour
{
    public float speed = 10;
    public float turnSpeed = 20;

    [System.NonSerialized]
    public bool isOn = true;

    void Update()
    {
        if (!isOn)
        {
            return;
        }

        var translation = Vector3.zero;
        float rotation = 0;

        if (cInput.GetKey("CameraRight"))
        {
            translation.x++;
        }
        if (cInput.GetKey("CameraLeft"))
        {
            translation.x--;
        }
        if (cInput.GetKey("CameraForward"))
        {
            translation.z++;
        }
        if (cInput.GetKey("CameraBackward"))
        {
            translation.z--;
        }
        if (cInput.GetKey("CameraUp"))
        {
            translation.y++;
        }
        if (cInput.GetKey("CameraDown"))
        {
            translation.y--;
        }

        if (cInput.GetKey("CameraRotateRight"))
        {
            rotation++;
        }
        if (cInput.GetKey("CameraRotateLeft"))
        {
            rotation--;
        }

        // Yaw is applied around world up and multiplied on the left, so it turns the object
        // without changing its tilt.
        transform.rotation = Quaternion.AngleAxis(rotation * turnSpeed * Time.unscaledDeltaTime, Vector3.up) * transform.rotation;
        // Movement is expressed in the newly rotated frame, so forward and up follow the object's
        // current tilt. Normalizing keeps diagonal movement at the base speed.
        transform.position += transform.rotation * translation.normalized * speed * Time.unscaledDeltaTime;
    }
}
