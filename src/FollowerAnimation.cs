/*
 * Drives a follower model's animator and moves it along a path at sea. On land the base class's
 * Update and OnAnimatorMove run as usual. Once a sea path is set, LateUpdate steps the target
 * transform from point to point through the boat's animation component, carries leftover distance
 * on to the next point, and turns the target toward where it is heading. ActivateBoat and
 * SetOnLand switch between land and sea: they show or hide the boat and add or remove a rotation
 * offset on the model. Animator parameter names are turned into integer IDs once. Every state
 * method except Praise first clears all bools and then sets its own, while triggers fire without
 * clearing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FollowerAnimation : AnimationBase
{
    [Header("Travel by sea")]
    [SerializeField]
    private GameObject boat;
    [SerializeField]
    private Transform rotationTransform;
    [SerializeField]
    private Vector3 rotationOffsetAtSea;

    /// <summary>
    /// Boat pose stored by SetBoatDeathPosRot and read back through boatDeathPos and boatDeathRot;
    /// it keeps default values until that method runs.
    /// </summary>
    private Vector3 boatDeathPosition;
    private Quaternion boatDeathRotation;

    public Vector3 deathPosition;

    public Vector3 boatDeathPos
    {
        get
        {
            return boatDeathPosition;
        }
    }

    public Quaternion boatDeathRot
    {
        get
        {
            return boatDeathRotation;
        }
    }

    /// <summary>
    /// Copies the boat's current world pose at the moment of the call, so the boat field must be
    /// assigned before calling it.
    /// </summary>
    public void SetBoatDeathPosRot()
    {
        boatDeathPosition = boat.transform.position;
        boatDeathRotation = boat.transform.rotation;
    }

    /// <summary>
    /// Taken from the boat object in Init; LateUpdate moves and turns the target through it.
    /// </summary>
    private BoatAnimation boatAnim;
    /// <summary>
    /// Path points are 2D and are raised to 3D with ToFlatV3; pathIndex is the point being
    /// approached, and reaching Count means the path is finished.
    /// </summary>
    private List<Vector2> seaPath;
    private int pathIndex;
    /// <summary>
    /// Controls whether the base Update and OnAnimatorMove run. LateUpdate sets this field directly
    /// while a path is active, so no rotation offset is applied on that route.
    /// </summary>
    public bool IsOnLand;

    /// <summary>
    /// Every follower starts on land. The boat component is looked up only when a boat is assigned.
    /// </summary>
    public override void Init(Transform target)
    {
        base.Init(target);

        IsOnLand = true;

        if (boat)
            boatAnim = boat.GetComponent<BoatAnimation>();

        RotateWithTerrain = false;
    }

    [Header("Additional animator variable names")]
    [SerializeField]
    private string workSpeedName = string.Empty;
    [SerializeField]
    private string workingAnimName = "Working";
    [SerializeField]
    private string buildingAnimName = "Building";
    [SerializeField]
    private string successAnimName = "Success";
    [SerializeField]
    private string failAnimName = "Fail";
    [SerializeField]
    private string declaringAnimName = "Declaring";
    [SerializeField]
    private string loopingAnimName = "Looping";
    [SerializeField]
    private string special1AnimName = "Special1";
    [SerializeField]
    private string special2AnimName = "Special2";
    [SerializeField]
    private string special3AnimName = "Special3";
    [SerializeField]
    private string special4AnimName = "Special4";
    [SerializeField]
    private string victoryAnimName = "Victory";
    [SerializeField]
    private string praisingAnimName = "Praising";
    [SerializeField]
    private string dance1AnimName = "Dance1";
    [SerializeField]
    private string dance2AnimName = "Dance2";
    [SerializeField]
    private string dance3AnimName = "Dance3";
    [SerializeField]
    private string dance4AnimName = "Dance4";
    [SerializeField]
    private string dance5AnimName = "Dance5";

    /// <summary>
    /// Filled in by InitAnimatorIDs. An ID of 0 is treated as a missing parameter, and every setter
    /// below skips it.
    /// </summary>
    private int workingSpeedID;
    private int workingID;
    private int buildingID;
    private int successID;
    private int failID;
    private int declaringID;
    private int loopingID;
    private int special1ID;
    private int special2ID;
    private int special3ID;
    private int special4ID;
    private int victoryID;
    private int praisingID;
    private int dance1ID;
    private int dance2ID;
    private int dance3ID;
    private int dance4ID;
    private int dance5ID;

    /// <summary>
    /// The base IDs are resolved first, then one ID for each name configured below.
    /// </summary>
    protected override void InitAnimatorIDs()
    {
        base.InitAnimatorIDs();

        workingID = SetUpAnimatorIDByString(workingAnimName);
        workingSpeedID = SetUpAnimatorIDByString(workSpeedName);
        buildingID = SetUpAnimatorIDByString(buildingAnimName);
        successID = SetUpAnimatorIDByString(successAnimName);
        failID = SetUpAnimatorIDByString(failAnimName);
        declaringID = SetUpAnimatorIDByString(declaringAnimName);
        loopingID = SetUpAnimatorIDByString(loopingAnimName);
        special1ID = SetUpAnimatorIDByString(special1AnimName);
        special2ID = SetUpAnimatorIDByString(special2AnimName);
        special3ID = SetUpAnimatorIDByString(special3AnimName);
        special4ID = SetUpAnimatorIDByString(special4AnimName);
        victoryID = SetUpAnimatorIDByString(victoryAnimName);
        praisingID = SetUpAnimatorIDByString(praisingAnimName);
        dance1ID = SetUpAnimatorIDByString(dance1AnimName);
        dance2ID = SetUpAnimatorIDByString(dance2AnimName);
        dance3ID = SetUpAnimatorIDByString(dance3AnimName);
        dance4ID = SetUpAnimatorIDByString(dance4AnimName);
        dance5ID = SetUpAnimatorIDByString(dance5AnimName);
    }

    /// <summary>
    /// Clears the base bools and then each state bool this class sets. Success, fail and declaring
    /// are triggers, so they are not reset here.
    /// </summary>
    protected override void DisableAllAnimationBools()
    {
        base.DisableAllAnimationBools();

        if (loopingID != 0)
            animator.SetBool(loopingID, false);

        if (workingID != 0)
            animator.SetBool(workingID, false);
        if (buildingID != 0)
            animator.SetBool(buildingID, false);

        if (special1ID != 0)
            animator.SetBool(special1ID, false);
        if (special2ID != 0)
            animator.SetBool(special2ID, false);
        if (special3ID != 0)
            animator.SetBool(special3ID, false);
        if (special4ID != 0)
            animator.SetBool(special4ID, false);

        if (victoryID != 0)
            animator.SetBool(victoryID, false);
        if (praisingID != 0)
            animator.SetBool(praisingID, false);

        if (dance1ID != 0)
            animator.SetBool(dance1ID, false);
        if (dance2ID != 0)
            animator.SetBool(dance2ID, false);
        if (dance3ID != 0)
            animator.SetBool(dance3ID, false);
        if (dance4ID != 0)
            animator.SetBool(dance4ID, false);
        if (dance5ID != 0)
            animator.SetBool(dance5ID, false);
    }

    /// <summary>
    /// Has an effect only when a work speed parameter resolved to a nonzero ID.
    /// </summary>
    public void SetWorkSpeed(float speed)
    {
        if (workingSpeedID != 0)
            animator.SetFloat(workingSpeedID, speed);
    }

    /// <summary>
    /// Clearing every state bool first means that, among the bools DisableAllAnimationBools resets,
    /// only the one set here stays true; the other state methods below follow the same pattern.
    /// </summary>
    public void Work()
    {
        DisableAllAnimationBools();
        if (workingID != 0)
            animator.SetBool(workingID, true);
    }

    public void Build()
    {
        DisableAllAnimationBools();
        if (buildingID != 0)
            animator.SetBool(buildingID, true);
    }

    public void Looping()
    {
        DisableAllAnimationBools();
        if (loopingID != 0)
            animator.SetBool(loopingID, true);
    }

    public void Special1()
    {
        DisableAllAnimationBools();
        if (special1ID != 0)
            animator.SetBool(special1ID, true);
    }

    public void Special2()
    {
        DisableAllAnimationBools();
        if (special2ID != 0)
            animator.SetBool(special2ID, true);
    }

    public void Special3()
    {
        DisableAllAnimationBools();
        if (special3ID != 0)
            animator.SetBool(special3ID, true);
    }

    public void Special4()
    {
        DisableAllAnimationBools();
        if (special4ID != 0)
            animator.SetBool(special4ID, true);
    }

    public void Victory()
    {
        DisableAllAnimationBools();
        if (victoryID != 0)
            animator.SetBool(victoryID, true);
    }

    public void Dance1()
    {
        DisableAllAnimationBools();
        if (dance1ID != 0)
            animator.SetBool(dance1ID, true);
    }

    public void Dance2()
    {
        DisableAllAnimationBools();
        if (dance2ID != 0)
            animator.SetBool(dance2ID, true);
    }

    public void Dance3()
    {
        DisableAllAnimationBools();
        if (dance3ID != 0)
            animator.SetBool(dance3ID, true);
    }

    public void Dance4()
    {
        DisableAllAnimationBools();
        if (dance4ID != 0)
            animator.SetBool(dance4ID, true);
    }

    public void Dance5()
    {
        DisableAllAnimationBools();
        if (dance5ID != 0)
            animator.SetBool(dance5ID, true);
    }

    /// <summary>
    /// Success, Fail and Declare fire one-shot triggers and leave the current state bools as they
    /// are.
    /// </summary>
    public void Success()
    {
        if (successID != 0)
            animator.SetTrigger(successID);
    }

    public void Fail()
    {
        if (failID != 0)
            animator.SetTrigger(failID);
    }

    public void Declare()
    {
        if (declaringID != 0)
            animator.SetTrigger(declaringID);
    }

    /// <summary>
    /// Unlike the other state methods, this does not clear the others first, so praising can stay
    /// set alongside another state until the next DisableAllAnimationBools.
    /// </summary>
    public void Praise()
    {
        if (praisingID != 0)
            animator.SetBool(praisingID, true);
    }

    /// <summary>
    /// An index outside 0 to tools.Length - 1 is ignored without any message.
    /// </summary>
    public void EnableTool(int index, bool enable)
    {
        if (index >= 0 && index < tools.Length)
        {
            tools[index].SetActive(enable);
        }
    }

    /// <summary>
    /// Applies the same range check to each index on its own, so valid entries are still toggled
    /// when others are out of range; a null array throws in foreach.
    /// </summary>
    public void EnableTool(int[] indexes, bool enable)
    {
        foreach (int index in indexes)
        {
            if (index >= 0 && index < tools.Length)
            {
                tools[index].SetActive(enable);
            }
        }
    }

    public void DisableAllTools()
    {
        for (int i = 0; i < tools.Length; i++)
        {
            tools[i].SetActive(false);
        }
    }

    /// <summary>
    /// Null entries in particles are skipped.
    /// </summary>
    public void DisableAllParticles()
    {
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i] != null)
            {
                particles[i].Stop();
            }
        }
    }

    /// <summary>
    /// SetOnLand runs first so the model's rotation offset matches the new mode. If path points
    /// remain, the target then snaps to face the next one. Deactivating clears the path, which
    /// stops LateUpdate and makes SeaPathDone true.
    /// </summary>
    public void ActivateBoat(bool activate = true)
    {
        SetOnLand(!activate);

        if (seaPath != null && seaPath.Count > 0 && pathIndex < seaPath.Count)
        {
            InstantLookToPoint(seaPath[pathIndex]);
        }

        if (HasBoat)
        {
            boat.SetActive(activate);
        }
        else if (activate)
        {
            Debug.LogWarningFormat("Trying to activate boat but {0} of {1} does not have a boat.", gameObject.name, transform.parent.name);
        }

        if (!activate && seaPath != null)
        {
            // seaPath holds the same list that was passed to SetSeaPath, so this empties the
            // caller's list as well.
            seaPath.Clear();
        }
    }

    public bool HasBoat
    {
        get
        {
            return boat != null;
        }
    }

    /// <summary>
    /// The early return stops the offset from being applied twice. With a single-axis offset such
    /// as (0, 90, 0), going to sea turns the model 90 degrees about Y and returning turns it back
    /// by -90.
    /// </summary>
    public void SetOnLand(bool onLand = true)
    {
        if (IsOnLand == onLand) return;
        IsOnLand = onLand;

        if (rotationTransform)
        {
            // The rotation of the model needs to change when the follower goes on and off the boat
            Vector3 offset = onLand ? -rotationOffsetAtSea : rotationOffsetAtSea;
            rotationTransform.rotation *= Quaternion.Euler(offset.x, offset.y, offset.z);
        }
    }

    /// <summary>
    /// Stores the caller's list by reference and restarts at its first point. LateUpdate starts
    /// following it on the next frame whenever the list is not empty.
    /// </summary>
    public void SetSeaPath(List<Vector2> path)
    {
        seaPath = path;
        pathIndex = 0;
    }

    /// <summary>
    /// Reports done while on land, when there is no path, or once every point has been passed. An
    /// empty list counts as done.
    /// </summary>
    public bool SeaPathDone
    {
        get
        {
            return IsOnLand || seaPath == null || (seaPath != null && pathIndex >= seaPath.Count);
        }
    }

    /// <summary>
    /// Nothing runs without a target. At sea only LateUpdate positions the target.
    /// </summary>
    protected override void OnAnimatorMove()
    {
        if (!target) return;

        if (IsOnLand)
        {
            base.OnAnimatorMove();
        }
    }

    protected override void Update()
    {
        if (IsOnLand) base.Update();
    }

    /// <summary>
    /// Runs after Update every frame. It does nothing unless unvisited path points remain.
    /// </summary>
    private void LateUpdate()
    {
        if (seaPath != null && seaPath.Count > 0 && pathIndex < seaPath.Count)
        {
            IsOnLand = false;

            // The starting position is kept so the facing direction reflects this frame's whole
            // movement, including any hops to later points.
            Vector3 oldPosition = target.position;
            goalPos = seaPath[pathIndex].ToFlatV3();
            // The look goal lies 1.5 times the distance to the goal, in the same direction. For
            // example, a target at (0,0,0) with its goal at (2,0,0) looks toward (3,0,0).
            lookGoal = target.position + (goalPos - target.position) * 1.5f;

            bool doneMovingByDistance = false;
            float remainingDistanceToMove = 0;

            target.position = boatAnim.UpdatePosition(target.position, goalPos, out doneMovingByDistance, out remainingDistanceToMove);

            // If we have gone past our current goalPoint then move on to the next, avoiding wobly-behaviour.
            while (doneMovingByDistance)
            {
                // The leftover distance is spent moving toward the next point, and the loop
                // repeats while each hop still finishes, so several close points can be passed in
                // one frame. After the last point, pathIndex equals Count and the loop stops.
                ++pathIndex;

                if (pathIndex < seaPath.Count)
                {
                    goalPos = seaPath[pathIndex].ToFlatV3();
                    lookGoal = target.position + (goalPos - target.position) * 1.5f;
                    float remainingDistance = remainingDistanceToMove;
                    target.position = boatAnim.UpdatePositionByDistance(target.position, goalPos, remainingDistance, out doneMovingByDistance, out remainingDistanceToMove);
                }
                else
                {
                    doneMovingByDistance = false;
                }
            }

            // A squared length of 0.1, a distance of about 0.32, is the threshold. Smaller
            // movements leave the rotation alone, which also keeps LookRotation from receiving a
            // zero vector. Turning is limited to TurnSpeed degrees per second.
            Vector3 lookDir = (lookGoal - oldPosition).ToFlat();
            if (lookDir.sqrMagnitude > 0.1f)
            {
                target.rotation = Quaternion.RotateTowards(target.rotation, Quaternion.LookRotation(lookDir), boatAnim.TurnSpeed * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Play particle with the supplied index in the array named 'particles'
    /// </summary>
    /// <param name="index">valid indexes are from 0 to 'particles.Length - 1'</param>
    public void PlayParticles(int index)
    {
        // An index outside the array throws; a null entry is skipped.
        ParticleSystem particle = particles[index];
        if (particle != null)
            particle.Play();
    }

    /// <returns>Follower parent script</returns>
    public Follower FindFollower()
    {
        // The lookup result is cached. Unity's bool check also repeats the search if the cached
        // component was destroyed.
        if (!follower)
        {
            follower = GetComponentInParent<Follower>();
        }
        return follower;
    }

    private Follower follower;

    /// <summary>
    /// Same lazy, cached parent lookup as FindFollower, for a SimpleFollower instead.
    /// </summary>
    public SimpleFollower FindSimpleFollower()
    {
        if (!simpleFollower)
        {
            simpleFollower = GetComponentInParent<SimpleFollower>();
        }
        return simpleFollower;
    }

    private SimpleFollower simpleFollower;

    /// <summary>
    /// Returns the first tool whose name matches exactly, or null when none does.
    /// </summary>
    public GameObject FindToolByName(string name)
    {
        return tools.FirstOrDefault(go => go.name == name);
    }

    public void EnableToolByName(string name)
    {
        SetToolByNameActive(name, true);
    }

    public void DisableToolByName(string name)
    {
        SetToolByNameActive(name, false);
    }

    /// <summary>
    /// When no tool matches, the error is logged with this component as its context and nothing is
    /// changed.
    /// </summary>
    public void SetToolByNameActive(string name, bool state)
    {
        GameObject go = FindToolByName(name);
        if (go)
        {
            go.SetActive(state);
        }
        else
        {
            Debug.LogErrorFormat(this, "Couldn't set tool with the name '{0}' activated to '{1}' because it's missing in the array 'tools'", name, state);
        }
    }
}
