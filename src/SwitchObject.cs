/*
 * Shows or hides a follower's tool, or plays or stops one of its particle systems, when the owning
 * animator state is entered or exited, depending on timing. Objects come from the
 * FollowerAnimation on the animator's GameObject, picked by index or, for tools, by child name.
 */
using UnityEngine;

public class SwitchObject : StateMachineBehaviour
{
    public enum Target { Tool, Particles }
    public enum Timing { Enter, Exit }

    public Timing timing;
    public Target target;
    public int index;
    public bool enable = false;
    public bool disableAllOtherTools = false;

    [Header("Note: objectName is added as an optional way to enable/disable a Tool, instead of using Index")]
    public string objectName;

    private static FollowerAnimation GetAnim(Animator animator)
    {
        return animator.GetComponent<FollowerAnimation>();
    }

    private static GameObject GetTool(FollowerAnimation animation, int index)
    {
        GameObject[] tools = animation.tools;
        if (index >= 0 && index < tools.Length)
            return tools[index];

        return null;
    }

    private static ParticleSystem GetParticles(FollowerAnimation animation, int index)
    {
        ParticleSystem[] particles = animation.particles;
        if (index >= 0 && index < particles.Length)
            return particles[index];

        return null;
    }

    /// <summary>
    /// The enable parameter hides the field of the same name; both state callbacks pass the field.
    /// </summary>
    public void EnableObject(Animator animator, bool enable)
    {
        FollowerAnimation animation = GetAnim(animator);

        if (!animation)
            return;

        // This runs before the switch, so all tools are cleared even when the target is a particle
        // system.
        if (disableAllOtherTools)
            animation.DisableAllTools();

        switch (target)
        {
            case Target.Tool:
                // An empty objectName uses index through EnableTool; otherwise Transform.Find
                // looks up that name or path under the animation's transform, and a missing object
                // is skipped.
                if (objectName.Length == 0)
                    animation.EnableTool(index, enable);
                else
                {
                    Transform objTransform = animation.transform.Find(objectName);
                    if(objTransform)
                        objTransform.gameObject.SetActive(enable);
                }
                break;

            case Target.Particles:
                ParticleSystem particlaSystem = GetParticles(animation, index);
                if (particlaSystem)
                {
                    if (enable)
                    {
                        // The GameObject is activated before Play, since a particle system on an
                        // inactive object would not show. Stop leaves the object active.
                        if (!particlaSystem.gameObject.activeInHierarchy)
                            particlaSystem.gameObject.SetActive(true);

                        particlaSystem.Play();
                    }
                    else
                        particlaSystem.Stop();
                }
                break;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (timing == Timing.Enter)
            EnableObject(animator, enable);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (timing == Timing.Exit)
            EnableObject(animator, enable);
    }


}
