/*
 * Animal version of SwitchObject: on state enter or exit, it toggles a tool GameObject or plays or
 * stops a particle system taken by index from the AnimalAnimation on the animator's GameObject.
 * Unlike the follower version, it has no name lookup and no option to clear other tools.
 */
using UnityEngine;

public class SwitchObjectAnimal : StateMachineBehaviour
{
    public enum Target { Tool, Particles }
    public enum Timing { Enter, Exit }

    public Timing timing;
    public Target target;
    public int index;
    public bool enable = false;

    private static AnimalAnimation GetAnim(Animator animator)
    {
        return animator.GetComponent<AnimalAnimation>();
    }

    private static GameObject GetTool(AnimalAnimation animation, int index)
    {
        GameObject[] tools = animation.tools;
        if (index >= 0 && index < tools.Length)
            return tools[index];

        return null;
    }

    private static ParticleSystem GetParticles(AnimalAnimation animation, int index)
    {
        ParticleSystem[] particles = animation.particles;
        if (index >= 0 && index < particles.Length)
            return particles[index];

        return null;
    }

    public void EnableObject(Animator animator, bool enable)
    {
        AnimalAnimation animation = GetAnim(animator);

        if (!animation)
            return;

        switch (target)
        {
            case Target.Tool:
                // GetTool returns null for an out-of-range index, so a bad index does nothing.
                GameObject tool = GetTool(animation, index);
                if(tool != null)
                    tool.SetActive(enable);
                break;

            case Target.Particles:
                ParticleSystem particlaSystem = GetParticles(animation, index);
                if(particlaSystem != null)
                {
                    // Play runs whenever enable is set; Stop is called only while the system is
                    // playing.
                    if(enable)
                        particlaSystem.Play();
                    else if(particlaSystem.isPlaying)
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
