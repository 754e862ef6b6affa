/*
 * Tracks a press of the camera drag button and decides whether it was a click or a drag, by
 * projecting the cursor onto a horizontal plane. It records the plane point where the press starts
 * and compares later points against it. A release with no drag that the press tracker still counts
 * as valid sets the static click flag for that one frame.
 */
using UnityEngine;

[AddComponentMenu("Camera/Drag")]
public class DragCamera : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Uses main camera if left empty")]
    new Camera camera;
    [SerializeField]
    float planeHeight;
    [SerializeField]
    float dragThreshold;

    Plane plane;
    Vector3 planePoint;

    PressTracker tracker = new PressTracker();
    bool drag;
    public static bool click { get; private set; }

    [System.NonSerialized]
    public bool isOn = true;

    void Awake()
    {
        if (camera == null)
        {
            camera = Camera.main;
        }
        UpdatePlane();
    }

    void UpdatePlane()
    {
        // Normal down with distance planeHeight gives the plane y = planeHeight.
        plane = new Plane(Vector3.down, planeHeight);
    }

    Vector3 GetPlanePoint(Vector3 screenPoint)
    {
        Ray ray = camera.ScreenPointToRay(screenPoint);
        float triangleDist;
        plane.Raycast(ray, out triangleDist);
        return ray.GetPoint(triangleDist);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isOn)
        {
            return;
        }
        // click is cleared at the start of every frame, so it is true for at most one frame per
        // release.
        click = false;

        if (PointerChecker.IsPointerOverComponent<MouseFunctionBlocker>(true))
        {
            // A press over a blocking UI element is marked invalid, so releasing it cannot count
            // as a click.
            tracker.InvalidPress();
        }

        if (cInput.GetKeyUp("CameraDrag"))
        {
            if (!drag && tracker.isValid)
            {
                click = true;
            }
            drag = false;
        }

        if (tracker.Press(cInput.GetKey("CameraDrag")))
        {
            // When tracker.Press returns true, the plane point under the cursor becomes the drag
            // origin.
            planePoint = GetPlanePoint(Input.mousePosition);
        }

        if (tracker.isPressed)
        {
            var newPlanePoint = GetPlanePoint(Input.mousePosition);
            var planePointDif = new Vector3(planePoint.x - newPlanePoint.x, 0, planePoint.z - newPlanePoint.z);
            // Only horizontal movement counts, squared to avoid a root; for example, with a
            // threshold of 2, an offset of (1, 0, 1) gives 2 < 4, which is still not a drag. Once
            // set, drag stays true until the button is released.
            if (drag || planePointDif.sqrMagnitude >= dragThreshold * dragThreshold)
            {
                drag = true;
            }
        }
    }
}
