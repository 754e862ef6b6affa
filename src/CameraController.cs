using Smooth.Algebraics;
using System;
using UnityEngine;

/// <summary>
/// Keeps the camera above terrain and ocean and within maxFocusPointDistance of the world origin on
/// the XZ plane. Input is read through cInput, so the button and axis names here must exist in its
/// setup.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    private static CameraController _instance;
    public float wasdSpeed = 100;
    public MinMaxFloat zoomRange = new MinMaxFloat(10, 400);
    public MinMaxFloat pitchRange = new MinMaxFloat(20, 70);
    public MinMaxFloat heightRange = new MinMaxFloat(10, 400);
    public float minGroundDistance = 5;
    public float maxFocusPointDistance = 700;

    [Tooltip("The distance between the camera and the target when TeleportTo() is used, for example when teleporting to a specific city (alex p)")]
    public float teleportToTargetMargin = 50;

    public LayerMask terrainLayer = ~0;
    public LayerMask pointerLayer = ~0;
    public LayerMask clippingLayer = ~0;
    private Vector3 focusPoint = Vector3.zero;

    /// <summary>
    /// The ocean surface is the y = 0 plane facing up. Raycasts that miss terrain, or hit terrain
    /// below the sea, fall back to this plane.
    /// </summary>
    public readonly Plane OceanPlane = new Plane(Vector3.up, Vector3.zero);

    // Use this for initialization
    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // Pausing disables the component, so Update and all camera input stop until OnUnpause.
        PauseEvent.OnPause += Disable;
        PauseEvent.OnUnpause += Enable;
    }

    private void OnDestroy()
    {
        PauseEvent.OnPause -= Disable;
        PauseEvent.OnUnpause -= Enable;
        instance = null;
    }

    private void OnEnable()
    {
        Camera = GetComponent<Camera>();
        MousePoint = Maybe.Nothing;
        // The update closures are rebuilt on every enable, so zoom momentum and drag state never
        // carry over a pause.
        updateZoom = ZoomUpdate();
        updateFocusRotation = FocusRotationUpdate();
        updateDragMovement = DragMovement();
        IsMouseBlocked = false;
        // If the forward ray hits neither terrain nor ocean, the previous focus point is kept.
        FocusPoint = RaycastWorld(new Ray(Position, Forward), terrainLayer).FromMaybe(FocusPoint);
    }

    private Action updateDragMovement;
    private Action updateFocusRotation;
    private Action updateZoom;

    private void Update()
    {
        MouseBlocker = PointerChecker.GetComponentFromPointerOver<MouseFunctionBlocker>(true);
        bool dragJustPressed = cInput.GetButtonDown("CameraDrag");
        bool orbitJustPressed = cInput.GetButtonDown("CameraRotateOrbital");
        bool stationaryJustPressed = cInput.GetButtonDown("CameraRotateStationary");
        bool anyMouseButtonJustPressed = dragJustPressed || orbitJustPressed || stationaryJustPressed;
        bool dragPressed = cInput.GetButton("CameraDrag");
        bool orbitPressed = cInput.GetButton("CameraRotateOrbital");
        bool stationaryPressed = cInput.GetButton("CameraRotateStationary");

        UpdateWASDMovement();
        updateZoom();

        // The block is latched only on a fresh press. It starts when a button is pressed over a
        // MouseFunctionBlocker and clears only on a later press made away from one, so releasing a
        // button never unblocks.
        IsMouseBlocked =
            anyMouseButtonJustPressed && MouseBlocker != null ? true :
            IsMouseBlocked && anyMouseButtonJustPressed && MouseBlocker == null ? false :
            IsMouseBlocked;
        if (!IsMouseBlocked)
        {
            // Holding drag and orbit together hides and locks the cursor for focus rotation.
            Cursor.visible = !(orbitPressed && dragPressed);
            Cursor.lockState = (orbitPressed && dragPressed) ? CursorLockMode.Locked : CursorLockMode.None;
            // A fresh drag press picks the world point under the mouse. Releasing orbit while drag
            // is still held re-picks from viewport (0, 0), the bottom-left corner. Releasing drag
            // clears the point.
            MousePoint =
                dragJustPressed ? RaycastWorld(Camera.ScreenPointToRay(Input.mousePosition), pointerLayer) :
                dragPressed && cInput.GetButtonUp("CameraRotateOrbital") ? RaycastWorld(Camera.ViewportPointToRay(new Vector3(0, 0, 0)), pointerLayer) :
                cInput.GetButtonUp("CameraDrag") ? Maybe.Nothing :
                MousePoint;
            if(dragPressed && orbitPressed)
            {
                // A new focus rotation starts whenever either button of the pair was just pressed,
                // so its start forward and speed come from the current view.
                updateFocusRotation =
                    (dragJustPressed && orbitJustPressed) || (dragPressed && orbitJustPressed) || (dragJustPressed && orbitPressed) ?
                    FocusRotationUpdate() : updateFocusRotation;
                updateFocusRotation();
            }
            else if (dragPressed)
            {
                updateDragMovement();
            }
            else if (stationaryPressed)
            {
                Rotate(MouseMotion);
            }
            else if (orbitPressed)
            {
                OrbitAround(FocusPoint, MouseMotion);
            }
        }
        // The XZ clamp runs after all movement, so no input path can leave the allowed radius.
        // Setting Position also re-raycasts FocusPoint.
        Vector3 flatPosition = new Vector3(Position.x, 0, Position.z).ClampMagnitude(0, maxFocusPointDistance);
        Position = new Vector3(flatPosition.x, Position.y, flatPosition.z);

        CanWeSeeTheWhale();
    }

    private void Enable()
    {
        enabled = true;
    }

    private void Disable()
    {
        enabled = false;
    }

    public static CameraController instance
    {
        get
        {
            if (_instance == null)
            {
                // This lookup also finds inactive objects. It throws if no CameraController exists
                // at all.
                _instance = Resources.FindObjectsOfTypeAll(typeof(CameraController))[0] as CameraController;
            }
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// The position to which the camera is or was focused
    /// </summary>
    public Vector3 FocusPoint
    {
        get
        {
            return focusPoint;
        }

        set
        {
            if (value != focusPoint)
            {
                focusPoint = value;
            }
        }
    }

    /// <summary>
    /// The world point under the mouse, or None if no point was picked
    /// </summary>
    public Maybe<Vector3> MousePoint { get; private set; }

    /// <summary>
    /// The game camera
    /// </summary>
    public Camera Camera { get; private set; }

    /// <summary>
    /// The position of the camera
    /// </summary>
    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
        // Every position write moves the focus point to where the view ray hits. If nothing is
        // hit, the focus becomes the world origin.
        set
        {
            transform.position = value;
            FocusPoint = RaycastWorld(new Ray(Position, transform.forward), terrainLayer).FromMaybe(Vector3.zero);
        }
    }
    /// <summary>
    /// Forward direction of the camera
    /// </summary>
    public Vector3 Forward
    {
        get
        {
            return transform.forward;
        }
        set
        {
            transform.forward = value;
        }
    }
    /// <summary>
    /// Right direction of the camera
    /// </summary>
    public Vector3 Right
    {
        get
        {
            return transform.right;
        }
        set
        {
            transform.right = value;
        }
    }
    /// <summary>
    /// Ray starting from the camera that points towards the mouse position
    /// </summary>
    public Ray MouseRay { get { return Camera.ScreenPointToRay(Input.mousePosition); } }
    /// <summary>
    /// Function blocker that blocks mouse motions under the cursor, used like: PointerChecker.GetComponentFromPointerOver
    /// </summary>
    public MouseFunctionBlocker MouseBlocker { get; private set; }
    /// <summary>
    /// True if the mouse is blocked.
    /// </summary>
    public bool IsMouseBlocked { get; private set; }
    /// <summary>
    /// Amount of forwards, backwards, up, down, left and right camera motion by WASD in the current frame. 
    /// Each magnitude is between -wasdSpeed * Time.unscaldDeltaTime and wasdSpeed * Time.unscaledDeltaTime
    /// </summary>
    public Vector3 WASDMovement { get; private set; }
    /// <summary>
    /// Amount of right and left camera rotation by WASD in the current frame
    /// </summary>
    public Vector3 WASDRotation { get; private set; }

    /// <summary>
    /// Amount of zoom in the current frame, can be both positive and negative
    /// </summary>
    public float Zooming { get; private set; }

    /// <summary>
    /// Returns by how much the mouse moved in the current frame in x and y axis.
    /// Values are in degrees and clamped between -40 and +40 (if framerate is a minimum of 30fps, otherwise values are lower).
    /// </summary>
    public static Vector2 MouseMotion
    {
        get
        {
            // Time.fixedDeltaTime is capped at 0.1 s. The Y axis is negated so that moving the
            // mouse up pitches the view up.
            float speed = Options.MouseDragSpeed * Time.fixedDeltaTime.ClampMax(0.1f);
            float x = cInput.GetAxis("CameraRotateDragX") * /*1f is X_INVERT*/ 1 * speed;
            float y = cInput.GetAxis("CameraRotateDragY") * /*-1f is Y_INVERT */-1 * speed;
            return new Vector2(x.Clamp(-40, 40), y.Clamp(-40, 40));
        }
    }

    private void UpdateWASDMovement()
    {
        // Opposite keys cancel each other to 0.
        int x = (cInput.GetKey("CameraRight") ? 1 : 0) + (cInput.GetKey("CameraLeft") ? -1 : 0);
        int y = (cInput.GetKey("CameraUp") ? 1 : 0) + (cInput.GetKey("CameraDown") ? -1 : 0);
        int z = (cInput.GetKey("CameraForward") ? 1 : 0) + (cInput.GetKey("CameraBackward") ? -1 : 0);
        int rot = (cInput.GetKey("CameraRotateRight") ? 1 : 0) + (cInput.GetKey("CameraRotateLeft") ? -1 : 0);
        float deltaTime = Time.unscaledDeltaTime;
        // The direction is normalized, so pressing two keys at once gives the same speed as
        // pressing one.
        WASDMovement = new Vector3(x, y, z).normalized * wasdSpeed * deltaTime;
        WASDRotation = new Vector2(rot, 0).normalized * wasdSpeed * deltaTime;

        // Forward motion uses the camera's flattened forward direction, so pitch does not make the
        // camera climb or dive. Vertical motion uses world up.
        Vector3 deltaPosition = Vector3.up * WASDMovement.y + Right * WASDMovement.x + Forward.ToFlat(0).normalized * WASDMovement.z;
        Vector3 newPosition = Position + deltaPosition;
        // The new height is clamped between the ground clearance at the new XZ position and
        // heightRange.max.
        Position = new Vector3(newPosition.x, MinMaxHeightAtPosition(newPosition).Clamp(newPosition.y), newPosition.z);

        // WASD rotation is an orbit about the focus point, with the sign flipped.
        OrbitAround(FocusPoint, (Vector2)(-WASDRotation));
    }

    private void Rotate(Vector2 direction)
    {
        transform.Rotate(Vector3.up, direction.x, Space.World);
        Pitch(direction.y);
    }

    private void Pitch(float pitch)
    {
        Camera.ModifyPitch(pitch, pitchRange.min, pitchRange.max);
    }

    /// <summary>
    /// The vertical step is clamped against the camera's current pitch. The total pitch stays
    /// within pitchRange, and the lower bound is raised so the camera cannot come within
    /// minGroundDistance of the ground beneath it.
    /// </summary>
    private void OrbitAround(Vector3 point, Vector2 direction)
    {
        // prevent the camera from getting too close to the point under it, by clamping the up-down rotation
        Vector3 pointUnderCamera = RaycastWorld(new Ray(transform.position + Vector3.up * 100, Vector3.down), clippingLayer).Value + Vector3.up * minGroundDistance;
        // The minimum pitch is 90 minus the angle between up and the line from the orbit point to
        // the point above the ground. For example, an angle of 60 gives a minimum of 30 degrees.
        float yClampMin = 90 - Vector3.Angle(pointUnderCamera - point, Vector3.up);
        // localEulerAngles.x wraps to 0..360. The clamp assumes the current pitch is a small
        // positive angle, as pitchRange keeps it.
        float yClamped = Mathf.Clamp(direction.y, Mathf.Max(yClampMin, pitchRange.min) - transform.localEulerAngles.x, pitchRange.max - transform.localEulerAngles.x);
        transform.RotateAround(point, transform.right, yClamped);
        transform.RotateAround(point, Vector3.up, direction.x);
    }

    private MinMaxFloat MinMaxHeightAtPosition(Vector3 position)
    {
        // The ray is cast down from 100 units above the position so that terrain up to that height
        // is still found. With no hit, the floor is heightRange.min.
        float yMin = RaycastWorld(new Ray(position + Vector3.up * 100, Vector3.down), clippingLayer)
            .Select(p => p.y + minGroundDistance).FromMaybe(heightRange.min).ClampMin(heightRange.min);
        float yMax = heightRange.max;
        return new MinMaxFloat(yMin, yMax);
    }

    /// <summary>
    /// Returns None if not ray that is parallel to ocean, the hit point on which ray interesected if the hit was above the ocean or the hit point on which the ray intersected the ocean if the ray hit below any terrain above the ocean.
    /// </summary>
    private Maybe<Vector3> RaycastWorld(Ray ray, LayerMask layer)
    {
        Maybe<RaycastHit> terrainHit = ray.Raycast(layer);
        // For a plane through the origin, distance is 0, so terrain below y = 0 counts as under
        // the sea.
        float deepestOceanYPosition = OceanPlane.distance;
        if (terrainHit.HasValue && terrainHit.Value.point.y >= deepestOceanYPosition)
        {
            return terrainHit.Select(hit => hit.point);
        }
        return OceanPlane.Raycast(ray);
    }

    /// <summary>
    /// Returns an update function that performs focus rotation, call it every frame until the current rotation is no longer going on.
    /// </summary>
    private Action FocusRotationUpdate()
    {
        // rate of rotation depends on angle between current forward and new forward
        Vector3 startForward = Forward;
        // The multiplier shrinks as the target moves away from the view centre. A target half a
        // field of view off-axis rotates at half speed, and one a full field of view off gives a
        // multiplier of 0.
        float multiplier = 1 - Vector3.Angle(startForward, MousePoint.Value - Position) / Camera.fieldOfView;
        float t = 0;
        return () =>
        {
            // Rotation advances only while the mouse, zoom or WASD moves. With no input, t stays
            // where it is.
            float interplation = Mathf.Max(MouseMotion.magnitude, Zooming.Abs(), WASDMovement.magnitude);
            t = Mathf.Clamp01(t + interplation * multiplier * 0.025f);
            Vector3 end = (MousePoint.Value - Position).normalized;
            // A sine ease brings the turn to rest gently as t reaches 1.
            Forward = Vector3.Lerp(startForward, end, Mathf.Sin(t * Mathf.PI / 2));
            OrbitAround(MousePoint.Value, MouseMotion * t);
        };
    }

    /// <summary>
    /// Returns an update function that performs zooming, call it every frame.
    /// </summary>
    private Action ZoomUpdate()
    {
        // Each scroll tick restarts the timer. The accumulated zoom then decays toward 0 faster
        // and faster over 0.3 s, and is fully zeroed once the timer reaches lerpDuration.
        const float lerpDuration = 0.3f;
        float zooming = 0;
        float timer = lerpDuration;
        return () =>
        {
            float zoom = cInput.GetAxis("CameraZoom");
            bool zoomBlocked = MouseBlocker != null && MouseBlocker.blocksZoom;
            if (Mathf.Abs(zoom) > 0 && !zoomBlocked)
            {
                timer = 0;
                zooming += zoom;
            }
            if (zooming != 0)
            {
                float dt = timer / lerpDuration;
                timer += Time.unscaledDeltaTime;
                zooming = Mathf.Lerp(zooming, 0, dt);

                bool rightDragPressed = cInput.GetButton("CameraDrag");
                bool orbitPressed = cInput.GetButton("CameraRotateOrbital");
                Vector3 focus = (rightDragPressed && orbitPressed) ? MousePoint.Value : FocusPoint;

                Vector3 deltaPosition = Position - focus;
                // The step scales with the distance to the focus point, so zooming feels the same
                // near and far.
                float amount = zooming * Options.ZoomSpeed * deltaPosition.magnitude * Time.fixedDeltaTime.Pow(2) * 0.02f;
                // The clamp keeps the distance to the focus point within zoomRange, 10 to 400 by
                // default.
                Vector3 shifted = deltaPosition.MoveTowards(Vector3.zero, amount).ClampMagnitude(zoomRange);

                Zooming = zooming;
                Position = focus + shifted;
            }
        };
    }

    /// <summary>
    /// Returns an update function that performs dragging of the camera, call it every frame while the right mouse button is pressed
    /// </summary>
    private Action DragMovement()
    {
        Maybe<Plane> dragPlane = Maybe.Nothing;
        Maybe<Vector3> dragPoint = Maybe.Nothing;
        float angle = 0;
        // Below 3 degrees from horizontal the mouse ray nearly grazes the ground. The drag then
        // uses a vertical plane, and crossing that threshold re-picks the grab point.
        const float smallAngle = 3;
        return () =>
        {
            Ray mouseRay = MouseRay;
            float newAngle = Vector3.Angle(mouseRay.direction.ToFlat(0), mouseRay.direction);

            float oldAngle = angle;
            angle = newAngle;
            dragPoint =
                cInput.GetButtonDown("CameraDrag") ||
                cInput.GetButtonUp("CameraRotateOrbital") ||
                newAngle < smallAngle != oldAngle < smallAngle ?
                RaycastWorld(mouseRay, pointerLayer) : dragPoint;

            dragPlane = dragPoint.Select(point =>
            {
                // A vertical plane facing the camera is used when the ray is near-horizontal or
                // the grabbed point is above the camera. Otherwise the plane is horizontal.
                Vector3 normal = newAngle < smallAngle || point.y > Position.y ? -Forward.ClampY(0, 0).normalized : Vector3.up;
                return new Plane(normal, point);
            });

            Maybe<Vector3> dragMovement = dragPlane.Select(plane =>
                plane.Raycast(mouseRay).Select(rayPoint =>
                {
                    Vector3 delta = dragPoint.Value - rayPoint;
                    // Motion on a vertical plane is rotated into the horizontal and damped to 75%.
                    return plane.normal == Vector3.up ? delta : Quaternion.FromToRotation(plane.normal, Vector3.up) * delta * 0.75f;
                }).FromMaybe(Vector3.zero)
            );
            if (dragMovement.HasValue)
            {
                Position += dragMovement.Value;
            }
            // MousePoint follows the grab point, so FocusRotationUpdate and zoom use the dragged
            // point.
            MousePoint = dragPoint;
        };
    }

    /// <summary>
    /// Move the camera to position and look at current the focus point.
    /// </summary>
    /// <param name="position"></param>
    public void TeleportTo(Vector3 position)
    {
        TeleportTo(position, (FocusPoint - Position).normalized);
    }

    /// <summary>
    /// Move the camera to position and look in the lookDirection. The camera can't go under the terrain,
    /// and will be placed at a distance from the target position that can be set in the unity inspector.
    /// </summary>
    /// <param name="position"></param>
    /// <param name="lookDirection"></param>
    public void TeleportTo(Vector3 position, Vector3 lookDirection)
    {
        Smooth.Algebraics.Tuple<Vector3, Quaternion> transform = LookAt(position, lookDirection);
        Position = transform._1;
        this.transform.rotation = transform._2;
    }

    /// <summary>
    /// Calculate position and rotation like with TeleportTo but without modifying the transform.
    /// </summary>
    public Smooth.Algebraics.Tuple<Vector3, Quaternion> LookAt(Vector3 lookAt, Vector3 lookDirection)
    {
        float yMin = RaycastWorld(new Ray(lookAt + Vector3.up * 100, Vector3.down), clippingLayer)
            .Select(p => p.y + minGroundDistance).FromMaybe(heightRange.min).ClampMin(heightRange.min);
        // The camera is placed teleportToTargetMargin back along the look direction and raised to
        // the ground clearance at the target. The rotation is then recomputed so it still faces
        // the target.
        Vector3 position = lookAt - teleportToTargetMargin * lookDirection.normalized;
        position.y = position.y.ClampMin(yMin);
        Quaternion rotation = Quaternion.LookRotation(lookAt - position, Vector3.up);
        return Smooth.Algebraics.Tuple.Create(position, rotation);
    }

    /// <summary>
    /// Calculate Position and Rotation of the game at start
    /// </summary>
    /// <returns></returns>
    public Smooth.Algebraics.Tuple<Vector3, Quaternion> InitialGameTransform()
    {
        // The first city is treated as the capital. Map.current must have at least one city.
        var capital = Map.current.cities[0];
        var capitalWorldPosition = capital.gameObject.transform.position;
        var islandTiles = capital.island.tiles;

        var tileCount = islandTiles.Count;
        var mountainCount = 0;
        Vector3 mountainPositionSum = Vector3.zero;
        for (int i = 0; i < tileCount; i++)
        {
            if (islandTiles[i].type == Tile.Type.Mountain || islandTiles[i].type == Tile.Type.MountainEdge)
            {
                mountainCount++;
                mountainPositionSum += islandTiles[i].point;
            }
        }
        // The view aims from the capital toward the mountains' centroid. An island with no
        // mountains uses the island transform instead.
        var targetPosition = mountainCount > 0 ?
            (mountainPositionSum / mountainCount) :
            capital.island.transform.position;

        var offset = targetPosition - capitalWorldPosition;
        Vector3 position = capitalWorldPosition;
        return LookAt(position, offset);
    }

    public void SetPosition(Vector3 position)
    {
        Position = position;
    }

    private void CanWeSeeTheWhale()
    {
        // check if we're close and facing the direction of the whale
        Vector3 offsetToWhale = theWhale.transform.position - transform.position;
        float squareDistanceToWhale = offsetToWhale.sqrMagnitude;
        // Fires the event on every frame the camera is within 120 units and facing within about 37
        // degrees of the whale (dot above 0.8).
        if (squareDistanceToWhale < 120f * 120f)
        {
            float dot = Vector3.Dot(offsetToWhale.normalized, transform.forward);
            if (dot > 0.8f)
            {
                EventManager.Invoke(GameEvents.IslandEvent.OnIslandEvent(GameEvents.IslandEvent.IslandEvntType.FoundWhale));
            }
        }
    }

    public Transform theWhale;
}
