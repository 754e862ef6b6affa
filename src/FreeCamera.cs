/*
 * Free-fly camera: right mouse drag turns it, and W, A, S, D, Q and E move it in its own local
 * frame. Yaw and pitch are kept in a separate vector rather than read back from the transform each
 * frame. Rotation runs before translation, so movement uses this frame's orientation.
 */
using UnityEngine;

[AddComponentMenu("Camera/Free Camera")]
public class FreeCamera : MonoBehaviour
{
    [SerializeField]
    float translateSpeed = 10f;
    [SerializeField]
    float speedMultiplier = 2f;

    [SerializeField]
    float rotationSpeed = 10f;
    [SerializeField]
    float lookDownLimit = -20f;
    [SerializeField]
    float lookUpLimit = 80f;

    Vector2 rotation = Vector2.zero;

    // Start is called before the first frame update
    void Start()
    {
        Vector2 eulerAngles = transform.eulerAngles;
        // The stored vector holds yaw in x and pitch in y, which is the reverse of euler order.
        rotation.Set(eulerAngles.y, eulerAngles.x);
    }

    /// <summary>
    /// Wraps by one turn at most before clamping; for example, -370 becomes -10, and limits of -20
    /// and 80 keep it at -10.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
        {
            angle += 360F;
        }
        if (angle > 360F)
        {
            angle -= 360F;
        }
        return Mathf.Clamp(angle, min, max);
    }

    void RotationUpdate()
    {
        if (Input.GetMouseButton(1))
        {
            Cursor.lockState = CursorLockMode.Confined;

            rotation.x += Input.GetAxis("Mouse X") * rotationSpeed;
            rotation.y -= Input.GetAxis("Mouse Y") * rotationSpeed;

            // Only pitch is clamped, while yaw grows without bound.
            rotation.y = ClampAngle(rotation.y, lookDownLimit, lookUpLimit);

            transform.rotation = Quaternion.Euler(rotation.y, rotation.x, 0);
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
    }

    void TranslationUpdate()
    {
        Vector3 translate = Vector3.zero;

        if (Input.GetKey(KeyCode.W))
        {
            translate.z += 1;
        }
        if (Input.GetKey(KeyCode.S))
        {
            translate.z -= 1;
        }
        if (Input.GetKey(KeyCode.A))
        {
            translate.x -= 1;
        }
        if (Input.GetKey(KeyCode.D))
        {
            translate.x += 1;
        }
        if (Input.GetKey(KeyCode.Q))
        {
            translate.y -= 1;
        }
        if (Input.GetKey(KeyCode.E))
        {
            translate.y += 1;
        }

        // Normalizing keeps diagonal movement as fast as straight movement.
        translate.Normalize();

        float attemptedSpeed = translateSpeed;
        if (Input.GetKey(KeyCode.LeftShift))
        {
            attemptedSpeed *= speedMultiplier;
        }

        // Unscaled time keeps movement working when the time scale is zero; for example, holding
        // shift gives 10 × 2 = 20 units per second.
        transform.Translate(translate * attemptedSpeed * Time.unscaledDeltaTime, Space.Self);
    }

    // Update is called once per frame
    void Update()
    {
        RotationUpdate();

        TranslationUpdate();
    }
}
