/*
 * Spawns short-lived reactions over a city. Each reaction is instantiated from its prefab and
 * given the same lifetime, fade time and upward speed.
 */
using UnityEngine;

/// <summary>
/// Floating reactions over a city's nameplate: how the city takes a new commandment, and a trait
/// being revealed.
/// </summary>
public class CityReactions : MonoBehaviour
{
    [SerializeField]
    private FaithReaction faithReactionPrefab;
    [SerializeField]
    private RevealTraitReaction traitRevealPrefab;

    [Header("Timing")]
    [SerializeField]
    private float lifeTime = 3f;
    [SerializeField]
    private float fadeOutTime = 1f;
    [SerializeField]
    private float upwardVelocity = 10f;

    /// <summary>
    /// Stays null until SetReactionsParent is called. Until then, reactions are parented to this
    /// object's own transform.
    /// </summary>
    private Transform reactionsParent;

    public void SetReactionsParent(Transform parent)
    {
        reactionsParent = parent;
    }

    /// <summary>
    /// The like state and the unaffected flag are passed to the new reaction unchanged, after the
    /// shared timing values.
    /// </summary>
    public void CreateFaithReaction(CityFaith.CommandmentLikeState likeState, bool unaffected)
    {
        FaithReaction reaction = Instantiate(faithReactionPrefab, reactionsParent != null ? reactionsParent : transform);
        reaction.Init(lifeTime, fadeOutTime, upwardVelocity, likeState, unaffected);
    }

    public void CreateTraitReveal(CityTrait trait)
    {
        RevealTraitReaction reaction = Instantiate(traitRevealPrefab, reactionsParent != null ? reactionsParent : transform);
        reaction.Init(trait, lifeTime, fadeOutTime, upwardVelocity);
    }
}
