/*
 * Fires the chronicler character's Animator triggers using names set in the inspector, and exposes
 * the last awakened component as a static instance that is cleared on destroy. Idle clears the
 * salute-complete bool before firing the fixed Idle trigger, so a later salute starts from an
 * incomplete state.
 */
using UnityEngine;

public class ChroniclerAnimator : MonoBehaviour
{

    [SerializeField]
    private Animator animator;

    [Header("Animation Trigger Strings")]
    [SerializeField]
    string saluteString;
    [SerializeField]
    string saluteCompleteString;
    [SerializeField]
    string talkString;
    [SerializeField]
    string exitString;

    [Header("Tutorial")]
    public Transform tutorialFocus;

    static public ChroniclerAnimator instance { get; private set; }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void Salute()
    {
        animator.SetTrigger(saluteString);
    }

    public void Talk()
    {
        animator.SetTrigger(talkString);
    }

    public void Exit()
    {
        animator.SetTrigger(exitString);
    }

    public void SetSaluteCompelte(bool complete)
    {
        animator.SetBool(saluteCompleteString, complete);
    }

    public void Idle()
    {
        SetSaluteCompelte(false);
        animator.SetTrigger("Idle");
    }
}
