/*
 * Drives an animal's Animator from its behaviour code. Parameter names set in the inspector are
 * resolved to IDs once, and each action method then clears the shared state bools and raises its
 * own parameter. The idle IDs depend on the animal's idle count, so InitAnimatorIDs must run
 * before Idle is called.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[SelectionBase]
public class AnimalAnimation : AnimationBase
{
    [Header("Animal")]
    [SerializeField]
    private Animal animal;

    [Header("Additional animator variable names")]
    [SerializeField]
    string eatingAnimName = "Eating";
    [SerializeField]
    string restingAnimName = "Resting";
    [SerializeField]
    string matingAnimName = "Mating";
    [SerializeField]
    string successAnimName = "Success";
    [SerializeField]
    string attackingAnimName = "Attacking";

    int eatingID;
    int restingID;
    int matingID;
    int successID;
    int attackingID;
    int[] idleIDs;

    protected override void InitAnimatorIDs()
    {
        base.InitAnimatorIDs();

        // A zero ID marks a parameter that is not set up, and the clearing and action methods skip
        // such parameters.
        eatingID = SetUpAnimatorIDByString(eatingAnimName);
        restingID = SetUpAnimatorIDByString(restingAnimName);
        matingID = SetUpAnimatorIDByString(matingAnimName);
        successID = SetUpAnimatorIDByString(successAnimName);
        attackingID = SetUpAnimatorIDByString(attackingAnimName);

        // Falls back to an Animal on the same GameObject, so one must exist there when the field
        // is empty.
        if (animal == null)
        {
            animal = GetComponent<Animal>();
        }

        // Names follow the index: a count of 3 looks up Idle0, Idle1 and Idle2.
        idleIDs = Memory.NewArray<int>(animal.aValues.idleAnimationCount);

        for (int i = 0; i < animal.aValues.idleAnimationCount; ++i)
        {
            idleIDs[i] = SetUpAnimatorIDByString("Idle" + i);
        }

        RotateWithTerrain = true;
    }

    protected override void DisableAllAnimationBools()
    {
        base.DisableAllAnimationBools();

        if (eatingID != 0)
        {
            animator.SetBool(eatingID, false);
        }

        if (restingID != 0)
        {
            animator.SetBool(restingID, false);
        }

        if (matingID != 0)
        {
            animator.SetBool(matingID, false);
        }

        if (successID != 0)
        {
            animator.SetBool(successID, false);
        }

        if (attackingID != 0)
        {
            animator.SetBool(attackingID, false);
        }
    }

    public void Mate()
    {
        DisableAllAnimationBools();

        if (matingID != 0)
        {
            animator.SetBool(matingID, true);
        }
    }

    public void Eat()
    {
        DisableAllAnimationBools();

        if (eatingID != 0)
        {
            animator.SetBool(eatingID, true);
        }
    }

    public void Rest()
    {
        DisableAllAnimationBools();

        if (restingID != 0)
        {
            animator.SetBool(restingID, true);
        }
    }

    public void Attack()
    {
        DisableAllAnimationBools();

        if (attackingID != 0)
        {
            animator.SetBool(attackingID, true);
        }
    }

    public void Success()
    {
        DisableAllAnimationBools();

        // This is a trigger, not a bool, so it resets once the animator consumes it.
        if (successID != 0)
        {
            animator.SetTrigger(successID);
        }
    }

    /// <summary>
    /// Leaves the state bools untouched. The index must lie from 0 to idleAnimationCount minus 1,
    /// or the array access throws.
    /// </summary>
    public void Idle(int index)
    {
        animator.SetTrigger(idleIDs[index]);
    }
}
