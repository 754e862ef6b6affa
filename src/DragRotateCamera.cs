/*
 * Rotates the object while the stationary rotate button is held: mouse X turns the body around its
 * own up axis, and mouse Y tilts an optional head transform within pitch limits. The cursor is
 * confined to the window while rotating and freed otherwise.
 */
using UnityEngine;

[AddComponentMenu("Camera/Drag Rotate")]
public class DragRotateCamera : MonoBehaviour
{
    [SerializeField]
    Transform head;

    public float lookDownLimit = -20;
    public float lookUpLimit = 80;

    [System.NonSerialized]
    public bool isOn = true;

    void Update()
    {
        if (!isOn)
        {
            return;
        }

        if (cInput.GetKey("CameraRotateStationary"))
        {
            Cursor.lockState = CursorLockMode.Confined;
            var rot = new Vector2(cInput.GetAxis("CameraRotateDragY"), cInput.GetAxis("CameraRotateDragX"));
            // The vertical axis is negated so that moving the mouse up lowers the x euler angle,
            // which tilts the head upward.
            rot.x *= -1f;
            rot *= Options.MouseDragSpeed * Time.fixedDeltaTime;

            transform.Rotate(0, rot.y, 0);

            if (head)
            {
                // The pitch is accumulated on the head's current angle and then limited; yaw stays
                // on the body, so the head keeps zero local yaw.
                rot.x = MathfExt.ClampAngle(head.transform.localEulerAngles.x + rot.x, lookUpLimit, lookDownLimit);
                head.transform.localEulerAngles = new Vector3(rot.x, 0, 0);
            }
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
    }
}
