/*
 * Moves a character along a smoothed path using the Animator's root motion and drives its walking,
 * running, dying and speed parameters. SetPath turns the points into a curve function and resets
 * the progress fields. OnAnimatorMove then turns the forward part of each root-motion step into a
 * curve parameter, places the target on the curve, turns it, and clears the path at the stop
 * point. When no path is held, Update turns the target toward a point set by LookToPoint. Init
 * must run before SetPath or the look methods, because they read target and center.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[SelectionBase]
[RequireComponent(typeof(Animator))]
public abstract class AnimationBase : MonoBehaviour {

    /// <summary>
    /// Animator parameter names. An empty name hashes to 0, and the code reads 0 as "parameter
    /// absent".
    /// </summary>
    [Header("Animator variable names")]
    [SerializeField]
    private string walkingAnimName = "Walking";
    [SerializeField]
    private string runningAnimName = "Run";
    [SerializeField]
    private string dyingAnimName = "Dying";
    [SerializeField]
    private string speedAnimName = "Speed";

    /// <summary>
    /// Uses self if none
    /// </summary>
    [Tooltip("Uses self if none")]
    [SerializeField]
    protected Transform center;

    [SerializeField]
    protected LayerMask layerMask;

    [SerializeField]
    private float walkSpeed;

    [SerializeField]
    private float runSpeed;

    [SerializeField]
    protected float turnSpeed;

    [SerializeField]
    private float snapDistance;

    [Header("Animator script references")]
    public GameObject[] tools;
    
    public ParticleSystem[] particles;

    protected Animator animator;

    /// <summary>
    /// Curve being followed, as a function from parameter 0..1 to a world position. It is empty
    /// when the character is not moving.
    /// </summary>
    [ProtoMember(1)]
    private Maybe<Func<float, Vector3>> path = (Maybe<Func<float, Vector3>>)Maybe.Nothing;
    private const float minAnimSpeed = 0.1f;
    private const float maxAnimSpeed = 4;
    private bool running;
    private int walkingID, runningID, dyingID, speedID;

    protected Vector3 rayOffset;
    private Vector3 minVector;
    protected float minDistance;
    protected Vector3 goalPos, lookGoal;

    public Transform target
    {
        get;
        private set;
    }

    /// <summary>
    /// Progress state of the current path: point count, polyline length, distance walked, rotation
    /// endpoints for the first segment, the stop parameter and the parameter length of one point.
    /// </summary>
    [ProtoMember(2)]
    private int pathCount;

    [ProtoMember(3)]
    private float pathDistance;
    [ProtoMember(4)]
    private float movedDistance;
    [ProtoMember(5)]
    private Quaternion lerpFromRotation;
    [ProtoMember(6)]
    private Quaternion lerpToRotation;
    [ProtoMember(7)]
    private float goalT;
    [ProtoMember(8)]
    private float perTileT;

    public bool IsMoving
    {
        get
        {
            return Path.HasValue;
        }
    }

    public bool RotateWithTerrain { get; set; }

    public void Awake()
    {
        if(!animator)
        {
            animator = GetComponent<Animator>();
        }
        InitAnimatorIDs();
        rayOffset = Vector3.up * 100;
    }

    void Start()
    {
        animator.SetFloat(speedID, 1);
    }

    protected virtual void Update()
    {
        // A zero goalPos means no look target, which is what RemoveLookTarget sets. A look point
        // at the flattened origin is therefore ignored.
        if(!Path.HasValue && goalPos.sqrMagnitude > 0)
        {
            UpdateLookGoal(target.position, goalPos.ToFlat(0), 1.5f);
            var delta = (lookGoal - target.position).ToFlat(0);
            // Within a squared distance of 0.1 the look direction is unstable, so the target does
            // not turn. Otherwise it turns at up to 200 degrees per second of game time.
            if (delta.sqrMagnitude > 0.1f)
            {
                var currentRot = target.rotation;
                var lookRot = Quaternion.LookRotation(delta);
                target.rotation = Quaternion.RotateTowards(currentRot, lookRot, 200 * GameTime.deltaTime);
            }
        }
    }

    public virtual void Init(Transform target)
    {
        this.target = target;
        if(!center)
        {
            center = target;
        }

        // The center's offset from the target. Paths stop short by this distance.
        minVector = center.position - target.position;
        minDistance = minVector.magnitude;
	}

	public void SetAnimator(Animator anim)
	{
		animator = anim;
	}

    protected virtual void InitAnimatorIDs()
    {
        walkingID = SetUpAnimatorIDByString(walkingAnimName);
        runningID = SetUpAnimatorIDByString(runningAnimName);
        dyingID = SetUpAnimatorIDByString(dyingAnimName);
        speedID = SetUpAnimatorIDByString(speedAnimName);
    }

    protected int SetUpAnimatorIDByString(string str)
    {
        // Returns 0 for a missing name so callers can skip that parameter.
        return !string.IsNullOrEmpty(str) ? Animator.StringToHash(str) : 0;
    }

    protected virtual void DisableAllAnimationBools()
    {
        if (walkingID != 0)
        {
            animator.SetBool(walkingID, false);
        }
        if (runningID != 0)
        {
            animator.SetBool(runningID, false);
        }
    }

    public void EnableRun(bool run = true)
    {
        // Remembered so that SetPath can apply the same run state again after it clears the bools.
        running = run;
        if (runningID != 0)
        {
            animator.SetBool(runningID, run);
        }
    }

    public void SetSpeed(float speed)
    {
        animator.SetFloat(speedID, speed);
    }

    public void SetCenter(Vector3 localPosition)
    {
        center.localPosition = localPosition;
    }

    void UpdateLookGoal(Vector3 currentPos, Vector3 goalPosFlat, float distance)
    {
        // Uses the goalPos field and overshoots it: with distance 1.5, currentPos (0,0,0) and
        // goalPos (2,0,0) give lookGoal (3,0,0).
        lookGoal = currentPos + (goalPos - currentPos) * distance;
    }

    public void LookToPoint(Vector3 goalPoint)
    {
        goalPos = goalPoint.ToFlat(0);
        UpdateLookGoal(target.position, goalPos, 1.5f);
    }

    public void InstantLookToPoint(Vector3 goalPoint)
    {
        var delta = (goalPoint - target.position).ToFlat(0);
        target.rotation = Quaternion.LookRotation(delta);
    }

    public void RemoveLookTarget()
    {
        goalPos = lookGoal = Vector3.zero;
    }

    public void Die()
    {
        DisableAllAnimationBools();
        RemoveLookTarget();
        SetSpeed(1);
        if (dyingID != 0)
        {
            animator.SetTrigger(dyingID);
        }
    }

    public void Stop()
    {
        DisableAllAnimationBools();
        Path.Clear();
    }

    public void SetPath(List<Vector3> points)
    {
        // A path needs at least two points. Shorter lists are ignored.
        if (points.Count > 1)
        {
            // The first point is replaced by the current position, so the curve starts where the
            // character stands.
            points[0] = target.position;
            DisableAllAnimationBools();
            EnableRun(running);
            animator.SetBool(walkingID, true);
            var curveFunc = BezierCurve(points);
            pathCount = points.Count;
            movedDistance = 0;
            pathDistance = TotalDistance(points);
            var pathDirection = (target.position - center.position).magnitude;
            // Stops early by the target-to-center offset. With pathDistance 10 and offset 1, goalT
            // is 0.9.
            goalT = 1 - (pathDirection / pathDistance);
            // Parameter span of one point. For example, 5 points give 0.2.
            perTileT = 1f / (pathCount);
            {
                // Direction just before perTileT. It becomes the heading reached at the end of the
                // eased first segment.
                Vector3 d = (curveFunc(perTileT) - curveFunc(perTileT - 0.01f * perTileT)).normalized;
                Path.Set(curveFunc);
                lerpFromRotation = target.rotation;
                if (d.sqrMagnitude > 0)
                {
                    lerpToRotation = Quaternion.LookRotation(RotateWithTerrain ? d : d.ToFlat(0), Vector3.up);
                }
                else
                {
                    lerpToRotation = Quaternion.identity;
                }
                // If the path is no longer than the offset, the character does not walk. It only
                // turns to face the last point.
                if (pathDistance <= pathDirection)
                {
                    Path.Clear();
                    var forwardDirection = (points[points.Count - 1] - target.position).normalized;
                    if (forwardDirection.sqrMagnitude > 0)
                    {
                        target.forward = forwardDirection;
                    }
                }
            }

        }
    }

    public Maybe<Func<float, Vector3>> Path
    {
        get { return path; }
        set { path = value; }
    }

    public float PathDistance { get { return pathDistance; } }

    public float MovedDistance { get { return movedDistance; } }

    public int PathCount { get { return pathCount; } }

    protected virtual void OnAnimatorMove()
    {
        if (Path.HasValue)
        {
            var curve = Path.Value; 
            // Only forward root motion counts toward progress, so sideways or backward drift never
            // moves the character along the curve.
            movedDistance += Mathf.Max(0, Vector3.Dot(target.forward, animator.deltaPosition));
            // Progress is the fraction of the polyline length walked, capped at goalT. With
            // pathDistance 10 and 4 walked, t is 0.4.
            float t = movedDistance == 0 ? 0 : Mathf.Min(goalT, Mathf.Clamp01(movedDistance / pathDistance));
            var pos = target.position;
            var newPos = curve(t);
            var delta = newPos - pos;
            if (delta.sqrMagnitude > 0)
            {
                target.position = newPos;
                float pathCountT = t * pathCount;
                // During the first point's span, the rotation eases from the start rotation to the
                // initial curve direction.
                if (pathCountT < 1)
                {
                    target.rotation = Quaternion.Lerp(lerpFromRotation, lerpToRotation, EaseOut(pathCountT));
                }
                else
                {
                    // In the last perTileT before goalT, the heading blends from the step
                    // direction toward the curve's end direction, curve(1) - curve(goalT).
                    var forwardDirection = t >= goalT - perTileT
                        ? RotateWithTerrain
                            ? Vector3.Lerp(delta, curve(1) - curve(goalT), (t - (goalT - perTileT)) / perTileT)
                            : Vector3.Lerp(delta, curve(1) - curve(goalT), (t - (goalT - perTileT)) / perTileT).ToFlat(0)
                        : RotateWithTerrain
                            ? delta
                            : delta.ToFlat(0);

                    forwardDirection.Normalize();

                    if(RotateWithTerrain)
                    {
                        // Limits pitch on slopes so the model only tilts slightly.
                        forwardDirection.y = Mathf.Clamp(forwardDirection.y, -0.2f, 0.2f);
                    }

                    target.forward = forwardDirection.sqrMagnitude > 0 ? forwardDirection : target.forward;
                }
            }
            // An exact comparison works here because Mathf.Min returns goalT itself once the cap
            // is reached.
            if (t == goalT)
            {
                Path.Clear();
                DisableAllAnimationBools();
                SetSpeed(1);
            }
        }
    }

    public static float EaseOut(float t)
    {
        // Maps 0 to 0 and 1 to 1, with a fast start: 0.5 gives about 0.707.
        return Mathf.Sin(t * Mathf.PI / 2);
    }

    public static Func<float, Vector3> BezierCurve(List<Vector3> points)
    {
        switch (points.Count)
        {
            case 1:
                Vector3 p = points[0];
                return (a) => p;
            case 2:
                Vector3 p0 = points[0], p1 = points[1];
                return (t) => Vector3.Lerp(p0, p1, t);
            default:
                var firstPoint = points[0];
                var secondFirstPoint = points[1];
                var secondLastPoint = points[points.Count - 2];
                var lastPoint = points[points.Count - 1];
                // Each triple from Select3 becomes a quadratic segment. It runs from the midpoint
                // of x and y to the midpoint of y and z, with y as the control point.
                var curves = points
                    .Select3((x, y, z) =>
                    {
                        var start = Vector3.Lerp(x, y, 0.5f);
                        var mid = y;
                        var end = Vector3.Lerp(y, z, 0.5f);
                        return BezierCurve(start, mid, end);
                    })
                    .ToList();
                // Straight pieces cover the first and last half-edges, so the curve still starts
                // at the first point and ends at the last point.
                curves.Insert(0, (t) => Vector3.Lerp(firstPoint, Vector3.Lerp(firstPoint, secondFirstPoint, 0.5f), t));
                curves.Add((t) => Vector3.Lerp(Vector3.Lerp(secondLastPoint, lastPoint, 0.5f), lastPoint, t));
                return (t) =>
                {
                    t = Mathf.Clamp01(t);
                    int maxIndex = curves.Count - 1;
                    // Segments share t evenly. With 4 segments, t = 0.6 gives index 2 and local t
                    // (0.6 % 0.25) / 0.25 = 0.4. At t = 1 the index equals the count, so the last
                    // segment is evaluated at 1.
                    int index = Mathf.FloorToInt(t * curves.Count);
                    float pointT = 1f / curves.Count;
                    float curveT = index == curves.Count ? 1f : (t % pointT) / pointT;
                    return curves[Mathf.Min(index, maxIndex)](curveT);
                };
        }
    }

    /// <summary>
    /// For a*b*c, a and c are 0.5 start and end points, b is the point to bend towards (endpoints are also the passed in values for a and c)
    /// </summary>
    public static Func<float, Vector3> BezierCurve(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // Quadratic Bezier: at t = 0 it gives p1, at t = 1 it gives p3, and p2 only bends the
        // curve.
        return t => Mathf.Pow(1 - t, 2) * p1 + 2 * (1 - t) * t * p2 + Mathf.Pow(t, 2) * p3;
    }

    static float TotalDistance(IEnumerable<Vector3> points)
    {
        // Sums Vector3.Distance over the point pairs from Select2. This straight-line length is
        // what movement progress is measured against.
        return points.Select2(Vector3.Distance).Sum();
    }
}
