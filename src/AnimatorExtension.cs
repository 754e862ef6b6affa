/*
 * Wraps Animator.SetBool with a fixed true or false value, so a call with one argument (name or
 * hashed id) can set an Animator bool. RequireComponent makes sure Awake finds an Animator.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorExtension : MonoBehaviour
{
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void EnableBool(string name)
    {
        animator.SetBool(name, true);
    }

    public void EnableBool(int id)
    {
        animator.SetBool(id, true);
    }

    public void DisableBool(string name)
    {
        animator.SetBool(name, false);
    }

    public void DisableBool(int id)
    {
        animator.SetBool(id, false);
    }
}
